#!/usr/bin/env python3
"""Writes the .resx files of LoopTester that the repository does not hold, into the folder given
as the first argument (the build calls it, see src/LoopTester.csproj):

- Messages.resx, ReportContent.resx: one string per property of Properties/<name>.Designer.cs, the
  text taken from its "Looks up a localized string similar to ..." comment.
- <Form>.resx for each form built with ComponentResourceManager.ApplyResources: the text, place and
  size of each control named in its ApplyResources calls, from the LAYOUT table below (the layout
  of the lost designer files, redrawn). The build fails if a name is missing from the table.
"""
import html
import os
import re
import sys

SRC = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'src')

HEAD = '''<?xml version="1.0" encoding="utf-8"?>
<root>
  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>
  <resheader name="version"><value>2.0</value></resheader>
  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>
'''

DRAWING = 'System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a'
FORMS = 'System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089'
MSCORLIB = 'mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089'

# Property name -> type of its value; every other property is a string.
TYPES = {
    'Location': 'System.Drawing.Point, ' + DRAWING,
    'Size': 'System.Drawing.Size, ' + DRAWING,
    'ClientSize': 'System.Drawing.Size, ' + DRAWING,
    'MinimumSize': 'System.Drawing.Size, ' + DRAWING,
    'ImageSize': 'System.Drawing.Size, ' + DRAWING,
    'AutoScaleDimensions': 'System.Drawing.SizeF, ' + DRAWING,
    'Font': 'System.Drawing.Font, ' + DRAWING,
    'TextAlign': 'System.Drawing.ContentAlignment, ' + DRAWING,
    'Dock': 'System.Windows.Forms.DockStyle, ' + FORMS,
    'Anchor': 'System.Windows.Forms.AnchorStyles, ' + FORMS,
    'Margin': 'System.Windows.Forms.Padding, ' + FORMS,
    'SizeMode': 'System.Windows.Forms.PictureBoxSizeMode, ' + FORMS,
    'TextImageRelation': 'System.Windows.Forms.TextImageRelation, ' + FORMS,
    'StartPosition': 'System.Windows.Forms.FormStartPosition, ' + FORMS,
    'BackgroundImageLayout': 'System.Windows.Forms.ImageLayout, ' + FORMS,
    'TabIndex': 'System.Int32, ' + MSCORLIB,
    'Width': 'System.Int32, ' + MSCORLIB,
    'ColumnCount': 'System.Int32, ' + MSCORLIB,
    'RowCount': 'System.Int32, ' + MSCORLIB,
    'AutoSize': 'System.Boolean, ' + MSCORLIB,
    'Visible': 'System.Boolean, ' + MSCORLIB,
}
FILEREFS = {'Icon': 'System.Drawing.Icon, ' + DRAWING, 'Image': 'System.Drawing.Bitmap, ' + DRAWING}

FORM = {'AutoScaleDimensions': '6, 13'}


def at(x, y, w, h, text=None, tab=None, **more):
    """A control at (x, y) of size w x h, with its text and tab order."""
    d = {'Location': '%d, %d' % (x, y), 'Size': '%d, %d' % (w, h)}
    if text is not None:
        d['Text'] = text
    if tab is not None:
        d['TabIndex'] = str(tab)
    d.update(more)
    return d


def item(text, **more):
    """A menu or tool strip item."""
    d = {'Text': text}
    d.update(more)
    return d


ALL = 'Top, Bottom, Left, Right'
BUTTON = {'TextImageRelation': 'ImageBeforeText'}

