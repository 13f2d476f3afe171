/*
 * Holds the root configuration: lists of fire and EC sites, plus a nested floor-plan model in
 * which a view holds buildings, buildings hold floors, and floors hold sections and devices. Every
 * settings class overrides the same hooks (xNew, xCopyFrom, xEquals, xHashCode,
 * xEnumerateSubSettings); each override runs the base version first and then handles its own
 * fields. sLoad rejects files with no version or a newer major.minor version. sSave stamps the
 * current version before writing. After loading, sites are sorted and de-duplicated, grid maps are
 * applied, and parent links are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lorletor.Utils;
using System.Windows.Media;
using Lorletor.SI.Config.Properties;
using System.ComponentModel;

namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
	{
		public static readonly DateTime DEFAULT_TIME = new DateTime(2000, 1, 1);
		public static readonly Version CURRENTFILEVERSION = new Version(1, 0, 1, 0);

		#region File Version

		/// <summary>
		/// Kept out of the XML; the value is stored through FileVersionString instead.
		/// </summary>
		[XmlIgnore]
		public Version FileVersion { get; set; }

		/// <summary>
		/// An empty or missing element reads back as a null FileVersion, which sLoad turns into an
		/// unsupported-version error. A malformed string makes the Version constructor throw during
		/// deserialization.
		/// </summary>
		[XmlElement("FileVersion")]
		public string FileVersionString
		{
			get { return FileVersion != null ? FileVersion.ToString() : string.Empty; }
			set { FileVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
		}

		#endregion

		#region Floor Plans

		#region Base Class

		/// <summary>
		/// Position and two scale factors shared by images and drawable elements. A new instance
		/// sits at the origin (0,0) with both scales at 1.
		/// </summary>
		public abstract class FloorViewPositional : SettingsIdentifiable
		{
			public double ScaleParent { get; set; }
			public double ScaleSub { get; set; }
			public double X { get; set; }
			public double Y { get; set; }

			public FloorViewPositional()
			{
				X = Y = 0;
				ScaleParent = ScaleSub = 1;
			}

			/// <summary>
			/// The base copy has already run when the type check fails, so a mismatched source can
			/// leave this object partly overwritten before InvalidCastException is thrown.
			/// </summary>
			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorViewPositional pos = obj as FloorViewPositional;
				if (pos == null)
					throw new InvalidCastException();

				this.X = pos.X;
				this.Y = pos.Y;
				this.ScaleParent = pos.ScaleParent;
				this.ScaleSub = pos.ScaleSub;
			}

			/// <summary>
			/// In the "all fields equal || xRetNotEqual()" form, xRetNotEqual runs only when a
			/// comparison fails. Doubles are compared with ==, so a NaN coordinate never equals
			/// itself.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorViewPositional dis = obj as FloorViewPositional;
				if (dis == null)
					return xRetNotEqual();

				return this.X == dis.X && this.Y == dis.Y && this.ScaleParent == dis.ScaleParent && this.ScaleSub == dis.ScaleSub || xRetNotEqual();
			}

			/// <summary>
			/// Fields are combined with plain XOR, so swapping values between fields (X=1,Y=2
			/// versus X=2,Y=1) gives the same hash. Equal objects still hash alike, which is all
			/// the hash needs.
			/// </summary>
			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= ScaleParent.GetHashCode();
				hash ^= ScaleSub.GetHashCode();
				hash ^= X.GetHashCode();
				hash ^= Y.GetHashCode();

				return hash;
			}
		}

		/// <summary>
		/// Adds fill, border and text styling and an image to the positional data; buildings,
		/// floors and sections derive from it.
		/// </summary>
		public abstract class FloorViewElement : FloorViewPositional
		{
			public System.Windows.Media.Color BackColor { get; set; }
			public System.Windows.Media.Color BorderColor { get; set; }
			public int BorderWidth { get; set; }
			public System.Windows.Media.Color TextBackColor { get; set; }
			public System.Windows.Media.Color TextColor { get; set; }
			public string Text { get; set; }
			public SISettings.FloorViewImage Image { get; set; }

			public FloorViewElement()
			{
				this.BackColor = Colors.Transparent;
				this.BorderColor = Colors.Black;
				this.BorderWidth = 0;
				// ARGB hex string: alpha 0x88 (136 of 255) over white, giving a half-transparent
				// white behind the text.
				this.TextBackColor = (Color)ColorConverter.ConvertFromString("#88FFFFFF");
				this.TextColor = Colors.Black;
				this.Text = string.Empty;
				// Each element starts with its own empty image rather than null. The Image setter
				// can still store null, which is why equality uses object.Equals and hashing uses
				// sSafeHash.
				this.Image = new FloorViewImage();
			}

			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorViewElement ele = obj as FloorViewElement;
				if (ele == null)
					throw new InvalidCastException();

				this.BackColor = ele.BackColor;
				this.BorderColor = ele.BorderColor;
				this.BorderWidth = ele.BorderWidth;
				this.TextBackColor = ele.TextBackColor;
				this.TextColor = ele.TextColor;
				this.Text = ele.Text;
				this.Image = Settings.sSafeCopy(ele.Image);
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorViewElement ele = obj as FloorViewElement;
				if (ele == null)
					return xRetNotEqual();

				return this.BackColor == ele.BackColor && this.BorderColor == ele.BorderColor && this.BorderWidth == ele.BorderWidth && this.TextBackColor == ele.TextBackColor && this.TextColor == ele.TextColor
					&& this.Text == ele.Text && object.Equals(this.Image, ele.Image) || xRetNotEqual();
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= BackColor.GetHashCode();
				hash ^= BorderColor.GetHashCode();
				hash ^= BorderWidth.GetHashCode();
				hash ^= TextBackColor.GetHashCode();
				hash ^= TextColor.GetHashCode();
				hash ^= Settings.sSafeHash(Text);
				hash ^= Settings.sSafeHash(Image);

				return hash;
			}

			/// <summary>
			/// A null Image is skipped, so walkers of the sub-settings tree never receive null from
			/// this level.
			/// </summary>
			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach (ISettings e in base.xEnumerateSubSettings())
					yield return e;

				if (Image != null)
					yield return Image;
			}
		}

		#endregion

		#region Main View

		/// <summary>
		/// Root of the floor-plan tree. It implements IFloorElement but owns only colours and
		/// buildings. The other interface members return fixed values and their setters discard
		/// writes, so generic editors can address the root like any element.
		/// </summary>
		public class FloorView : SettingsIdentifiable, IFloorElement
		{
			#region Properties

			public System.Windows.Media.Color BackColor { get; set; }
			public System.Windows.Media.Color TextColor { get; set; }
			public SettingsList<FloorViewBuilding> Buildings { get; set; }

			[XmlIgnore]
			public IEnumerable<IFloorElement> AllSubElements
			{
				// Buildings are the only children, so generic tree walks such as sFindDevice
				// descend from here into buildings.
				get { return Buildings; }
			}

			[XmlIgnore]
			public FloorViewImage Image { get { return null; } }
			
			[XmlIgnore]
			public System.Windows.Media.Color BorderColor
			{
				get { return Colors.Transparent; }
				set { }
			}

			[XmlIgnore]
			public int BorderWidth
			{
				get { return 0; }
				set { }
			}

			[XmlIgnore]
			public System.Windows.Media.Color TextBackColor
			{
				get { return Colors.Transparent; }
				set { }
			}

			[XmlIgnore]
			public string Text
			{
				get { return null;}
				set { }
			}

			/// <summary>
			/// Description names this level and ChildDescription names what AddSub creates; each
			/// level of the tree follows this pairing.
			/// </summary>
			[XmlIgnore]
			public string Description { get { return Resources.FloorPlans; } }

			[XmlIgnore]
			public string ChildDescription { get { return Resources.Building; } }

			#endregion

			#region Enumerators

			/// <summary>
			/// Depth-first, pre-order search: each child is tested, then searched recursively
			/// before its next sibling, and the first match wins. On a floor, sections come before
			/// floor-level devices in AllSubElements, so a matching device inside a section is
			/// found before one placed directly on the floor. Returns null when nothing matches.
			/// </summary>
			public static FloorViewDevice sFindDevice(IFloorElement parent, AllocatedEntry location)
			{
				foreach (IFloorElement ele in parent.AllSubElements)
				{
					FloorViewDevice dev = ele as FloorViewDevice;
					if (dev != null && dev.Location.Equals(location))
						return dev;

					FloorViewDevice ret = sFindDevice(ele, location);
					if (ret != null)
						return ret;
				}

				return null;
			}

			#endregion

			#region Constructors

			public FloorView()
			{
				Buildings = new SettingsList<FloorViewBuilding>();
				BackColor = (Color) ColorConverter.ConvertFromString("#DDDDDD");
				TextColor = Colors.Black;
			}

			#endregion

			#region Manipulators

			/// <summary>
			/// The new building gets fresh IDs before it joins the list, so it does not share
			/// identity with other elements.
			/// </summary>
			public IFloorElement AddSub()
			{
				FloorViewBuilding build = new FloorViewBuilding();
				build.CreateAllNewIDs();
				Buildings.Add(build);
				return build;
			}

			public void RemoveSub(IFloorElement sub)
			{
				Buildings.Remove(sub as FloorViewBuilding);
			}

			#endregion

			#region Accessors

			/// <summary>
			/// Searches the whole tree from this root using sFindDevice.
			/// </summary>
			public FloorViewDevice FindDevice(AllocatedEntry location)
			{
				return sFindDevice(this, location);
			}

			#endregion

			#region Cloning

			protected override ISettings xNew()
			{
				return new FloorView();
			}

			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorView view = obj as FloorView;
				if (view == null)
					throw new InvalidCastException();

				Buildings = Settings.sSafeCopy(view.Buildings);
				BackColor = view.BackColor;
				TextColor = view.TextColor;
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorView dis = obj as FloorView;
				if (dis == null)
					return xRetNotEqual();

				// Buildings are compared with AllEquals, and the colours are compared as values.
				return Buildings.AllEquals(dis.Buildings) && BackColor == dis.BackColor && TextColor == dis.TextColor || xRetNotEqual();
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Collections.GetHashCode(Buildings);
				hash ^= BackColor.GetHashCode();
				hash ^= TextColor.GetHashCode();

				return hash;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach (ISettings e in base.xEnumerateSubSettings())
					yield return e;

				foreach (ISettings e in Settings.sSafeEnumerate(Buildings))
					yield return e;
			}
			#endregion
		}

		#endregion

		#region Image

		/// <summary>
		/// A positioned, scaled picture identified only by its file name.
		/// </summary>
		public class FloorViewImage : FloorViewPositional
		{
			#region Properties
			public string Filename { get; set; }
			#endregion

			#region Constructors

			public FloorViewImage()
			{
				Filename = string.Empty;
			}

			#endregion

			#region Cloning

			protected override ISettings xNew()
			{
				return new FloorViewImage();
			}

			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorViewImage img = obj as FloorViewImage;
				if (img == null)
					throw new InvalidCastException();

				Filename = img.Filename;
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorViewImage img = obj as FloorViewImage;
				if (img == null)
					return xRetNotEqual();

				return Filename == img.Filename || xRetNotEqual();
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Settings.sSafeHash(Filename);

				return hash;
			}

			#endregion
		}

		#endregion

		#region Building

		/// <summary>
		/// A building's children are floors. AddSub numbers each new floor after the highest
		/// existing one.
		/// </summary>
		public class FloorViewBuilding : FloorViewElement, IFloorElement
		{
			#region Properties

			public SettingsList<FloorViewFloor> Floors { get; set; }

			[XmlIgnore]
			public IEnumerable<IFloorElement> AllSubElements
			{
				get { return Floors; }
			}

			[XmlIgnore]
			public string Description { get { return Resources.Building; } }

			[XmlIgnore]
			public string ChildDescription { get { return Resources.Floor; } }

			#endregion

			#region Constructors

			public FloorViewBuilding()
			{
				Floors = new SettingsList<FloorViewFloor>();
			}

			#endregion

			#region Manipulators

			public IFloorElement AddSub()
			{
				FloorViewFloor floor = new FloorViewFloor();
				floor.CreateAllNewIDs();
				// Max would throw on an empty list, so the first floor keeps the constructor
				// default of 0. Later floors get the highest number plus one: with floors numbered
				// 0 and 2, the new floor gets 3. Gaps are never filled.
				if (Floors.Count > 0)
					floor.FloorNumber = Floors.Max(r => r.FloorNumber) + 1;
				Floors.Add(floor);
				return floor;
			}

			public void RemoveSub(IFloorElement sub)
			{
				Floors.Remove(sub as FloorViewFloor);
			}

			#endregion

			#region Cloning

			protected override ISettings xNew()
			{
				return new FloorViewBuilding();
			}

			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorViewBuilding build = obj as FloorViewBuilding;
				if (build == null)
					throw new InvalidCastException();

				Floors = Settings.sSafeCopy(build.Floors);
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorViewBuilding build = obj as FloorViewBuilding;
				if (build == null)
					return xRetNotEqual();

				return Floors.AllEquals(build.Floors) || xRetNotEqual();
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= Collections.GetHashCode(Floors);

				return hash;
			}

			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach (ISettings e in base.xEnumerateSubSettings())
					yield return e;

				foreach (ISettings e in Settings.sSafeEnumerate(Floors))
					yield return e;
			}

			#endregion
		}

		#endregion

		#region Floor

		/// <summary>
		/// A floor holds two child lists, sections and devices placed directly on the floor, and
		/// implements IFloorDevices over the second.
		/// </summary>
		public class FloorViewFloor : FloorViewElement, IFloorDevices
		{
			#region Properties

			public int FloorNumber { get; set; }
			public SettingsList<FloorViewSection> Sections { get; set; }
			public SettingsList<FloorViewDevice> Devices { get; set; }

			[XmlIgnore]
			public IEnumerable<IFloorElement> AllSubElements
			{
				get
				{ 
					// Sections are yielded before devices; sFindDevice relies on this order when
					// it searches.
					foreach (FloorViewSection ele in Sections)
						yield return ele;

					foreach (FloorViewDevice ele in Devices)
						yield return ele;
				}
			}

			[XmlIgnore]
			public IEnumerable<FloorViewDevice> SubDevices { get { return Devices; } }

			[XmlIgnore]
			public string Description { get { return Resources.Floor; } }

			[XmlIgnore]
			public string ChildDescription { get { return Resources.FloorSection; } }

			#endregion

			#region Constructors

			public FloorViewFloor()
			{
				FloorNumber = 0;
				Sections = new SettingsList<FloorViewSection>();
				Devices = new SettingsList<FloorViewDevice>();
			}

			#endregion

			#region Manipulators

			public IFloorElement AddSub()
			{
				FloorViewSection section = new FloorViewSection();
				section.CreateAllNewIDs();
				Sections.Add(section);
				return section;
			}

			/// <summary>
			/// The element is tried against both lists. Anything that is neither a section nor a
			/// device is ignored.
			/// </summary>
			public void RemoveSub(IFloorElement sub)
			{
				FloorViewSection section = sub as FloorViewSection;
				if (section != null)
					Sections.Remove(section);

				FloorViewDevice device = sub as FloorViewDevice;
				if (device != null)
					Devices.Remove(device);
			}

			/// <summary>
			/// Unlike AddSub, which creates a section, this places a new device directly on the
			/// floor.
			/// </summary>
			public FloorViewDevice AddDevice()
			{
				FloorViewDevice dev = new FloorViewDevice();
				dev.CreateAllNewIDs();
				Devices.Add(dev);
				return dev;
			}

			#endregion

			#region Accessors

			public string GenerateTitle()
			{
				// With FloorNumber 2 and empty Text, the result is Resources.FloorNumber formatted
				// with 2. With Text "Lobby", it is Resources.FloorNumberText formatted with 2 and
				// "Lobby".
				return string.IsNullOrEmpty(this.Text) ? string.Format(Resources.FloorNumber, this.FloorNumber) : string.Format(Resources.FloorNumberText, this.FloorNumber, this.Text ?? string.Empty);
			}

			#endregion

			#region Cloning

			protected override ISettings xNew()
			{
				return new FloorViewFloor();
			}

			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				FloorViewFloor floor = obj as FloorViewFloor;
				if (floor == null)
					throw new InvalidCastException();

				FloorNumber = floor.FloorNumber;
				Sections = Settings.sSafeCopy(floor.Sections);
				Devices = Settings.sSafeCopy(floor.Devices);
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				FloorViewFloor floor = obj as FloorViewFloor;
				if (floor == null)
					return xRetNotEqual();

				return FloorNumber == floor.FloorNumber && Sections.AllEquals(floor.Sections) && Devices.AllEquals(floor.Devices) || xRetNotEqual();
			}

			protected override int xHashCode()
			{
				int hash = base.xHashCode();
				hash ^= FloorNumber.GetHashCode();
				hash ^= Collections.GetHashCode(Sections);
				hash ^= Collections.GetHashCode(Devices);

				return hash;
			}

			/// <summary>
			/// Same order as AllSubElements: base items, then sections, then devices.
			/// </summary>
			protected override IEnumerable<ISettings> xEnumerateSubSettings()
			{
				foreach (ISettings e in base.xEnumerateSubSettings())
					yield return e;

				foreach (ISettings e in Settings.sSafeEnumerate(Sections))
					yield return e;

				foreach (ISettings e in Settings.sSafeEnumerate(Devices))
					yield return e;
			}
			#endregion
		}

		#endregion

		#region Section

		public partial class FloorViewSection : FloorViewElement, IFloorDevices
		{
			#region Properties

			/// <summary>
			/// A section's only children are devices, so AddSub and RemoveSub work on this list
			/// alone.
			/// </summary>
			public SettingsList<FloorViewDevice> Devices { get; set; }

			[XmlIgnore]
			public IEnumerable<IFloorElement> AllSubElements
			{
				get { return Devices; }
			}

			[XmlIgnore]
			public IEnumerable<FloorViewDevice> SubDevices { get { return Devices; } }

			[XmlIgnore]
			public string Description { get { return Resources.FloorSection; } }

			[XmlIgnore]
			public string ChildDescription { get { return Resources.Device; } }

			#endregion

			#region Constructors

			public FloorViewSection()
			{
				Devices = new SettingsList<FloorViewDevice>();
			}

			#endregion

			#region Manipulators

			public IFloorElement AddSub()
			{
				FloorViewDevice dev = new FloorViewDevice();
				dev.CreateAllNewIDs();
				Devices.Add(dev);
				return dev;
			}

			public void RemoveSub(IFloorElement sub)
			{
				Devices.Remove(sub as FloorViewDevice);
			}
			#endregion
		}

		#endregion

		#endregion

		#region Setup

		/// <summary>
		/// Both site lists start empty rather than null.
		/// </summary>
		public SISettings()
		{
			FireSites = new SettingsList<FireSite>();
			ECSites = new SettingsList<ECSite>();
		}

		#endregion

		#region Properties

		public SettingsList<FireSite> FireSites { get; set; }
		public SettingsList<ECSite> ECSites { get; set; }

		#endregion

		#region Manipulators

		/// <summary>
		/// Delegates to each site; this runs after every load through xPostLoadProcessing.
		/// </summary>
		public void SortAndRemoveDuplicates()
		{
			foreach (FireSite site in FireSites)
				site.SortAndRemoveDuplicates();

			foreach (ECSite site in ECSites)
				site.SortAndRemoveDuplicates();
		}

		/// <summary>
		/// Routes by runtime type. A null site or any other Site subclass falls through to
		/// NotImplementedException.
		/// </summary>
		public void AddSite(Site site)
		{
			if (site is FireSite)
				FireSites.Add(site as FireSite);
			else if (site is ECSite)
				ECSites.Add(site as ECSite);
			else
				throw new NotImplementedException();
		}

		/// <summary>
		/// Yields every fire site first and then every EC site.
		/// </summary>
		public IEnumerable<Site> EnumerateSites()
		{
			foreach (Site site in FireSites)
				yield return site;

			foreach (Site site in ECSites)
				yield return site;
		}

		/// <summary>
		/// Goes through sSave, so the file version is stamped on each save.
		/// </summary>
		public override void Save(string path)
		{
			sSave(path, this);
		}

		#endregion

		#region Cloning

		protected override ISettings xNew()
		{
			return new SISettings();
		}

		protected override void xCopyFrom(object obj)
		{
			base.xCopyFrom(obj);

			SISettings settings = obj as SISettings;
			if (settings == null)
				throw new InvalidCastException();

			FireSites = Settings.sSafeCopy(settings.FireSites);
			ECSites = Settings.sSafeCopy(settings.ECSites);
		}

		protected override bool xEquals(object obj)
		{
			if (!base.xEquals(obj))
				return xRetNotEqual();

			SISettings s = obj as SISettings;
			if (s == null)
				return xRetNotEqual();

			// Returns early when the fire lists differ, so the EC lists are compared only when the
			// fire lists match.
			if (!FireSites.AllEquals(s.FireSites))
				return xRetNotEqual();

			return ECSites.AllEquals(s.ECSites) || xRetNotEqual();
		}

		protected override int xHashCode()
		{
			int hash = base.xHashCode();

			hash ^= Collections.GetHashCode(FireSites);
			hash ^= Collections.GetHashCode(ECSites);

			return hash;
		}

		protected override IEnumerable<ISettings> xEnumerateSubSettings()
		{
			//enumerate base settings
			foreach (ISettings sub in base.xEnumerateSubSettings())
				yield return sub;

			//enumerate settings lists
			foreach (ISettings sub in Settings.sSafeEnumerate(FireSites))
				yield return sub;

			foreach (ISettings sub in Settings.sSafeEnumerate(ECSites))
				yield return sub;
		}

		/// <summary>
		/// Runs the base step first, then sorts each site and removes duplicates.
		/// </summary>
		protected override void xPostLoadProcessing()
		{
			base.xPostLoadProcessing();

			SortAndRemoveDuplicates();
		}

		/// <summary>
		/// Each site's grid map is applied after the whole tree is processed, once its panels
		/// have their IDs, zones and zone groups. Applying replaces the panels with copies, so the
		/// parent links are rebuilt afterwards.
		/// </summary>
		public override void PostLoadProcessing()
		{
			base.PostLoadProcessing();

			foreach (FireSite site in FireSites)
				FireGridMap.sApplyMapIfPos(site);
			BuildParentTree();
		}

		#endregion

		#region Load / Save

		/// <summary>
		/// Deserializes, then checks the version. A missing object or version raises
		/// UnsupportedFileVersion, and a newer major.minor raises UnsupportedFileVersionTooNew.
		/// Deserialization failures propagate to the caller.
		/// </summary>
		public static SISettings sLoad(string filepath)
		{
			try
			{
				//load
				SISettings settings = Settings.sLoad<SISettings>(filepath);

				//check for null settings object or version mismatch
				if (settings == null || settings.FileVersion == null)
					throw new Exception(Resources.UnsupportedFileVersion);

				//look for file that is too new
				Version fileVer = new Version(settings.FileVersion.Major, settings.FileVersion.Minor);
				Version MaxVer = new Version(CURRENTFILEVERSION.Major, CURRENTFILEVERSION.Minor);
				if (fileVer > MaxVer)
					throw new Exception(Resources.UnsupportedFileVersionTooNew);

				return settings;
			}
			catch (Exception x)
			{
				throw x;
			}
		}

		public static void sSave(string filepath, SISettings data)
		{
			// The caller's object is changed here: after saving, its FileVersion reads as the
			// current version even if it was loaded from an older file.
			data.FileVersion = CURRENTFILEVERSION;
			Settings.sSave(filepath, data);
		}

		#endregion
	}
}
