/*
 * Models a site's configuration: floor views that hold devices, a five-number location record
 * (AllocatedEntry), and abstract Site, Panel, Loop and Zone bases. Every class plugs into the
 * Settings framework by overriding xNew, xCopyFrom, xEquals, xHashCode and sometimes
 * xEnumerateSubSettings; all but xNew call the base version first and then handle only their own
 * fields. Site reaches panels, loops, devices and zones only through abstract enumerators, so
 * lookups such as FindDevice and FindLocation walk down Panel, then Loop, then Device.
 * AllocatedEntry shows which level a location points at by which of its numbers are nonzero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;
using System.ComponentModel;
using System.Xml.Serialization;
using Lorletor.Panels.Common;
using Lorletor.Devices.Common;
using Lorletor.SI.Config.Properties;

namespace Lorletor.SI.Config
{
    partial class SISettings
    {
        public partial class FloorViewSection : FloorViewElement, IFloorDevices
        {
            /// <summary>
            /// The new device gets fresh IDs from CreateAllNewIDs before it joins Devices, and it
            /// is returned so the caller can then fill in its Location.
            /// </summary>
            public FloorViewDevice AddDevice()
            {
                FloorViewDevice dev = new FloorViewDevice();
                dev.CreateAllNewIDs();
                Devices.Add(dev);
                return dev;
            }

            /// <summary>
            /// Returns a blank FloorViewSection, so an instance made through this hook has the same
            /// concrete type.
            /// </summary>
            protected override ISettings xNew()
            {
                return new FloorViewSection();
            }

            /// <summary>
            /// Inherited fields are copied by the base call first. A source of any other type
            /// raises InvalidCastException instead of being partly copied.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                FloorViewSection st = obj as FloorViewSection;
                if (st == null)
                    throw new InvalidCastException();

                // Devices is taken through Settings.sSafeCopy rather than assigned straight from
                // the source.
                this.Devices = Settings.sSafeCopy(st.Devices);
            }

            /// <summary>
            /// Every mismatch returns the result of xRetNotEqual in place of a plain false. The
            /// pattern "condition || xRetNotEqual()" returns true without calling it when the
            /// condition holds.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                FloorViewSection st = obj as FloorViewSection;
                if (st == null)
                    return xRetNotEqual();

                return (Devices.AllEquals(st.Devices))
                    || xRetNotEqual();
            }

            /// <summary>
            /// Hashes the same data that xEquals compares (base state plus Devices), so equal
            /// sections give equal hashes.
            /// </summary>
            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Collections.GetHashCode(Devices);

                return hash;
            }

            /// <summary>
            /// Yields the base sub-settings first, then each device, so a walk over sub-settings
            /// reaches every device's Location through FloorViewDevice.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings sub in base.xEnumerateSubSettings())
                    yield return sub;

                foreach (ISettings sub in Settings.sSafeEnumerate(this.Devices))
                    yield return sub;
            }
        }

        /// <summary>
        /// Leaf floor element that only records where a device sits. It has no children:
        /// AllSubElements is empty, AddSub returns null, RemoveSub does nothing and
        /// ChildDescription is null.
        /// </summary>
        public class FloorViewDevice : FloorViewElement, IFloorElement
        {
            /// <summary>
            /// The constructor sets this to an all-zero AllocatedEntry. That value satisfies none
            /// of the Is* tests, because each test needs at least one nonzero field.
            /// </summary>
            public AllocatedEntry Location { get; set; }

            /// <summary>
            /// XmlIgnore keeps these computed values out of the serialized form; a new array is
            /// built on each get.
            /// </summary>
            [XmlIgnore]
            public IEnumerable<IFloorElement> AllSubElements
            {
                get { return new IFloorElement[] { }; }
            }

            [XmlIgnore]
            public string Description
            {
                get { return Resources.Device; }
            }

            [XmlIgnore]
            public string ChildDescription
            {
                get { return null; }
            }

            public FloorViewDevice()
            {
                this.Location = new AllocatedEntry();
            }

            /// <summary>
            /// Returns null because a device can hold no sub-element; callers must expect null
            /// here.
            /// </summary>
            public IFloorElement AddSub()
            {
                return null;
            }

            public void RemoveSub(IFloorElement sub)
            {
            }

            protected override ISettings xNew()
            {
                return new FloorViewDevice();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                FloorViewDevice st = obj as FloorViewDevice;
                if (st == null)
                    throw new InvalidCastException();

                // Location is taken through sSafeCopy rather than shared with the source.
                this.Location = Settings.sSafeCopy(st.Location);
			}

			/// <summary>
			/// Object.Equals is used for Location, so two null locations match and a null against a
			/// non-null one does not.
			/// </summary>
			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

                FloorViewDevice st = obj as FloorViewDevice;
                if (st == null)
                    return xRetNotEqual();

				return (Object.Equals(this.Location, st.Location))
					|| xRetNotEqual();
			}

            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Settings.sSafeHash(this.Location);

                return hash;
            }

            /// <summary>
            /// A null Location is skipped, so callers walking sub-settings never receive null from
            /// this element.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings sub in base.xEnumerateSubSettings())
                    yield return sub;

                if (this.Location != null)
                    yield return this.Location;
            }
		}
		
		/// <summary>
		/// A location given as five integers, where zero means "not set" at that level. Description
		/// is not serialized; it only overrides ToString.
		/// </summary>
		public class AllocatedEntry : Settings
		{
			public int Panel { get; set; }
			public int Loop { get; set; }
			public int Address { get; set; }
			public int Zone { get; set; }
			public int AddressSub { get; set; }

			[XmlIgnore]
			public string Description { get; set; }

			public const int DELAY_ADDRESS = 251;

			/// <summary>
			/// Each Is* test fixes one pattern of zero and nonzero fields, so at most one can be
			/// true. For example (2,0,0,0,0) is IsPanel and (2,0,0,5,0) is IsPanelZone. A nonzero
			/// AddressSub makes all of them false. Negative values count as nonzero.
			/// </summary>
			[XmlIgnore]
			public bool IsPanel
			{
				get
				{
					return (Panel != 0) && (Loop == 0) && (Address == 0) && (Zone == 0) && (AddressSub == 0);
				}
			}

			[XmlIgnore]
			public bool IsLoop
			{
				get
				{
					return (Panel != 0) && (Loop != 0) && (Address == 0) && (Zone == 0) && (AddressSub == 0);
				}
			}

			[XmlIgnore]
			public bool IsDevice
			{
				get
				{
					return (Panel != 0) && (Loop != 0) && (Address != 0) && (Zone == 0) && (AddressSub == 0);
				}
			}

			[XmlIgnore]
			public bool IsGlobalZone
			{
				get
				{
					return (Panel == 0) && (Loop == 0) && (Address == 0) && (Zone != 0) && (AddressSub == 0);
				}
			}

			[XmlIgnore]
			public bool IsPanelZone
			{
				get
				{
					return (Panel != 0) && (Loop == 0) && (Address == 0) && (Zone != 0) && (AddressSub == 0);
				}
			}

			/// <summary>
			/// Plain sum of all five fields. When no field is negative, a sum of zero means every
			/// field is zero.
			/// </summary>
			public int CalcSum()
			{
				return (Panel + Loop + Address + Zone + AddressSub);
			}

			/// <summary>
			/// A set Description wins. Otherwise the fields are listed in the order Panel, Loop,
			/// Address, Zone, AddressSub, e.g. "1,2,15,0,0".
			/// </summary>
			public override string ToString()
			{
				return Description ?? String.Format("{0},{1},{2},{3},{4}", Panel, Loop, Address, Zone, AddressSub);
			}
			
			/// <summary>
			/// Compares only panel, loop and address. Zone and AddressSub are ignored, so an entry
			/// with a sub-address still matches its parent device.
			/// </summary>
			public bool IsSameAddress(int panel, int loop, int address)
			{
				return Panel.Equals(panel) && Loop.Equals(loop) && Address.Equals(address);
			}

			public bool IsSameLoop(int panel, int loop)
			{
				return Panel.Equals(panel) && Loop.Equals(loop);
			}

			public bool IsSamePanel(int panel)
			{
				return Panel.Equals(panel);
			}

			/// <summary>
			/// This overload ignores Panel, so a zone number matches on any panel. The overload
			/// below also requires the panel to match.
			/// </summary>
			public bool IsSameZone(int zone)
			{
				return Zone.Equals(zone);
			}

			public bool IsSameZone(int panel, int zone)
			{
				return Panel.Equals(panel) && Zone.Equals(zone);
			}

			public bool IsSameSubAddress(int panel, int loop, int address, int addressSub)
			{
				return Panel.Equals(panel) && Loop.Equals(loop) && Address.Equals(address) && AddressSub.Equals(addressSub);
			}

			/// <summary>
			/// All fields start at zero, which is the "nothing allocated" state that none of the
			/// Is* tests accepts.
			/// </summary>
			public AllocatedEntry() : base()
			{
				Panel = 0;
				Loop = 0;
				Address = 0;
				Zone = 0;
				AddressSub = 0;
			}

			/// <summary>
			/// Arguments come in the order panel, loop, zone, address, which differs from the field
			/// order in ToString. For example new AllocatedEntry(1, 2, 0, 15) gives Panel 1, Loop
			/// 2, Address 15.
			/// </summary>
			public AllocatedEntry(int panel, int loop, int zone, int address, int addressSub) : this()
			{
				Panel = panel;
				Loop = loop;
				Zone = zone;
				Address = address;
				AddressSub = addressSub;
			}

			public AllocatedEntry(int panel, int loop, int zone, int address) : this()
			{
				Panel = panel;
				Loop = loop;
				Zone = zone;
				Address = address;
				AddressSub = 0;
			}

			protected override ISettings xNew()
			{
				return new AllocatedEntry();
			}

			/// <summary>
			/// Description is copied as well, but xEquals and xHashCode ignore it, so entries that
			/// differ only in Description still compare equal.
			/// </summary>
			protected override void xCopyFrom(object obj)
			{
				base.xCopyFrom(obj);

				AllocatedEntry st = obj as AllocatedEntry;
				if (st == null)
					throw new InvalidCastException();

				Panel = st.Panel;
				Loop = st.Loop;
				Address = st.Address;
				Zone = st.Zone;
				AddressSub = st.AddressSub;
				Description = st.Description;
			}

			protected override bool xEquals(object obj)
			{
				if (!base.xEquals(obj))
					return xRetNotEqual();

				AllocatedEntry st = obj as AllocatedEntry;
				if (st == null)
					return xRetNotEqual();

				if ((Panel.Equals(st.Panel))
					&& (Loop.Equals(st.Loop))
					&& (Address.Equals(st.Address))
					&& (Zone.Equals(st.Zone))
					&& (AddressSub.Equals(st.AddressSub))
					)
					return true;

				return xRetNotEqual();
			}

			/// <summary>
			/// Int32.GetHashCode returns the value itself and XOR ignores order. So (1,2,0,0,0)
			/// hashes the same as (3,0,0,0,0) on top of the base hash, and equal fields cancel out.
			/// </summary>
			protected override int xHashCode()
			{
				int hash = base.xHashCode();

				hash ^= Panel.GetHashCode();
				hash ^= Loop.GetHashCode();
				hash ^= Address.GetHashCode();
				hash ^= Zone.GetHashCode();
				hash ^= AddressSub.GetHashCode();

				return hash;
			}
		}

		/// <summary>
		/// Holds a site's contact details, comments and floor views. Storing the panels is left to
		/// subclasses through the abstract members.
		/// </summary>
		public abstract class Site : SettingsIdentifiable
		{
			public abstract void SortAndRemoveDuplicates();
			public abstract IEnumerable<Panel> EnumeratePanels(bool sort);
			public abstract void DeletePanel(Panel panel);
			public abstract string GenerateDescription();

			public string Name { get; set; }
			public string Address1 { get; set; }
			public string Address2 { get; set; }
			public string Address3 { get; set; }
			public string PostCode { get; set; }
			public string Country { get; set; }
			public string Telephone { get; set; }
			public string Fax { get; set; }
			public string Email { get; set; }

			[XmlIgnore]
			public string Comments { get; set; }

			/// <summary>
			/// Comments is written under the element name "Comments" with its line breaks escaped,
			/// and unescaped again on read. The Comments property itself is XmlIgnore, so this is
			/// the path it takes on a round trip.
			/// </summary>
			[XmlElement("Comments")]
			public string _RawComments
			{
				get { return Formatters.EscapeLineBreaks(this.Comments); }
				set { this.Comments = Formatters.DeEscapeLineBreaks(value); }
			}

			/// <summary>
			/// Writes the raw comments under a second element. The setter throws the incoming value
			/// away, so on load the comments come only from _RawComments.
			/// </summary>
			[XmlElement("CommentsReport")]
			public string CommentsReport { get { return this.Comments; } set { } }

			public FloorView Floors { get; set; }

			/// <summary>
			/// Text fields start empty, not null. As a result ToString shows an empty name rather
			/// than falling back to Resources.Site, unless Name is later set to null.
			/// </summary>
			public Site() {
                Name = String.Empty;
                Address1 = String.Empty;
                Address2 = String.Empty;
                Address3 = String.Empty;
                PostCode = String.Empty;
                Country = String.Empty;
                Telephone = String.Empty;
                Fax = String.Empty;
                Email = String.Empty;
                Comments = String.Empty;

                Floors = new FloorView();
            }

            /// <summary>
            /// These virtual hooks pass the request straight to the loop in the base class;
            /// overrides get the panel as well.
            /// </summary>
            public virtual void DeleteDevices(Panel panel, Loop loop, List<int> addresses)
            {
                loop.DeleteDevices(addresses);
            }

            public virtual void InsertDevices(Panel panel, Loop loop, int address, int maxAddress, int count)
            {
                loop.InsertDevices(address, maxAddress, count);
            }

            public virtual void RemoveAddresses(Panel panel, Loop loop, List<int> addresses)
            {
                loop.RemoveAddresses(addresses);
            }
            
            /// <summary>
            /// Returns the first panel with that address in unsorted order, or null. If addresses
            /// repeat, later panels are never found.
            /// </summary>
            public Panel FindPanel(int address)
            {
                return EnumeratePanels(false).FirstOrDefault((Panel r) => { return r.Address == address; });
            }

            /// <summary>
            /// Looks up panel, then loop, then device, and returns null at the first level that is
            /// missing.
            /// </summary>
            public Device FindDevice(int panelAddress, int loopNumber, int address)
            {
                Panel panel = FindPanel(panelAddress);
                if (panel == null)
                    return null;
                Loop loop = panel.FindLoop(loopNumber);
                if (loop == null)
                    return null;
                return loop.FindDevice(address);
            }

            /// <summary>
            /// For each panel in turn it checks the panel itself, then each loop and that loop's
            /// devices, and then the panel's zones, stopping at the first match. The returned entry
            /// is shaped to satisfy IsPanel, IsLoop, IsDevice or IsPanelZone. For example device 15
            /// on loop 2 of panel 1 gives (1,2,15,0,0). A null id or no match returns null.
            /// </summary>
            public AllocatedEntry FindLocation(ISettingsIdentifiable id)
            {
                if (id == null)
                    return null;

                foreach (Panel panel in EnumeratePanels(false))
                {
                    if (panel.IsSameID(id))
                        return new AllocatedEntry() { Panel = panel.Address };

                    foreach (Loop loop in panel.EnumerateLoops(false))
                    {
                        if (loop.IsSameID(id))
                            return new AllocatedEntry() { Panel = panel.Address, Loop = loop.Number };

                        Device dev = loop.EnumerateDevices(false).FirstOrDefault((Device r) => { return r.IsSameID(id); } );
                        if (dev != null && dev.IsSameID(id))
                            return new AllocatedEntry(panel.Address, loop.Number, 0, dev.Address);
                    }

                    Zone zone = panel.EnumerateZones(false).FirstOrDefault((Zone r) => { return r.IsSameID(id); });
                    if (zone != null)
                        return new AllocatedEntry() { Panel = panel.Address, Zone = zone.Number };
                }

                return null;
            }

            public override string ToString()
            {
                return Name ?? Resources.Site;
            }

            /// <summary>
            /// Copies only the fields declared on Site. Floors goes through sSafeCopy, which
            /// tolerates a null source Floors.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Site st = obj as Site;
                if (st == null)
                    throw new InvalidCastException();

                Name = st.Name;
                Address1 = st.Address1;
                Address2 = st.Address2;
                Address3 = st.Address3;
                PostCode = st.PostCode;
                Country = st.Country;
                Telephone = st.Telephone;
                Fax = st.Fax;
                Email = st.Email;
                Comments = st.Comments;
                Floors = Settings.sSafeCopy(st.Floors);
            }

            /// <summary>
            /// All text fields and Floors are compared with Object.Equals, so null and empty
            /// strings are treated as different values.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                Site st = obj as Site;
                if (st == null)
                    return xRetNotEqual();

                return (Object.Equals(this.Name, st.Name) 
                    && Object.Equals(this.Address1, st.Address1) 
                    && Object.Equals(this.Address2, st.Address2) 
                    && Object.Equals(this.Address3, st.Address3) 
                    && Object.Equals(this.PostCode, st.PostCode) 
                    && Object.Equals(this.Country, st.Country) 
                    && Object.Equals(this.Telephone, st.Telephone) 
                    && Object.Equals(this.Fax, st.Fax) 
                    && Object.Equals(this.Email, st.Email)
                    && Object.Equals(this.Comments, st.Comments)
                    && Object.Equals(this.Floors, st.Floors))
                    || xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Settings.sSafeHash(this.Name);
                hash ^= Settings.sSafeHash(this.Address1);
                hash ^= Settings.sSafeHash(this.Address2);
                hash ^= Settings.sSafeHash(this.Address3);
                hash ^= Settings.sSafeHash(this.PostCode);
                hash ^= Settings.sSafeHash(this.Country);
                hash ^= Settings.sSafeHash(this.Telephone);
                hash ^= Settings.sSafeHash(this.Fax);
                hash ^= Settings.sSafeHash(this.Email);
                hash ^= Settings.sSafeHash(this.Comments);
                hash ^= Settings.sSafeHash(this.Floors);

                return hash;
            }

            /// <summary>
            /// After loading, Floors is never left null and always gets IDs. The null check must
            /// come first, because reading IsIDValid on a null Floors would throw.
            /// </summary>
            protected override void xPostLoadProcessing()
            {
                base.xPostLoadProcessing();

                if (this.Floors == null)
                    this.Floors = new FloorView();

                if (!this.Floors.IsIDValid)
                    this.Floors.CreateAllNewIDs();
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings sub in base.xEnumerateSubSettings())
                    yield return sub;

                if (this.Floors != null)
                    yield return this.Floors;
            }

            public abstract Panel AddPanel(int address, string text, Lorletor.Panels.Common.Panel panel, int panelTypeID);
        }

        /// <summary>
        /// Defaults are Address 1, TypeID 0 and empty Text.
        /// </summary>
        public abstract class Panel : SettingsIdentifiable
        {
            public abstract void SortAndRemoveDuplicates();
            public abstract IEnumerable<Loop> EnumerateLoops(bool sort);
            public abstract IEnumerable<Zone> EnumerateZones(bool sort);
            public abstract Loop CreateNewLoop(int number);
            public abstract Zone CreateNewZone(int number);
            public abstract void AddLoop(Loop loop);
            public abstract void AddZone(Zone zone);

            public int Address { get; set; }
            public int TypeID { get; set; }
            public string Text { get; set; }

            public Panel()
                : base()
            {
                Address = 1;
                TypeID = 0;
                Text = String.Empty;
            }

            /// <summary>
            /// Only Address and TypeID are taken from the device-level panel; Text keeps its
            /// current value.
            /// </summary>
            public virtual void CopyConfigFrom(Lorletor.Panels.Common.Panel panel)
            {
                Address = panel.Address;
                TypeID = panel.TypeID;
            }

            public override string ToString()
            {
                return String.Format(Resources.AddressNumberText, Address, Text);
            }

            /// <summary>
            /// Returns the first loop with that number in unsorted order, or null.
            /// </summary>
            public Loop FindLoop(int number)
            {
                return EnumerateLoops(false).FirstOrDefault((Loop r) => { return r.Number == number; });
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Panel st = obj as Panel;
                if (st == null)
                    throw new InvalidCastException();

                Address = st.Address;
                TypeID = st.TypeID;
                Text = st.Text;
            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                Panel st = obj as Panel;
                if (st == null)
                    return xRetNotEqual();

                // Text is compared with an instance call, so Text must not be null here. The
                // constructor and xCopyFrom from a valid panel keep it non-null.
                if ((!Address.Equals(st.Address))
                    || (!Text.Equals(st.Text))
                    || (!TypeID.Equals(st.TypeID)))
                    return xRetNotEqual();

                return true;
            }

            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Address.GetHashCode();
                hash ^= TypeID.GetHashCode();
                hash ^= Settings.sSafeHash(this.Text);

                return hash;
            }

            public abstract Type GetPanelBaseType();
        }

        /// <summary>
        /// A new loop starts with Number 1. Device storage and the edit operations are left to
        /// subclasses.
        /// </summary>
        public abstract class Loop : SettingsIdentifiable
        {
            public abstract void SortAndRemoveDuplicates();
            public abstract IEnumerable<Device> EnumerateDevices(bool sort);
            
            public abstract Device AddDevice(int address, int zone, string text, Lorletor.Devices.Common.Device device, int deviceTypeID);
            public abstract void DeleteDevices(List<int> addresses);
            public abstract void DeleteAllDevices();
            public abstract void InsertDevices(int address, int maxAddress, int count);
            public abstract void MoveToZone(List<int> addresses, int zone);
            public abstract void RemoveAddresses(List<int> addresses);

            public int Number { get; set; }

            public Loop() : base()
            {
                Number = 1;
            }

            /// <summary>
            /// The base version changes only TypeID; the rest of the device stays as it is.
            /// </summary>
            public virtual void ChangeDeviceType(Device device, Lorletor.Devices.Common.Device toDevice)
            {
                device.TypeID = toDevice.TypeID;
            }

            public override string ToString()
            {
                return String.Format(Resources.LoopNumber, Number);
            }

            public abstract int CountDevices();
            public abstract int CountZones();

            /// <summary>
            /// Returns the device with the highest Address, not the one added last. For example
            /// addresses 3, 12 and 7 give the device at 12. The strict comparison keeps the first
            /// one found on a tie, and an empty loop returns null.
            /// </summary>
            public virtual Device GetLastAddress()
            {
                Device result = null;
                foreach (Device device in EnumerateDevices(false))
                {
                    if (result == null || device.Address > result.Address)
                        result = device;
                }
                return result;
            }

            /// <summary>
            /// Returns the first device with that address in unsorted order, or null.
            /// </summary>
            public Device FindDevice(int addrss)
            {
                return EnumerateDevices(false).FirstOrDefault((Device r) => { return r.Address == addrss; });
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Loop st = obj as Loop;
                if (st == null)
                    throw new InvalidCastException();

                Number = st.Number;
            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                Loop st = obj as Loop;
                if (st == null)
                    return xRetNotEqual();

                return (Number == st.Number)
                    || xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Number.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// A new zone starts with Number 1 and empty Text.
        /// </summary>
        public abstract class Zone : SettingsIdentifiable
        {
            public int Number { get; set; }
            public string Text { get; set; }

            public Zone()
                : base()
            {
                Number = 1;
                Text = String.Empty;
            }

            public override string ToString()
            {
                return String.Format(Resources.ZoneNumberText, Number, Text);
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Zone st = obj as Zone;
                if (st == null)
                    throw new InvalidCastException();

                Number = st.Number;
                Text = st.Text;
            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();

                Zone st = obj as Zone;
                if (st == null)
                    return xRetNotEqual();

                // && binds tighter than ||, so both Number and Text must match; otherwise the
                // result of xRetNotEqual is returned.
                return (Number == st.Number) 
                    && Object.Equals(this.Text, st.Text) 
                    || xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= Number.GetHashCode();
                hash ^= Settings.sSafeHash(this.Text);

                return hash;
            }
        }

        public abstract partial class LoopZone : SettingsIdentifiable
        {
            /// <summary>
            /// A new loop zone starts with Number 1, the same as Loop and Zone.
            /// </summary>
            public int Number { get; set; }

            public LoopZone()
                : base()
            {
                Number = 1;
            }
        }
    }
}