LAYOUT = {
    'MainWindow': {
        '$this': dict(FORM, ClientSize='784, 562', MinimumSize='640, 480', Text='Loop Tester',
                      Icon='Resources/appicon.ico'),
        # top bar: menu and tool bar on the left, the branding logo on the right
        'tlpTop': at(0, 0, 784, 52, tab=3, Dock='Top', ColumnCount='2', RowCount='2'),
        'mnuMain': at(0, 0, 584, 25, 'Main menu', 0, Dock='Fill', Margin='0, 0, 0, 0'),
        'tsMain': at(0, 25, 584, 27, 'Tool bar', 1, Dock='Fill', Margin='0, 0, 0, 0'),
        'pbTopRightLogo': at(584, 0, 200, 52, tab=2, Dock='Fill', Margin='0, 0, 0, 0'),
        'connectionToolStripMenuItem': item('&Connection'),
        'quickConnectToolStripMenuItem': item('&Quick connect'),
        'connectToToolStripMenuItem': item('Connect &to'),
        'disconnectToolStripMenuItem': item('&Disconnect'),
        'toolStripSeparator1': {},
        'exitToolStripMenuItem': item('E&xit'),
        'addressingToolStripMenuItem': item('&Addressing'),
        'usePreAddressedToolStripMenuItem': item('Use &pre-addressed devices'),
        'existingSoftAddressToolStripMenuItem': item('Retrieve &existing devices'),
        'standardSoftAddressToolStripMenuItem': item('&Standard pre-address'),
        'rangeSoftAddressToolStripMenuItem': item('&Range pre-address...'),
        'loopSoftAddressToolStripMenuItem': item('Pre-address the selected &loop'),
        'softAddressToolStripMenuItem': item('&Soft address devices'),
        'removeAddressesToolStripMenuItem': item('&Remove addresses'),
        'lEDsToolStripMenuItem': item('&LEDs'),
        'allLEDsOnToolStripMenuItem': item('All LEDs &on'),
        'allLEDsOffToolStripMenuItem': item('All LEDs o&ff'),
        'cycleLEDsInTurnToolStripMenuItem': item('&Cycle LEDs in turn...'),
        'toolStripSeparator4': {},
        'sanityCheckToolStripMenuItem': item('&Sanity check'),
        'compareLoopsToolStripMenuItem': item('Co&mpare with the selected loop'),
        'databaseToolStripMenuItem': item('&Database'),
        'downloadFromPanelToolStripMenuItem': item('&Download from panel'),
        'openSiteToolStripMenuItem': item('&Open site file'),
        'toolStripSeparator3': {},
        'saveDatabaseToolStripMenuItem': item('&Save loop to site file...'),
        'toolStripSeparator2': {},
        'selectLoopToolStripMenuItem': item('Select &loop'),
        'clearAllLoadedToolStripMenuItem': item('&Clear all loaded'),
        'helpToolStripMenuItem': item('&Help'),
        'helpToolStripMenuItem1': item('&User manual'),
        'aboutToolStripMenuItem': item('&About'),
        'toolStripButtonConnect': item('Quick connect'),
        'toolStripButtonConnectTo': item('Connect to'),
        'toolStripButtonDisconnect': item('Disconnect'),
        'toolStripSeparator6': {},
        'toolStripButtonUsePreAddress': item('Use pre-addressed devices'),
        'toolStripButtonSoftAddress': item('Soft address devices'),
        'toolStripButtonRemoveAddresses': item('Remove addresses'),
        'toolStripButtonCompare': item('Compare with the selected loop'),
        'toolStripButtonCheck': item('Sanity check', Image='Resources/check.png'),
        'toolStripSeparator5': {},
        'toolStripButtonLEDCycle': item('Cycle LEDs in turn'),
        'toolStripButtonLEDOff': item('All LEDs off'),
        'toolStripButtonLEDOn': item('All LEDs on'),
        'toolStripSeparator7': {},
        'toolStripButtonRefreshAV': item('Refresh analogue values'),
        # the pre-address context menu
        'cmsPreaddress': {'Size': '230, 92'},
        'retrieveexistingDevicesToolStripMenuItem': item('Retrieve existing devices'),
        'cmsPreAddressStandard': item('Standard pre-address'),
        'cmsPreAddressRange': item('Range pre-address...'),
        'cmsPreAddressRangeLoop': item('Pre-address the selected loop'),
        # tabs
        'ilTabs': {'ImageSize': '24, 24'},
        'tabMain': at(0, 52, 784, 488, tab=0, Anchor=ALL),
        'tabConnect': at(4, 31, 776, 453, 'Connect', 0, ImageKey='serial'),
        'panel1': at(0, 0, 776, 320, tab=3, Anchor='Top, Left, Right'),
        'pictureBox1': at(16, 16, 128, 128, tab=0, SizeMode='Zoom'),
        'lblTitle': at(160, 24, 600, 25, 'Loop Tester', 1, AutoSize='True',
                       Font='Microsoft Sans Serif, 15.75pt, style=Bold'),
        'lblToBegin': at(160, 64, 600, 96, 'To begin, choose "Connect to" and pick the loop driver, '
                         'or use "Quick connect" to connect with the driver chosen last time.', 2,
                         Font='Microsoft Sans Serif, 9.75pt'),
        'btConnectTo': at(16, 340, 220, 56, 'Connect to...', 0, **BUTTON),
        'btConnect': at(252, 340, 220, 56, 'Quick connect', 1, **BUTTON),
        'btDisconnect': at(488, 340, 220, 56, 'Disconnect', 2, **BUTTON),
        'tabDevices': at(4, 31, 776, 453, 'Devices', 1, ImageKey='devices'),
        'pnlDevices': at(0, 0, 776, 453, tab=0, Dock='Fill'),
        'pnlDeviceButtons': at(0, 0, 776, 72, tab=1, Dock='Top'),
        'grpRefreshOpts': at(4, 2, 262, 66, 'Analogue values', 0),
        'btnRefresh': at(6, 18, 96, 40, 'Refresh', 0, **BUTTON),
        'chkAutoRefresh': at(110, 16, 140, 17, 'Auto refresh every', 1),
        'numRefreshDelay': at(110, 38, 56, 20, tab=2),
        'lblDelaySeconds': at(172, 40, 60, 13, 'seconds', 3),
        'grpFilter': at(272, 2, 356, 66, 'Show', 1),
        'lstFilterDevType': at(6, 17, 200, 21, tab=0),
        'lstFilterDevState': at(212, 17, 138, 21, tab=1),
        'chkAutoIll': at(6, 43, 300, 17, 'Light the LEDs of the devices shown', 2),
        'grpReports': at(634, 2, 136, 66, 'Reports', 2),
        'btnLoopSummary': at(6, 18, 124, 40, 'Loop status', 0, **BUTTON),
        'gridDevices': at(0, 72, 776, 381, tab=0, Dock='Fill'),
        'tabHistoryLog': at(4, 31, 776, 453, 'History log', 2, ImageKey='clipboard'),
        'pnlHistory': at(0, 0, 776, 453, tab=0, Dock='Fill'),
        'pnlCommHistoryButtons': at(0, 0, 776, 48, tab=1, Dock='Top'),
        'btnExportLog': at(4, 4, 110, 40, 'Export...', 0, **BUTTON),
        'btnClearLog': at(120, 4, 110, 40, 'Clear', 1, **BUTTON),
        'gridHistory': at(0, 48, 776, 405, tab=0, Dock='Fill'),
        'TimeStamp': {'HeaderText': 'Time'},
        'Event': {'HeaderText': 'Event'},
        'Detail': {'HeaderText': 'Detail'},
        # status bar and the busy picture
        'statusStripCtrl': at(0, 540, 784, 22, 'Status', 1),
        'lblStatus': item('Ready', Size='669, 17', TextAlign='MiddleLeft'),
        'lblConnection': item('Not Connected', Size='100, 17'),
        'picThinking': at(360, 249, 64, 64, tab=2, Anchor='None', SizeMode='CenterImage',
                          Visible='False'),
    },
    'AnalogueRanges': {
        '$this': dict(FORM, ClientSize='292, 236', Text='Analogue ranges', StartPosition='CenterParent'),
        # each tick box lies on its group's caption, in front of the group
        'chkOK': at(20, 10, 100, 17, 'OK range', 0, AutoSize='True'),
        'grpOkRange': at(12, 12, 268, 56, tab=1),
        'lblOMin': at(10, 25, 30, 13, 'Min', 0),
        'numOkMin': at(44, 23, 60, 20, tab=1),
        'lblOMax': at(130, 25, 30, 13, 'Max', 2),
        'numOkMax': at(164, 23, 60, 20, tab=3),
        'chkPreAlarm': at(20, 78, 120, 17, 'Pre-alarm range', 2, AutoSize='True'),
        'grpPreAlarmRange': at(12, 80, 268, 56, tab=3),
        'lblPMin': at(10, 25, 30, 13, 'Min', 0),
        'numPreAlarmMin': at(44, 23, 60, 20, tab=1),
        'lblPMax': at(130, 25, 30, 13, 'Max', 2),
        'numPreAlarmMax': at(164, 23, 60, 20, tab=3),
        'chkAlarm': at(20, 146, 100, 17, 'Alarm range', 4, AutoSize='True'),
        'grpAlarmRange': at(12, 148, 268, 56, tab=5),
        'lblAMin': at(10, 25, 30, 13, 'Min', 0),
        'numAlarmMin': at(44, 23, 60, 20, tab=1),
        'lblAMax': at(130, 25, 30, 13, 'Max', 2),
        'numAlarmMax': at(164, 23, 60, 20, tab=3),
        'btnDone': at(205, 208, 75, 23, 'Done', 6),
    },
    'ConfigCheckResults': {
        '$this': dict(FORM, ClientSize='584, 311', Text='Sanity check results', StartPosition='CenterParent'),
        'gridResults': at(0, 0, 584, 271, tab=0, Dock='Fill'),
        'IconPic': {'HeaderText': '', 'Width': '24'},
        'colLocation': {'HeaderText': 'Location'},
        'colMessage': {'HeaderText': 'Message'},
        'panel1': at(0, 271, 584, 40, tab=1, Dock='Bottom'),
        'btnOK': at(497, 9, 75, 23, 'OK', 0, Anchor='Top, Right'),
    },
    'DeviceComparison': {
        '$this': dict(FORM, Size='420, 72'),
        'picSI': at(3, 3, 64, 64, tab=0),
        'picLoop': at(73, 3, 64, 64, tab=1),
        'lblAddr': at(145, 6, 260, 16, 'Address', 2),
        'lblText': at(145, 26, 260, 40, 'LP configurations match', 3),
    },
    'LedCycle': {
        '$this': dict(FORM, ClientSize='284, 156', Text='Cycle LEDs', StartPosition='CenterParent'),
        'grpCurrentDevice': at(12, 8, 260, 88, 'Device lit', 4),
        'pnlDevImage': at(10, 22, 56, 56, tab=0, BackgroundImageLayout='Zoom'),
        'lblAddress': at(76, 28, 176, 16, 'Address', 1),
        'lblType': at(76, 52, 176, 16, 'Type', 2),
        'btnPrev': at(12, 106, 56, 40, 'Previous', 0),
        'btnRun': at(74, 106, 56, 40, 'Run', 1),
        'btnNext': at(136, 106, 56, 40, 'Next', 2),
        'lblDelay': at(204, 108, 76, 13, 'Seconds', 5),
        'numericUpDown1': at(204, 126, 60, 20, tab=3),
    },
    'LoopSave': {
        '$this': dict(FORM, ClientSize='420, 398', Text='Save the loop to a site file',
                      StartPosition='CenterParent'),
        'grpSiFile': at(12, 8, 396, 76, 'Site file', 0),
        'txtFilename': at(8, 19, 380, 20, tab=0, Anchor='Top, Left, Right'),
        'btnBrowse': at(232, 45, 75, 23, 'Browse...', 1),
        'btnOpen': at(313, 45, 75, 23, 'Create New', 2),
        'grpSite': at(12, 90, 396, 50, 'Site', 1),
        'cboSites': at(8, 19, 380, 21, tab=0),
        'grpPanel': at(12, 146, 396, 130, 'Panel', 2),
        'radioExistingPanel': at(8, 20, 110, 17, 'Existing panel', 0),
        'cboPanels': at(124, 18, 264, 21, tab=1),
        'radioNewPanel': at(8, 46, 110, 17, 'New panel', 2),
        'pnlNewPanel': at(20, 66, 370, 58, tab=3),
        'lblNewName': at(4, 6, 50, 13, 'Name', 0),
        'txtNewPanelName': at(60, 3, 150, 20, tab=1),
        'lblNewAddress': at(220, 6, 50, 13, 'Address', 2),
        'numNewPanelAddress': at(276, 3, 60, 20, tab=3),
        'lblNewType': at(4, 34, 50, 13, 'Type', 4),
        'cboNewPanelTypes': at(60, 31, 276, 21, tab=5),
        'grpLoop': at(12, 282, 396, 76, 'Loop', 3),
        'radioExistingLoop': at(8, 20, 110, 17, 'Existing loop', 0),
        'lblExistingLoopNumber': at(124, 22, 50, 13, 'Number', 1),
        'cboLoops': at(180, 18, 120, 21, tab=2),
        'radioNewLoop': at(8, 48, 110, 17, 'New loop', 3),
        'lblNewLoopNumber': at(124, 50, 50, 13, 'Number', 4),
        'numNewLoopNumber': at(180, 46, 60, 20, tab=5),
        'btnSave': at(333, 366, 75, 23, 'Save', 4),
    },
}

