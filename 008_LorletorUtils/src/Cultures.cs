using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    /// <summary>
    /// Translates resource keys through the string resources (Properties/*.resx) of the program's
    /// assemblies. In XML, text and attribute values may hold "{res:Key}" markers.
    /// </summary>
    public static class Cultures
    {
        /// <summary>
        /// How non-printing unicode characters (line and paragraph separators, control and format
        /// characters other than tab, CR and LF) in translated XML text are handled.
        /// </summary>
        public enum NonPrintingCharAction
        {
            Keep,
            Remove,
            Replace,
        }

        private static readonly Regex MARKER = new Regex(@"\{res:([A-Za-z0-9_.]+)\}");

        private static List<ResourceManager> mManagers = new List<ResourceManager>();

        /// <summary>
        /// Collects the string resources of the code assemblies, so Reflection must be set up first.
        /// </summary>
        public static void InitCultures()
        {
            var managers = new List<ResourceManager>();
            foreach (Assembly ass in Reflection.CodeAssemblies())
            {
                string[] names;
                try
                {
                    names = ass.GetManifestResourceNames();
                }
                catch (NotSupportedException)
                {
                    continue;
                }
                foreach (string name in names.Where(r => r.Contains(".Properties.") && r.EndsWith(".resources")))
                {
                    managers.Add(new ResourceManager(name.Substring(0, name.Length - ".resources".Length), ass));
                }
            }
            mManagers = managers;
        }

        /// <summary>
        /// The translation of key, or key itself when the resources hold no such string.
        /// </summary>
        public static string ResourceTranslate(string key, ResourceManager rm)
        {
            return ResourceTranslate(key, new List<ResourceManager> { rm });
        }

        /// <summary>
        /// The first manager holding key wins.
        /// </summary>
        public static string ResourceTranslate(string key, List<ResourceManager> rms)
        {
            return xsFind(key, rms) ?? key;
        }

        public static void ResourceTranslate(XmlElement element)
        {
            ResourceTranslate(element, NonPrintingCharAction.Keep);
        }

        /// <summary>
        /// Replaces each {res:Key} marker in the text and attributes under element; a key found in
        /// no resource gives the ResourceNotFoundText message in its place.
        /// </summary>
        public static void ResourceTranslate(XmlElement element, NonPrintingCharAction nonPrintingChars)
        {
            if (element == null)
                return;
            foreach (XmlAttribute attr in element.Attributes)
                attr.Value = xsTranslateText(attr.Value, nonPrintingChars);
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement child)
                    ResourceTranslate(child, nonPrintingChars);
                else if (node is XmlCharacterData && !(node is XmlComment))
                    node.Value = xsTranslateText(node.Value, nonPrintingChars);
            }
        }

        private static string xsTranslateText(string text, NonPrintingCharAction nonPrintingChars)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            text = MARKER.Replace(text, m => xsFind(m.Groups[1].Value, mManagers) ?? string.Format(Resources.ResourceNotFoundText, m.Groups[1].Value));
            if (nonPrintingChars == NonPrintingCharAction.Keep)
                return text;

            var sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!xsIsNonPrinting(c))
                    sb.Append(c);
                else if (nonPrintingChars == NonPrintingCharAction.Replace)
                    sb.Append(' ');
            }
            return sb.ToString();
        }

        private static bool xsIsNonPrinting(char c)
        {
            if (c == '\t' || c == '\r' || c == '\n')
                return false;
            switch (char.GetUnicodeCategory(c))
            {
                case System.Globalization.UnicodeCategory.LineSeparator:
                case System.Globalization.UnicodeCategory.ParagraphSeparator:
                case System.Globalization.UnicodeCategory.Control:
                case System.Globalization.UnicodeCategory.Format:
                    return true;
            }
            return false;
        }

        private static string xsFind(string key, IEnumerable<ResourceManager> rms)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            foreach (ResourceManager rm in rms)
            {
                try
                {
                    string s = rm.GetString(key);
                    if (s != null)
                        return s;
                }
                catch (MissingManifestResourceException)
                {
                }
                catch (InvalidOperationException)
                {
                    // The key names a resource that is not a string.
                }
            }
            return null;
        }
    }
}
