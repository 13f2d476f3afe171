/*
 * Holds the EasiCheck part of the SI settings model: a site owns a list of panels, and each panel
 * owns loops, zones and scheduled tests, with device and loop-zone base classes beside them. Every
 * class follows the same settings contract: xNew makes an empty instance, xCopyFrom copies the
 * base first and then its own fields, and xEquals and xHashCode cover the same fields, so equal
 * objects hash alike. xEnumerateSubSettings walks from a site down through its panels to their
 * loops, zones and tests. After loading, a panel creates any zone that its loops refer to but does
 * not yet hold. ECTest works out whether a repeating test schedule falls on a given date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Lorletor.Utils;
using Lorletor.Panels.EasiCheckAll;
using Lorletor.Panels.FireAll;
using Lorletor.Devices.Fire;
using Lorletor.Panels.Common;


namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public abstract partial class LoopZone : SettingsIdentifiable
        {
            /// <summary>
            /// Copies only Number on top of the base fields; a source that is not a LoopZone throws
            /// InvalidCastException after the base copy has already run.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var tLoopZone = obj as LoopZone;
                if (tLoopZone == null)
                    throw new InvalidCastException();

                this.Number = tLoopZone.Number;
            }
            /// <summary>
            /// Equality requires the base fields to match and the other object to be a LoopZone
            /// with the same Number.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var tLoopZone = obj as LoopZone;
                if (tLoopZone == null)
                    return this.xRetNotEqual();

                if (!this.Number.Equals(tLoopZone.Number)) return this.xRetNotEqual();

                return true;
            }
            /// <summary>
            /// XORs the base hash with Number's hash, so the hash uses the same fields that xEquals
            /// compares.
            /// </summary>
            protected override int xHashCode()
            {
                var tValue = base.xHashCode();
                tValue ^= this.Number.GetHashCode();

                return tValue;
            }
        }

        /// <summary>
        /// Base for loop devices; the address, type, zone, label, RF serial and source address are
        /// all plain values that are copied, compared and hashed together below.
        /// </summary>
        public abstract class Device : SettingsIdentifiable
        {
            public int Address { get; set; }
            public int TypeID { get; set; }
            public int ZoneNumber { get; set; }
            public string Text { get; set; }
            public int RFSerial { get; set; }
            public int SourceAddress { get; set; }
            public bool HighlightAssociated { get; set; }

            /// <summary>
            /// New devices start at address 1 in zone 1, with an empty label and zero type, serial
            /// and source address.
            /// </summary>
            public Device()
            {
                this.Address = 1;
                this.TypeID = 0;
                this.ZoneNumber = 1;
                this.Text = String.Empty;
                this.RFSerial = 0;
                this.SourceAddress = 0;
                this.HighlightAssociated = false;
            }

            /// <summary>
            /// Formats the low three bytes of RFSerial as hex, most significant byte first; on a
            /// little-endian machine, 0x00123456 gives the bytes 56 34 12 00, the first three are
            /// kept, and reversing them gives 12 34 56, which is passed to Formatters.HexName and
            /// upper-cased.
            /// </summary>
            public string RFSerialToString()
            {
                List<byte> tBytes = new List<byte>(BitConverter.GetBytes(this.RFSerial));
                // BitConverter returns four bytes for an int, so everything past the third byte is
                // dropped here.
                if (tBytes.Count > 3)
                    tBytes.RemoveRange(3, tBytes.Count - 3);
                tBytes.Reverse();
                return Formatters.HexName(tBytes).ToUpper();
            }
            /// <summary>
            /// Builds the display text from the AddressNumberText resource, using the Address and
            /// Text values.
            /// </summary>
            public override string ToString()
            {
                return String.Format(Properties.Resources.AddressNumberText, this.Address, this.Text);
            }

            /// <summary>
            /// The base fields are copied first, then the seven device fields are copied one for
            /// one; a source of another type throws InvalidCastException.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var tDevice = obj as Device;
                if (tDevice == null)
                    throw new InvalidCastException();

                this.Address = tDevice.Address;
                this.TypeID = tDevice.TypeID;
                this.ZoneNumber = tDevice.ZoneNumber;
                this.Text = tDevice.Text;
                this.RFSerial = tDevice.RFSerial;
                this.SourceAddress = tDevice.SourceAddress;
                this.HighlightAssociated = tDevice.HighlightAssociated;
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var tDevice = obj as Device;
                if (tDevice == null)
                    return this.xRetNotEqual();

                if (!this.Address.Equals(tDevice.Address)) return this.xRetNotEqual();
                if (!this.TypeID.Equals(tDevice.TypeID)) return this.xRetNotEqual();
                if (!this.ZoneNumber.Equals(tDevice.ZoneNumber)) return this.xRetNotEqual();
                // Object.Equals is used for Text so that a null label compares equal to another
                // null label without throwing.
                if (!Object.Equals(this.Text, tDevice.Text)) return this.xRetNotEqual();
                if (!this.RFSerial.Equals(tDevice.RFSerial)) return this.xRetNotEqual();
                if (!this.SourceAddress.Equals(tDevice.SourceAddress)) return this.xRetNotEqual();
                if (!this.HighlightAssociated.Equals(tDevice.HighlightAssociated)) return this.xRetNotEqual();

                return true;
            }
            protected override int xHashCode()
            {
                int tValue = base.xHashCode();
                tValue ^= this.Address.GetHashCode();
                tValue ^= this.TypeID.GetHashCode();
                tValue ^= this.ZoneNumber.GetHashCode();
                // Settings.sSafeHash is used for the string, the one reference field here, while
                // every other field is a value type hashed directly.
                tValue ^= Settings.sSafeHash(this.Text);
                tValue ^= this.RFSerial.GetHashCode();
                tValue ^= this.SourceAddress.GetHashCode();
                tValue ^= this.HighlightAssociated.GetHashCode();
                return tValue;
            }
        }
        //--------------------------------
        public class ECSite : Site
        {
            /// <summary>
            /// The panels on this site are the only sub-settings this class adds; copying,
            /// equality, hashing and enumeration all go through this list.
            /// </summary>
            public SettingsList<ECPanel> Panels { get; set; }

            public ECSite()
                : base()
            {
                this.Panels = new SettingsList<ECPanel>();
            }

            /// <summary>
            /// Only sorts and de-duplicates inside each panel; the Panels list itself keeps its
            /// order and may hold panels with the same address.
            /// </summary>
            public override void SortAndRemoveDuplicates()
            {
                foreach (var tPanel in this.Panels)
                    tPanel.SortAndRemoveDuplicates();
            }

            /// <summary>
            /// Linear scan that returns the first panel with a matching address, or null when none
            /// matches.
            /// </summary>
            public ECPanel FindPanel(int address)
            {
                foreach (var tPanel in this.Panels)
                {
                    if (tPanel.Address == address)
                        return tPanel;
                }
                return null;
            }

            public override IEnumerable<Panel> EnumeratePanels(bool sort)
            {
                return this.EnumerateECPanels(sort);
            }
            /// <summary>
            /// Runs lazily through yield. When sort is true, OrderBy on Address is stable, so
            /// panels sharing an address stay in list order.
            /// </summary>
            public IEnumerable<ECPanel> EnumerateECPanels(bool sort)
            {
                if (sort)
                {
                    foreach (var tPanel in this.Panels.OrderBy(r => r.Address))
                        yield return tPanel;
                }
                else
                {
                    foreach (var tPanel in this.Panels)
                        yield return tPanel;
                }
            }
            /// <summary>
            /// A panel that is not an ECPanel is ignored without error; otherwise it is removed by
            /// the list's Remove.
            /// </summary>
            public override void DeletePanel(Panel panel)
            {
                var tECPanel = panel as ECPanel;
                if (tECPanel == null)
                    return;

                this.Panels.Remove(tECPanel);
            }
            public override string GenerateDescription()
            {
                // A null Name is shown as empty text, and the panel count comes from the current
                // list size.
                return String.Format(Properties.Resources.EasiCheckSiteDesc, this.Name ?? String.Empty, this.Panels.Count);
            }

            /// <summary>
            /// Builds a fresh ECPanel with new IDs from the given text, address and type ID,
            /// appends it to Panels and returns it.
            /// </summary>
            public override Panel AddPanel(int address, string text, Lorletor.Panels.Common.Panel panel, int panelTypeID)
            {
                ECPanel tPanel = new ECPanel();
                tPanel.CreateAllNewIDs();
                tPanel.Text = text;
                tPanel.Address = address;
                tPanel.TypeID = panelTypeID;
                this.Panels.Add(tPanel);
                return tPanel;
            }

            protected override ISettings xNew()
            {
                return new ECSite();
            }
            /// <summary>
            /// The base is copied first; Panels is then replaced through Settings.sSafeCopy rather
            /// than merged into the existing list.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var tSettings = obj as ECSite;
                if (tSettings == null)
                    throw new InvalidCastException();

                this.Panels = Settings.sSafeCopy(tSettings.Panels);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var tSettings = obj as ECSite;
                if (tSettings == null)
                    return this.xRetNotEqual();

                // Collections.AllEquals compares the two panel lists; any difference makes the
                // sites unequal.
                if (!Collections.AllEquals(this.Panels, tSettings.Panels)) return this.xRetNotEqual();

                return true;
            }
            protected override int xHashCode()
            {
                int tValue = base.xHashCode();
                tValue ^= Collections.GetHashCode(this.Panels);
                return tValue;
            }

            /// <summary>
            /// Yields the base sub-settings first and then each panel, so callers that walk the
            /// tree see the site's own items before its panels.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var tSetting in base.xEnumerateSubSettings())
                    yield return tSetting;
                foreach (var tSetting in Settings.sSafeEnumerate(this.Panels))
                    yield return tSetting;
            }
        }
        //--------------------------------
        public class ECTest : SettingsIdentifiable
        {
            /// <summary>
            /// Zone number 0 means the test covers all zones; new tests start with this value.
            /// </summary>
            public const int ALL_ZONES = 0;

            /// <summary>
            /// The order of these values matters because IntervalMode stores the enum as an int,
            /// and 0 (DontRepeat) is tested directly in IntervalDisplay.
            /// </summary>
            public enum INTERVALMODE
            {
                DontRepeat,
                Days,
                Weeks,
                Months,
                Years,
            }
            public int ZoneNumber { get; set; }
            public DateTime Time { get; set; }
            public int Interval { get; set; }
            /// <summary>
            /// Kept as an int holding an INTERVALMODE value; unknown values show as empty text and
            /// never match a date in AppliesToDate.
            /// </summary>
            public int IntervalMode { get; set; }
            public int Duration { get; set; }

            /// <summary>
            /// Read-only in effect, because the setter does nothing and the text is always rebuilt
            /// from Interval and IntervalMode. For example, Interval 2 with mode Weeks fills
            /// TextSpaceText with 2 and the Weeks resource, while mode 0 shows only the None
            /// resource.
            /// </summary>
            public string IntervalDisplay
            {
                get
                {
                    if (this.IntervalMode == 0)
                        return sToString((INTERVALMODE)this.IntervalMode);
                    return String.Format(Properties.Resources.TextSpaceText, this.Interval, sToString((INTERVALMODE)this.IntervalMode));
                }
                set
                {
                }
            }
            /// <summary>
            /// Formats Time with the DateFormat resource; the setter does nothing, so the property
            /// only ever reflects Time.
            /// </summary>
            public string TimeDisplay
            {
                get
                {
                    return this.Time.ToString(Properties.Resources.DateFormat);
                }
                set
                {
                }
            }

            /// <summary>
            /// A new test covers all zones, has no date set (DateTime.MinValue), does not repeat,
            /// and has a Duration of 10.
            /// </summary>
            public ECTest()
            {
                this.ZoneNumber = ECTest.ALL_ZONES;
                this.Time = DateTime.MinValue;
                this.Interval = 0;
                this.IntervalMode = 0;
                this.Duration = 10;
            }
            /// <summary>
            /// Maps each mode to its localized resource text; any value outside the enum returns an
            /// empty string.
            /// </summary>
            public static string sToString(INTERVALMODE mode)
            {
                switch (mode)
                {
                    case INTERVALMODE.Days:
                        return Properties.Resources.Days;

                    case INTERVALMODE.DontRepeat:
                        return Properties.Resources.None;

                    case INTERVALMODE.Months:
                        return Properties.Resources.Months;

                    case INTERVALMODE.Weeks:
                        return Properties.Resources.Weeks;

                    case INTERVALMODE.Years:
                        return Properties.Resources.Years;

                    default:
                        return String.Empty;
                }
            }

            /// <summary>
            /// Decides whether the schedule falls on target's date. An Interval of 0 means a single
            /// run on Time's date, whatever the mode; otherwise a target before the start date is
            /// rejected, and each mode checks that the distance from the start is a whole number of
            /// intervals.
            /// </summary>
            public bool AppliesToDate(DateTime target)
            {
                if (this.Interval == 0)
                    return (this.Time.Date == target.Date);
                if (target < this.Time.Date)
                    return false;

                // The span is start minus target, so it is zero or negative here. C# % keeps the
                // sign, so a multiple of the interval still gives exactly 0: with a start of 1 Jan
                // and Interval 5, 11 Jan gives -10 % 5 == 0 (true), and 12 Jan gives -11 % 5 == -1
                // (false).
                var tSpan = this.Time.Date - target.Date;

                switch ((INTERVALMODE)this.IntervalMode)
                {
                    case INTERVALMODE.Days:
                        return (tSpan.TotalDays % this.Interval == 0);

                    // A monthly test must fall on the same day of the month as the start. Months
                    // are counted as year*12+month; with a start of 15 Mar 2020 and Interval 2, 15
                    // May 2020 gives 24243 - 24245 = -2, and -2 % 2 == 0, so it matches.
                    case INTERVALMODE.Months:
                        {
                            if (target.Day != this.Time.Day)
                                return false;
                            int tMonths = this.Time.Year * 12 + this.Time.Month;
                            int tTargetMonths = target.Year * 12 + target.Month;
                            return ((tMonths - tTargetMonths) % this.Interval == 0);
                        }
                    case INTERVALMODE.Weeks:
                        // Weekly repeats are daily repeats with a period of seven times Interval;
                        // with Interval 2, only targets 0, 14, 28 and so on days after the start
                        // match.
                        return (tSpan.TotalDays % (7 * this.Interval) == 0);

                    // A yearly test must match both the day and the month of the start, and the
                    // year difference must be a multiple of Interval.
                    case INTERVALMODE.Years:
                        {
                            if ((target.Day != this.Time.Day) || (target.Month != this.Time.Month))
                                return false;
                            return ((this.Time.Year - target.Year) % this.Interval == 0);
                        }
                    // With a non-zero Interval but no repeat mode, only the start date itself
                    // matches.
                    case INTERVALMODE.DontRepeat:
                        return (target.Date == this.Time.Date);

                    default:
                        return false;
                }
            }

            protected override ISettings xNew()
            {
                return new ECTest();
            }
            /// <summary>
            /// The base is copied first, then all five schedule fields; a source of another type
            /// throws InvalidCastException.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var tTest = obj as ECTest;
                if (tTest == null)
                    throw new InvalidCastException();

                this.ZoneNumber = tTest.ZoneNumber;
                this.Time = tTest.Time;
                this.Interval = tTest.Interval;
                this.IntervalMode = tTest.IntervalMode;
                this.Duration = tTest.Duration;
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var tTest = obj as ECTest;
                if (tTest == null)
                    return this.xRetNotEqual();

                if (!this.ZoneNumber.Equals(tTest.ZoneNumber)) return this.xRetNotEqual();
                if (!this.Time.Equals(tTest.Time)) return this.xRetNotEqual();
                if (!this.Interval.Equals(tTest.Interval)) return this.xRetNotEqual();
                if (!this.IntervalMode.Equals(tTest.IntervalMode)) return this.xRetNotEqual();
                if (!this.Duration.Equals(tTest.Duration)) return this.xRetNotEqual();

                return true;
            }
            /// <summary>
            /// XORs the hashes of the same five fields that xEquals compares, on top of the base
            /// hash.
            /// </summary>
            protected override int xHashCode()
            {
                int tValue = base.xHashCode();

                tValue ^= this.ZoneNumber.GetHashCode();
                tValue ^= this.Time.GetHashCode();
                tValue ^= this.Interval.GetHashCode();
                tValue ^= this.IntervalMode.GetHashCode();
                tValue ^= this.Duration.GetHashCode();

                return tValue;
            }
        }
        //--------------------------------
        public class ECPanel : Panel
        {
            /// <summary>
            /// Loops, zones and tests are the child settings of a panel; copy, equality, hashing
            /// and sub-settings enumeration each cover all three lists.
            /// </summary>
            public SettingsList<ECLoop> Loops { get; set; }
            public SettingsList<ECZone> Zones { get; set; }
            public SettingsList<ECTest> ECTests { get; set; }
            public bool UseAddress { get; set; }
            /// <summary>
            /// Holds an INPUTMODE value as an int and defaults to EmergencyMode.
            /// </summary>
            public int InputMode { get; set; }
            public int RFSerial { get; set; }
            public int RFSystemFreq { get; set; }
            public int RFSystemID { get; set; }
            public int RFOffsetCalibrationRSSI { get; set; }
            public int RFOffsetCalibrationFreq { get; set; }

            /// <summary>
            /// Shows 0 when UseAddress is off and the real Address otherwise; the setter does
            /// nothing.
            /// </summary>
            public int AddressDisplay
            {
                get
                {
                    if (!this.UseAddress)
                        return 0;
                    return this.Address;
                }
                set
                {
                }
            }

            public enum INPUTMODE
            {
                DoNothing,
                EmergencyMode,
                SystemDisable,
            }

            /// <summary>
            /// Reads settings saved with a Tests element. When XmlSerializer deserializes, the
            /// setter moves the wrapped list into ECTests, or sets ECTests to null if the element
            /// or its list is missing. The getter returns null, so the serializer writes nothing
            /// for this property and the tests are saved through ECTests.
            /// </summary>
            [XmlElement("Tests")]
            public ZOld_ECTests ZOld_Tests
            {
                get
                {
                    return null;
                }
                set
                {
                    this.ECTests = null;
                    if (value != null && value.Tests != null)
                        this.ECTests = value.Tests;
                }
            }

            /// <summary>
            /// Maps each input mode to its localized text; values outside the enum return an empty
            /// string.
            /// </summary>
            public static string sToString(INPUTMODE mode)
            {
                switch (mode)
                {
                    case INPUTMODE.DoNothing:
                        return Properties.Resources.DoNothing;

                    case INPUTMODE.EmergencyMode:
                        return Properties.Resources.EmergencyMode;

                    case INPUTMODE.SystemDisable:
                        return Properties.Resources.SystemDisable;

                    default:
                        return String.Empty;
                }
            }

            public ECPanel()
            {
                this.Loops = new SettingsList<ECLoop>();
                this.Zones = new SettingsList<ECZone>();
                this.ECTests = new SettingsList<ECTest>();
                this.UseAddress = false;
                this.InputMode = (int)INPUTMODE.EmergencyMode;
                this.RFSerial = 0;
                this.RFSystemFreq = 0;
                this.RFSystemID = 0;
                this.RFOffsetCalibrationRSSI = 0;
                this.RFOffsetCalibrationFreq = 0;
            }

            /// <summary>
            /// Each loop sorts and de-duplicates its own contents. Zones are then keyed by Number
            /// in a SortedList, so the first zone with a given number is kept and the list comes
            /// back in ascending order; zones numbered 3, 1, 3 become 1, 3.
            /// </summary>
            public override void SortAndRemoveDuplicates()
            {
                foreach (var tLoop in this.Loops)
                    tLoop.SortAndRemoveDuplicates();

                var tNumberToZone = new SortedList<int, ECZone>();
                foreach (var tECZone in this.Zones)
                {
                    if (!tNumberToZone.ContainsKey(tECZone.Number))
                        tNumberToZone.Add(tECZone.Number, tECZone);
                }
                this.Zones.Clear();
                this.Zones.AddRange(tNumberToZone.Values);
            }

            /// <summary>
            /// Returns the first zone whose Number matches, or null.
            /// </summary>
            public ECZone FindZone(int number)
            {
                foreach (var tZone in this.Zones)
                {
                    if (tZone.Number == number)
                        return tZone;

                }
                return null;
            }

            /// <summary>
            /// Returns the first loop whose Number matches, or null.
            /// </summary>
            public ECLoop FindLoop(int number)
            {
                foreach (var tLoop in this.Loops)
                {
                    if (tLoop.Number == number)
                        return tLoop;
                }
                return null;
            }

            /// <summary>
            /// Makes sure the panel holds a zone for every zone number used by any device or loop
            /// zone. Zones already in the list are kept even if nothing uses them, and missing
            /// numbers get a new zone with fresh IDs and GroupNumber text. New zones are appended
            /// in dictionary order, so the list may need sorting afterwards.
            /// </summary>
            public void NormalizeZones()
            {
                var tNumberToZone = new Dictionary<int, ECZone>();

                // Every referenced number is first recorded with a null entry, meaning no panel
                // zone has been found for it yet.
                foreach (var tLoop in this.Loops)
                {
                    foreach (var tDevice in tLoop.Devices)
                        tNumberToZone[tDevice.ZoneNumber] = null;

                    foreach (var tLoopZone in tLoop.Zones)
                        tNumberToZone[tLoopZone.Number] = null;
                }
                // A null entry is filled in only for numbers that are referenced, so zones that
                // nothing uses never enter the dictionary and are never duplicated below.
                foreach (var tZone in this.Zones.ToArray())
                {
                    if (tNumberToZone.ContainsKey(tZone.Number))
                        tNumberToZone[tZone.Number] = tZone;
                }
                foreach (var tNumberPair in tNumberToZone)
                {
                    if (tNumberPair.Value == null)
                    {
                        var tZone = new ECZone();
                        tZone.CreateAllNewIDs();
                        tZone.Number = tNumberPair.Key;
                        tZone.Text = String.Format(Properties.Resources.GroupNumber, tNumberPair.Key);
                        this.Zones.Add(tZone);
                    }
                }
            }

            public override IEnumerable<Loop> EnumerateLoops(bool sort)
            {
                return this.EnumerateECLoops(sort);
            }
            /// <summary>
            /// Lazy enumeration of the loops; when sort is true, OrderBy on Number is stable, so
            /// loops sharing a number keep their list order.
            /// </summary>
            public IEnumerable<ECLoop> EnumerateECLoops(bool sort)
            {
                if (sort)
                {
                    foreach (var tLoop in this.Loops.OrderBy(r => r.Number))
                        yield return tLoop;
                }
                else
                {
                    foreach (var tLoop in this.Loops)
                        yield return tLoop;
                }
            }
            public override IEnumerable<Zone> EnumerateZones(bool sort)
            {
                return this.EnumerateECZones(sort);
            }
            /// <summary>
            /// Lazy enumeration of the zones, ordered by Number when sort is true; this is separate
            /// from the in-place sort done by SortAndRemoveDuplicates.
            /// </summary>
            public IEnumerable<ECZone> EnumerateECZones(bool sort)
            {
                if (sort)
                {
                    foreach (var tZone in this.Zones.OrderBy(g => g.Number))
                        yield return tZone;
                }
                else
                {
                    foreach (var tZone in this.Zones)
                        yield return tZone;
                }
            }

            /// <summary>
            /// Only builds the loop with its number; it joins the panel only when it is passed to
            /// AddLoop.
            /// </summary>
            public override Loop CreateNewLoop(int number)
            {
                return (new ECLoop() { Number = number });
            }
            public override Zone CreateNewZone(int number)
            {
                return (new ECZone() { Number = number });
            }

            /// <summary>
            /// The explicit cast throws InvalidCastException if the loop is not an ECLoop.
            /// </summary>
            public override void AddLoop(Loop loop)
            {
                this.Loops.Add((ECLoop)loop);
            }
            /// <summary>
            /// The explicit cast throws InvalidCastException if the zone is not an ECZone.
            /// </summary>
            public override void AddZone(Zone zone)
            {
                this.Zones.Add((ECZone)zone);
            }
            public override Type GetPanelBaseType()
            {
                return typeof(EasiCheckPanel);
            }

            protected override ISettings xNew()
            {
                return new ECPanel();
            }
            /// <summary>
            /// Scalar fields are copied first; the three child lists are then replaced through
            /// Settings.sSafeCopy.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                var tSettings = obj as ECPanel;
                if (tSettings == null)
                    throw new InvalidCastException();

                this.UseAddress = tSettings.UseAddress;
                this.InputMode = tSettings.InputMode;
                this.RFSerial = tSettings.RFSerial;
                this.RFSystemFreq = tSettings.RFSystemFreq;
                this.RFSystemID = tSettings.RFSystemID;
                this.RFOffsetCalibrationRSSI = tSettings.RFOffsetCalibrationRSSI;
                this.RFOffsetCalibrationFreq = tSettings.RFOffsetCalibrationFreq;
                this.Loops = Settings.sSafeCopy(tSettings.Loops);
                this.Zones = Settings.sSafeCopy(tSettings.Zones);
                this.ECTests = Settings.sSafeCopy(tSettings.ECTests);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var tSettings = obj as ECPanel;
                if (tSettings == null)
                    return this.xRetNotEqual();

                if (!this.UseAddress.Equals(tSettings.UseAddress)) return this.xRetNotEqual();
                if (!this.InputMode.Equals(tSettings.InputMode)) return this.xRetNotEqual();
                if (!this.RFSerial.Equals(tSettings.RFSerial)) return this.xRetNotEqual();
                if (!this.RFSystemFreq.Equals(tSettings.RFSystemFreq)) return this.xRetNotEqual();
                if (!this.RFSystemID.Equals(tSettings.RFSystemID)) return this.xRetNotEqual();
                if (!this.RFOffsetCalibrationRSSI.Equals(tSettings.RFOffsetCalibrationRSSI)) return this.xRetNotEqual();
                if (!this.RFOffsetCalibrationFreq.Equals(tSettings.RFOffsetCalibrationFreq)) return this.xRetNotEqual();
                if (!Collections.AllEquals(this.Loops, tSettings.Loops)) return this.xRetNotEqual();
                if (!Collections.AllEquals(this.Zones, tSettings.Zones)) return this.xRetNotEqual();
                if (!Collections.AllEquals(this.ECTests, tSettings.ECTests)) return this.xRetNotEqual();

                return true;
            }
            /// <summary>
            /// XORs the hashes of every field that xEquals compares, so the order of the XOR steps
            /// does not matter.
            /// </summary>
            protected override int xHashCode()
            {
                int tValue = base.xHashCode();

                tValue ^= this.UseAddress.GetHashCode();
                tValue ^= Collections.GetHashCode(this.Loops);
                tValue ^= Collections.GetHashCode(this.Zones);
                tValue ^= Collections.GetHashCode(this.ECTests);
                tValue ^= this.InputMode.GetHashCode();
                tValue ^= this.RFSerial.GetHashCode();
                tValue ^= this.RFSystemFreq.GetHashCode();
                tValue ^= this.RFSystemID.GetHashCode();
                tValue ^= this.RFOffsetCalibrationRSSI.GetHashCode();
                tValue ^= this.RFOffsetCalibrationFreq.GetHashCode();

                return tValue;
            }

            /// <summary>
            /// Yields the base sub-settings, then the loops, the zones and the tests, in that
            /// order.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var tSetting in base.xEnumerateSubSettings())
                    yield return tSetting;
                foreach (var tSetting in Settings.sSafeEnumerate(this.Loops))
                    yield return tSetting;
                foreach (var tSetting in Settings.sSafeEnumerate(this.Zones))
                    yield return tSetting;
                foreach (var tSetting in Settings.sSafeEnumerate(this.ECTests))
                    yield return tSetting;
            }

            /// <summary>
            /// Runs the base processing first, then NormalizeZones, so every zone number used by
            /// the loaded devices has a matching zone.
            /// </summary>
            protected override void xPostLoadProcessing()
            {
                base.xPostLoadProcessing();
                this.NormalizeZones();
            }
        }
    }
}