SOURCES = {
    'MainWindow': 'MainWindow.Designer.cs',
    'AnalogueRanges': 'AnalogueRanges.Designer.cs',
    'ConfigCheckResults': 'ConfigCheckResults.Designer.cs',
    'DeviceComparison': 'DeviceComparison.cs',
    'LedCycle': 'LedCycle.cs',
    'LoopSave': 'LoopSave.cs',
}


# Two texts lost their placeholder in the comments, though every caller passes the number they
# show (a device's address, a loop's number); without it all devices and loops read alike.
MENDED = {'AddressNumber': 'Address {0}', 'LoopNumber': 'Loop {0}'}
# The open and save dialogs' filters name files the loaders don't take (*.dat, *.lp); the site
# files (zsi, xsi) and fire databases (sdf, dbs, mdb) they do take are offered instead. The name
# given to a new site was a loop configuration dump.
MENDED.update({'LoopDataFileFilterSI2AndSI3': 'Loop Data Files (*.zsi;*.xsi;*.sdf;*.dbs;*.mdb)|*.zsi;*.xsi;*.sdf;*.dbs;*.mdb',
               'LoopDataFileFilterSI3': 'Loop Data Files (*.zsi;*.xsi)|*.zsi;*.xsi',
               'LoopTesterGeneratedText': 'Loop Tester generated {0}'})


