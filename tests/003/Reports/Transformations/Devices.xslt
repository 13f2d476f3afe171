<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" />
  <xsl:param name="min" />
  <xsl:param name="max" />
  <xsl:template match="/Report">
    <xsl:value-of select="concat('Devices ', $min, '-', $max, ':')" />
    <xsl:for-each select="Devices/Device">
      <xsl:value-of select="concat(' ', Address, ' ', Name, ';')" />
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
