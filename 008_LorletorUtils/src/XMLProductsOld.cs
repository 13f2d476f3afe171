/*
 * Defines XmlSerializer mappings for product records, plus two file containers, one listing
 * accessory products and one holding expiry settings. Shared product fields are serialized as
 * elements and the four boolean flags as attributes. The computed display properties are excluded
 * from serialization. The XmlRoot names on the Old classes omit the Old suffix, so documents with
 * those root elements load into these types. Each container reads or writes a whole file in a
 * single XmlSerializer call, and accessory names can afterwards be passed through the
 * resource-based translation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Resources;
using System.Xml;
using System.IO;

namespace Lorletor.Utils
{
    public abstract class XMLProduct
    {
        [XmlElement]
        public string ID = "";

        [XmlElement]
        public string AliasIDs = "";

        [XmlElement]
        public string Name = "";

        [XmlElement]
        public bool PriceIsKnown = false;

        [XmlElement]
        public decimal Price = 0;

        [XmlAttribute]
        public bool IsValvirix;

        [XmlAttribute]
        public bool IsLorletor;

        [XmlAttribute]
        public bool IsGALDETRA;

        [XmlAttribute]
        public bool IsUltimate;

        /// <summary>
        /// IDAndFullName and ToString are built on FullName, so a subclass that overrides it
        /// changes both. ID "A1" and Name "Base" give "A1 Base".
        /// </summary>
        [XmlIgnore]
        public virtual string FullName { get { return this.Name; } }

        [XmlIgnore]
        public virtual string IDAndFullName { get { return ID + " " + FullName; } }


        [XmlIgnore]
        public object Self { get { return this; } }

        public override string ToString()
        {
            return IDAndFullName;
        }

        /// <summary>
        /// ID and Name come from resource strings when the instance is constructed.
        /// </summary>
        public class NoProduct : XMLProduct
        {
            public NoProduct()
            {
                ID = Lorletor.Utils.Properties.Resources.NoProductCode;
                Name = Lorletor.Utils.Properties.Resources.NoProduct;
            }
        }
    }


    /// <summary>
    /// Do not remove - only for legacy load perpose
    /// </summary>
    [XmlRoot("XMLDeviceProduct")]
    public class XMLDeviceProductOld : XMLProduct
    {
        [XmlElement]
        public decimal LoopCurrentIdle = 0;

        [XmlElement]
        public decimal LoopCurrentAlarm = 0;

        [XmlElement]
        public decimal LoopCurrentLEDExtra = 0;

        /// <summary>
        /// XmlSerializer assigns only the elements it finds, so these initializer values remain for
        /// any element missing from a loaded file.
        /// </summary>
        [XmlElement]
        public decimal LoopVoltageLow = 20;

        [XmlElement]
        public decimal LoopVoltageHigh = 28;
    }

    /// <summary>
    /// Do not remove - only for legacy load perpose
    /// </summary>
    [XmlRoot("XMLAccessoryProduct")]
    public class XMLAccessoryProductOld : XMLProduct
    {

    }

    /// <summary>
    /// Do not remove - only for legacy load perpose
    /// </summary>
    [XmlRoot("XMLAccessoryProducts")]
    public class XMLAccessoryProductsOld
    {
        public const string FILENAME = "accessories.xml";

        public List<XMLAccessoryProductOld> Accessories = new List<XMLAccessoryProductOld>();

        public void PerformTranslations()
        {
            // Each accessory's Name is replaced in place with the result of
            // Cultures.ResourceTranslate against the library's resource set.
            System.Resources.ResourceManager l_R = new System.Resources.ResourceManager("Lorletor.Utils.Properties.Resources", typeof(Lorletor.Utils.Properties.Resources).Assembly);
            foreach (XMLAccessoryProductOld l_A in this.Accessories)
            {
                l_A.Name = Cultures.ResourceTranslate(l_A.Name, l_R);
            }
        }

        public static void sSave(string filename, XMLAccessoryProductsOld prods)
        {
            // File.Create creates or truncates the file, so a shorter document leaves no trailing
            // content from an older one.
            using (Stream s = File.Create(filename))
            {
                XmlSerializer xs = new XmlSerializer(typeof(XMLAccessoryProductsOld));
                xs.Serialize(s, prods);
            }
        }

        public static XMLAccessoryProductsOld sLoad(string filename)
        {
            using (Stream s = File.OpenRead(filename))
            {
                XmlSerializer xs = new XmlSerializer(typeof(XMLAccessoryProductsOld));
                // The as cast yields null, not an exception, if the result is not of this type.
                return xs.Deserialize(s) as XMLAccessoryProductsOld;
            }
        }
    }

    [XmlRoot("XMLProductConfig")]
    public class XMLProductConfigOld
    {
        public const string FILENAME = "productconfig.xml";

        [XmlElement]
        public bool EnableExpire = false;

        /// <summary>
        /// With EnableExpire false and Expire at DateTime.MaxValue, a file missing these elements
        /// loads with both defaults intact.
        /// </summary>
        [XmlElement]
        public DateTime Expire = DateTime.MaxValue;

        public static void sSave(string filename, XMLProductConfigOld prods)
        {
            using (Stream s = File.Create(filename))
            {
                XmlSerializer xs = new XmlSerializer(typeof(XMLProductConfigOld));
                xs.Serialize(s, prods);
            }
        }

        public static XMLProductConfigOld sLoad(string filename)
        {
            using (Stream s = File.OpenRead(filename))
            {
                XmlSerializer xs = new XmlSerializer(typeof(XMLProductConfigOld));
                return xs.Deserialize(s) as XMLProductConfigOld;
            }
        }
    }
}