def esc(s):
    return s.replace('&', '&amp;').replace('<', '&lt;').replace('>', '&gt;')


def data(name, value, typ=None):
    t = ' type="%s"' % typ if typ else ''
    space = ' xml:space="preserve"' if typ is None else ''
    return '  <data name="%s"%s%s>\n    <value>%s</value>\n  </data>\n' % (esc(name), t, space, esc(value))


def write(path, body):
    text = HEAD + body + '</root>\n'
    # Leave an unchanged file alone, so the build does not redo its resources.
    if os.path.exists(path) and open(path, encoding='utf-8').read() == text:
        return
    with open(path, 'w', encoding='utf-8') as f:
        f.write(text)


def strings(designer):
    """The (name, text) of each string property, text from its generated comment."""
    src = open(os.path.join(SRC, 'Properties', designer), encoding='utf-8').read()
    pat = r'Looks up a localized string similar to (.*?)\.\r?\n\s*/// </summary>\s*internal static string (\w+)'
    for m in re.finditer(pat, src, re.S):
        text = re.sub(r'\r?\n[ \t]*///', '\n', m.group(1))
        # the comment of a long text ends in a marker where it was cut off
        text = text.split(' [rest of string was truncated]')[0]
        yield m.group(2), MENDED.get(m.group(2), html.unescape(text))


