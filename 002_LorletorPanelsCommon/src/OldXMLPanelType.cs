/*
 * Describes a panel product for an XML catalog and the container that saves and loads it. Each
 * product stores finish, currents, battery capacity, device type IDs, printer and extended-battery
 * flags and a loop count as XML elements or attributes. DeviceType reads and writes the first
 * device ID. Finish and FullName build localized display text from resource strings.
 * XMLPanelProductsOld holds the product list and writes or reads it as one XML document through
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorletor.Utils;
using System.IO;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.Common
{
	[XmlRoot("XMLPanelProduct")]
	public class XMLPanelProductOld : XMLProduct
	{
		/// <summary>
		/// XmlSerializer writes FinishType as the member name, not the number.
		/// </summary>
		public enum FINISH { NORMAL = 0, GRAPHITE = 1, SPECIAL = 2, METAL = 3, REDMETAL = 4, RACK = 5 }
		[XmlElement]
		public FINISH FinishType = FINISH.NORMAL;
		[XmlElement]
		public decimal CurrentIdle = 0.0M;
		[XmlElement]
		public decimal CurrentAlarm = 0.0M;
		[XmlElement]
		public decimal BatteryAH = 0.0M;
		/// <summary>
		/// Each byte is written as an ID element inside the DeviceTypes array element.
		/// </summary>
		[XmlArrayItem("ID")]
		public List<byte> DeviceTypes = new List<byte>();
		[XmlAttribute]
		public bool HasPrinter = false;
		[XmlAttribute]
		public bool HasExtendedBattery = false;
		[XmlElement]
		public int Loops = 0;

		/// <summary>
		/// Represents the panel device type (only includes first device!)
		/// </summary>
		[XmlIgnore]
		public byte DeviceType { 
			// An empty list reads as type 0, so callers cannot tell "no device" from a real type
			// 0.
			get { return DeviceTypes.Count > 0 ? DeviceTypes[0] : (byte)0; }
			set {
				// Only the first entry is replaced, or created when the list is empty; later
				// entries are left as they are.
				if (DeviceTypes.Count > 0) DeviceTypes[0] = value;
				else DeviceTypes.Add(value);
			}
		}
		[XmlIgnore]
		public virtual string Finish {
			get {
				if(FinishType == FINISH.GRAPHITE) return Resources.PanelFinishGraphite;
				if(FinishType == FINISH.SPECIAL) return Resources.PanelFinishSpecial;
				if(FinishType == FINISH.METAL) return Resources.PanelFinishMetal;
				if(FinishType == FINISH.REDMETAL) return Resources.PanelFinishRedMetal;
				if(FinishType == FINISH.RACK) return Resources.PanelFinishRack;
				// NORMAL, and any value outside the listed members, gives an empty finish.
				return "";
			}
		}
		[XmlIgnore]
		public override string FullName {
			get {
				// The combined case is tested first so it wins; for example, printer set and no
				// extended battery picks PanelProductWP, with Loops as argument 0 and Finish as
				// argument 1.
				if(HasPrinter && HasExtendedBattery) return string.Format(Resources.PanelProductWPEB, Loops, Finish);
				if(HasPrinter) return string.Format(Resources.PanelProductWP, Loops, Finish);
				if(HasExtendedBattery) return string.Format(Resources.PanelProductEB, Loops, Finish);
				return string.Format(Resources.PanelProduct, Loops, Finish);
			}
		}
	}

	[XmlRoot("XMLPanelProducts")]
	public class XMLPanelProductsOld
	{
		public const string FILENAME = "panelproducts.xml";

		public List<XMLPanelProductOld> Panels = new List<XMLPanelProductOld>();

		public void PerformTranslations()
		{
		}
		public static void sSave(string filename, XMLPanelProductsOld prods)
		{
			// File.Create overwrites any existing file at that path.
			using(Stream s = File.Create(filename)) {
				XmlSerializer serializer = new XmlSerializer(typeof(XMLPanelProductsOld));
				serializer.Serialize(s, prods);
			}
		}
		public static XMLPanelProductsOld sLoad(string filename)
		{
			using(Stream s = File.OpenRead(filename)) {
				XmlSerializer serializer = new XmlSerializer(typeof(XMLPanelProductsOld));
				// A missing file or XML that does not match the expected root throws instead of
				// returning.
				return serializer.Deserialize(s) as XMLPanelProductsOld;
			}
		}
	}
}
