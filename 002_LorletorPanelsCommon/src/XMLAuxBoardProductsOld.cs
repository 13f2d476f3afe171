/*
 * Holds a catalogue of auxiliary board products, each with an idle and an alarm current, stored as
 * one XML document. The whole catalogue is read and written through XmlSerializer. Product names
 * can be translated in place using the common resources plus an optional specialist
 * ResourceManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorletor.Utils;
using Lorletor.Panels.Common.Properties;
using System.Resources;

namespace Lorletor.Panels.Common
{
    [XmlRoot("XMLAuxBoardProduct")]
    public class XMLAuxBoardProductOld : XMLProduct
    {
        [XmlElement]
        public decimal CurrentIdle;
        [XmlElement]
        public decimal CurrentAlarm;
    }

    [XmlRoot("XMLAuxBoardProducts")]
    public class XMLAuxBoardProductsOld
    {
        public const string FILENAME = "auxboardsproducts.xml";

        public List<XMLAuxBoardProductOld> AuxBoards = new List<XMLAuxBoardProductOld>();

        /// <summary>
        /// Rewrites each product Name in place, so calling this twice passes already-translated
        /// names back through the translation.
        /// </summary>
        public void PerformTranslations(ResourceManager specialistRM)
        {
            List<ResourceManager> rms = new List<ResourceManager>();

            // The common resource manager is always first in the list; specialistRM is appended
            // after it only when not null.
            rms.Add(new ResourceManager("Lorletor.Panels.Common.Properties.Resources", typeof(Properties.Resources).Assembly));

            if (specialistRM != null)
            {
                rms.Add(specialistRM);
            }

            foreach (XMLAuxBoardProductOld prod in AuxBoards)
            {
                prod.Name = Cultures.ResourceTranslate(prod.Name, rms);
            }
        }

        /// <summary>
        /// File.Create truncates any existing file, so a serializer failure partway through leaves
        /// that file incomplete.
        /// </summary>
        public static void sSave(string filename, XMLAuxBoardProductsOld prods)
        {
            using (Stream s = File.Create(filename))
            {
                XmlSerializer x = new XmlSerializer(typeof(XMLAuxBoardProductsOld));

                x.Serialize(s, prods);
            }
        }

        public static XMLAuxBoardProductsOld sLoad(string filename)
        {
            using (Stream s = File.OpenRead(filename))
            {
                XmlSerializer x = new XmlSerializer(typeof(XMLAuxBoardProductsOld));

                // The as-cast returns null if the root is not this type; malformed XML makes
                // Deserialize throw InvalidOperationException instead.
                return x.Deserialize(s) as XMLAuxBoardProductsOld;
            }
        }
    }
}