def form(name):
    src = open(os.path.join(SRC, SOURCES[name]), encoding='utf-8').read()
    used = re.findall(r'ApplyResources\s*\(\s*this(?:\.(\w+))?\s*,\s*"([^"]+)"', src)
    layout = LAYOUT[name]
    missing = [key for _, key in used if key not in layout]
    extra = set(layout) - {key for _, key in used}
    if missing or extra:
        sys.exit('gen-resx: %s: no layout for %s; not used: %s' % (name, missing, sorted(extra)))
    body = ''
    for key, props in layout.items():
        for prop, value in props.items():
            if prop in FILEREFS:
                ref = os.path.relpath(os.path.join(SRC, value), OUT) + ';' + FILEREFS[prop]
                body += data(key + '.' + prop, ref, 'System.Resources.ResXFileRef, ' + FORMS)
            else:
                body += data(key + '.' + prop, value, TYPES.get(prop))
    write(os.path.join(OUT, name + '.resx'), body)


if __name__ == '__main__':
    OUT = os.path.abspath(sys.argv[1])
    os.makedirs(OUT, exist_ok=True)
    for res in ('Messages', 'ReportContent'):
        write(os.path.join(OUT, res + '.resx'),
              ''.join(data(n, t) for n, t in strings(res + '.Designer.cs')))
    for f in SOURCES:
        form(f)
