/*
 * Holds the settings of one fire panel: loops, zones, outputs, inputs, RF values, zone groups, day
 * and night start times, data and log lists, and lists of LC values and products. Zone numbers are
 * stored raw and turned into displayed numbers through the ZoneBaseAddress offset. NormalizeZones
 * keeps the panel zone list in step with the zones its loops use. CopyConfigFrom and
 * CreateMissingOutputs build outputs and inputs from a Lorletor.Panels.FireAll.FirePanel.
 * Automatic zone group work goes to a new AutoZoneGroupBuilder on each call. Every property must
 * be handled in xCopyFrom, xEquals and xHashCode together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public partial class FirePanel : Panel
        {
            #region Public Fields
            // Release 1.16.1
            public int RFSystemFreq { get; set; }
            public int RFSystemID { get; set; }
            public int RFOffsetCalibrationRSSI { get; set; }
            public int RFOffsetCalibrationFreq { get; set; }

            // Release 1.20
            public FireZoneGroups ZoneGroups { get; set; }
            /// <summary>
            /// The constructor sets both DayStart and NightStart to a zero TimeSpan.
            /// </summary>
            public TimeSpan DayStart { get; set; }
            public TimeSpan NightStart { get; set; }

            // Release 3.0.0
            public SettingsList<FirePanelData> Data { get; set; }
            public SettingsList<FirePanelLog> Logs { get; set; }
            public string LCProductCode { get; set; }
            /// <summary>
            /// The constructor sets LCBatteryIdleTime to 24, LCBatteryAlarmTime to 30 and
            /// LCBatteryCap to 80, while LCCalculationMode starts at 0.
            /// </summary>
            public int LCBatteryIdleTime { get; set; }
            public int LCBatteryAlarmTime { get; set; }
            public int LCBatteryCap { get; set; }
            public int LCCalculationMode { get; set; }

            // Release 4.0.5
            public SettingsList<FireLCAddable> LCConvSounderProds { get; set; }
            public SettingsList<FireLCAddable> LCAuxBoardProds { get; set; }
            public SettingsList<FireLCAddable> LCAccessoryProds { get; set; }

            // Release 5.0.0
            public bool EnableAutomaticZoneGroups { get; set; }
            /// <summary>
            /// AutomaticZoneGroupsStart and AutomaticZoneGroupsEnd form an inclusive range, 1 to
            /// 200 by default, that AreAnyZGsInAutoZGRange tests zone numbers against.
            /// </summary>
            public int AutomaticZoneGroupsStart { get; set; }
            public int AutomaticZoneGroupsEnd { get; set; }

            /// <summary>
            /// This property is not serialized. BuildAutomaticZoneGroupsIfReq sets it, and
            /// xCopyFrom copies it, but xEquals and xHashCode leave it out, so two panels that
            /// differ only here still compare equal.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public string LastBuildAutoAGError { get; set; }
            #endregion

            #region Constructor
            /// <summary>
            /// Every list starts as an empty, non-null list, so the find and enumerate methods can
            /// loop over them without null checks on a new object.
            /// </summary>
            public FirePanel()
                : base()
            {
                this.Loops = new SettingsList<FireLoop>();
                this.Zones = new SettingsList<FireZone>();
                this.Outputs = new SettingsList<FirePanelOutput>();
                this.Inputs = new SettingsList<FirePanelInput>();
                // A base address of 1 makes sCalculateZone return the raw zone number unchanged.
                // EnsureZoneBaseAddressIsDefault accepts only this value.
                this.ZoneBaseAddress = 1;
                this.DataMode = 0;
                this.RFSerial = 0;
                this.RFSystemFreq = 0;
                this.RFSystemID = 0;
                this.RFOffsetCalibrationRSSI = 0;
                this.RFOffsetCalibrationFreq = 0;
                this.ZoneGroups = new FireZoneGroups();
                this.DayStart = new TimeSpan(0, 0, 0);
                this.NightStart = new TimeSpan(0, 0, 0);

                // Added for release 3.0.0
                this.Data = new SettingsList<FirePanelData>();
                this.Logs = new SettingsList<FirePanelLog>();
                this.LCProductCode = String.Empty;
                this.LCBatteryIdleTime = 24;
                this.LCBatteryAlarmTime = 30;
                this.LCBatteryCap = 80;
                this.LCCalculationMode = 0;

                // Added for release 4.0.5
                this.LCConvSounderProds = new SettingsList<FireLCAddable>();
                this.LCAuxBoardProds = new SettingsList<FireLCAddable>();
                this.LCAccessoryProds = new SettingsList<FireLCAddable>();

                // Added for release 5.0.0
                this.EnableAutomaticZoneGroups = false;
                this.AutomaticZoneGroupsStart = 1;
                this.AutomaticZoneGroupsEnd = 200;
                this.LastBuildAutoAGError = null;
            }
            #endregion

            #region Public Methods

            /// <summary>
            /// Maps each known DATAMODE to its resource string. Any other value gives an empty
            /// string, not an exception.
            /// </summary>
            public static string sToString(DATAMODE mode)
            {
                switch (mode)
                {
                    case DATAMODE.AlwaysNever: return Properties.Resources.SendModeNever;
                    case DATAMODE.AlwaysSend: return Properties.Resources.SendModeAlways;
                    case DATAMODE.Ask: return Properties.Resources.SendModeAsk;
                    default: return String.Empty;
                }
            }
            /// <summary>
            /// Turns a raw zone number into a displayed one. With base 1, zone 5 stays 5. With base
            /// 101, zone 5 becomes 101 + 5 - 1 = 105. There is no range or overflow check.
            /// </summary>
            public static int sCalculateZone(int zoneBaseAddress, int zoneNumber)
            {
                return zoneBaseAddress + zoneNumber - 1;
            }
            /// <summary>
            /// Undoes sCalculateZone. With base 101, the combined number 105 gives 105 - 101 + 1 =
            /// 5.
            /// </summary>
            public static int sCalculateRawZone(int zoneBaseAddress, int combinedZoneNumber)
            {
                return combinedZoneNumber - zoneBaseAddress + 1;
            }

            /// <summary>
            /// Each loop sorts and deduplicates its own contents first. The loop list itself is not
            /// sorted or deduplicated here.
            /// </summary>
            public override void SortAndRemoveDuplicates()
            {
                foreach (var loop in Loops)
                    loop.SortAndRemoveDuplicates();

                {
                    // The SortedList orders zones by Number. The ContainsKey check keeps the first
                    // zone seen for a repeated number and drops the later ones.
                    SortedList<int, FireZone> zonesList = new SortedList<int, FireZone>();
                    foreach (var item in Zones)
                    {
                        if (!zonesList.ContainsKey(item.Number))
                            zonesList.Add(item.Number, item);
                    }
                    // Zones is cleared and refilled in place, so code holding a reference to this
                    // list sees the new order.
                    Zones.Clear();
                    Zones.AddRange(zonesList.Values);
                }
            }

            /// <summary>
            /// Linear search that returns the first zone with a matching raw number, or null when
            /// there is none.
            /// </summary>
            public FireZone FindZone(int number)
            {
                foreach (var item in Zones)
                    if (item.Number == number)
                        return item;
                return (FireZone)null;
            }

            /// <summary>
            /// Linear search that returns the first loop with a matching number, or null when there
            /// is none.
            /// </summary>
            public FireLoop FindLoop(int number)
            {
                foreach (var item in Loops)
                    if (item.Number == number)
                        return item;
                return (FireLoop)null;
            }

            /// <summary>
            /// A missing loop gives null. Otherwise the result is whatever the loop's own
            /// FindDevice returns for that address.
            /// </summary>
            public FireDevice FindDevice(int loopNumber, int deviceAddress)
            {
                FireLoop loop = FindLoop(loopNumber);
                if (loop != null)
                    return loop.FindDevice(deviceAddress);
                return (FireDevice)null;
            }

            /// <summary>
            /// A lazy iterator over sorted loops and devices. It compares the raw device
            /// ZoneNumber, not the base-adjusted one, and it is evaluated again on each
            /// enumeration.
            /// </summary>
            public IEnumerable<FireDevice> FindDevicesOnZone(int zone)
            {
                foreach (var loop in EnumerateFireLoops(true))
                    foreach (var device in loop.EnumerateFireDevices(true))
                        if (device.ZoneNumber == zone)
                            yield return device;
            }

            /// <summary>
            /// Hands the zone straight to EnumerateSetFireDevices.
            /// </summary>
            public IEnumerable<SetFireDevice> FindDeviceSetsOnZone(int zone)
            {
                return EnumerateSetFireDevices(zone);
            }

            /// <summary>
            /// Cleans up the zones array, making sure it has sufficient and valid entries for each zone
            /// that is being used by any loop.
            /// </summary>
            public void NormalizeZones()
            {
                // used collects every zone number used by any loop device or loop zone. Each value
                // stays null until a matching panel zone is found.
                Dictionary<int, FireZone> used = new Dictionary<int, FireZone>();
                List<FireZone> unused = new List<FireZone>();

                foreach (var loop in Loops)
                {
                    foreach (var device in loop.Devices)
                        used[device.ZoneNumber] = (FireZone)null;
                    foreach (var zoneItem in loop.Zones)
                        used[zoneItem.Number] = (FireZone)null;
                }

                // ToArray takes a snapshot of the list. Each panel zone is either paired with a
                // used number or set aside for removal. If two panel zones share a used number,
                // the later one is paired and neither is removed.
                foreach (var zone in Zones.ToArray())
                {
                    if (used.ContainsKey(zone.Number))
                        used[zone.Number] = zone;
                    else
                        unused.Add(zone);
                }

                // Any used number that has no panel zone gets a new zone with fresh IDs. Its text
                // shows the base-adjusted number, so with base 101 and raw number 3 the label uses
                // 103. The loop runs over the dictionary, so adding to Zones here is allowed.
                foreach (var pair in used)
                {
                    if (pair.Value == null)
                    {
                        FireZone zone = new FireZone();
                        zone.CreateAllNewIDs();
                        zone.Number = pair.Key;
                        zone.Text = String.Format(Properties.Resources.ZoneNumber, CalculateZone(pair.Key));

                        Zones.Add(zone);
                    }
                }

                // Each loop gains a FireLoopZone for any device zone it lacks. Because
                // loop.FindZone sees the zone just added, a second device on the same zone adds
                // nothing. These numbers are already in used, so the panel list covers them.
                foreach (var loop in Loops)
                {
                    foreach (var device in loop.Devices)
                    {
                        if (loop.FindZone(device.ZoneNumber) == null)
                        {
                            FireLoopZone zone = new FireLoopZone();
                            zone.CreateAllNewIDs();
                            zone.Number = device.ZoneNumber;
                            loop.Zones.Add(zone);
                        }
                    }
                }

                // Unused zones are removed last, after all additions, so only zones that no loop
                // references are dropped.
                foreach (var zone in unused)
                    Zones.Remove(zone);
            }

            /// <summary>
            /// Does nothing unless panel is a Lorletor.Panels.FireAll.FirePanel. Each panel output
            /// becomes a FirePanelOutput with new IDs and is added only when no existing output
            /// matches it by IsSameOutput. Existing outputs are kept, and calling this again adds
            /// no matching entries.
            /// </summary>
            public void CreateMissingOutputs(Lorletor.Panels.Common.Panel panel)
            {
                var fp = panel as Lorletor.Panels.FireAll.FirePanel;

                if (fp == null)
                    return;

                foreach (var panelOutput in fp.Outputs)
                {
                    FirePanelOutput output = new FirePanelOutput();

                    output.CreateAllNewIDs();
                    output.CopyConfigFrom(panelOutput);
                    output.Type = (int)panelOutput.Type;
                    output.ULNumber = panelOutput.ULNumber;

                    if (!Outputs.Any(r => r.IsSameOutput(output)))
                        Outputs.Add(output);
                }
            }

            /// <summary>
            /// The base copy runs first. Outputs and Inputs are then emptied, so
            /// CreateMissingOutputs rebuilds the full output list from the panel. When the panel is
            /// not a FireAll FirePanel, both lists stay empty.
            /// </summary>
            public override void CopyConfigFrom(Lorletor.Panels.Common.Panel panel)
            {
                base.CopyConfigFrom(panel);

                Outputs.Clear();
                Inputs.Clear();

                CreateMissingOutputs(panel);

                var fp = panel as Lorletor.Panels.FireAll.FirePanel;

                if (fp == null)
                    return;

                // One input is added per panel input, with Trigger set to 255 and the panel's
                // type. There is no duplicate check, unlike outputs.
                foreach (var panelInput in fp.Inputs)
                {
                    FirePanelInput input = new FirePanelInput();

                    input.CreateAllNewIDs();
                    input.Trigger = 255;
                    input.Type = (int)panelInput.Type;

                    Inputs.Add(input);
                }
            }

            /// <summary>
            /// Each CalculateZone overload applies this panel's ZoneBaseAddress to a raw zone
            /// number taken from its argument.
            /// </summary>
            public int CalculateZone(FireDevice device)
            {
                return FirePanel.sCalculateZone(ZoneBaseAddress, device.ZoneNumber);
            }
            public int CalculateZone(FireZone zone)
            {
                return FirePanel.sCalculateZone(ZoneBaseAddress, zone.Number);
            }
            public int CalculateZone(FireLoopZone zone)
            {
                return FirePanel.sCalculateZone(ZoneBaseAddress, zone.Number);
            }
            public int CalculateZone(int zone)
            {
                return FirePanel.sCalculateZone(ZoneBaseAddress, zone);
            }

            /// <summary>
            /// Lazy filters that match Type by plain integer compare. They read the current Outputs
            /// or Inputs each time they are enumerated.
            /// </summary>
            public IEnumerable<FirePanelOutput> FindOutputs(int type)
            {
                foreach (var o in Outputs)
                    if (o.Type == type)
                        yield return o;
            }
            public IEnumerable<FirePanelInput> FindInputs(int type)
            {
                foreach (var o in Inputs)
                    if (o.Type == type)
                        yield return o;
            }

            /// <summary>
            /// A group is in default mode only when it has exactly one allocated entry, on panel 0,
            /// whose zone equals the group number. Group 7 allocated only {panel 0, zone 7} passes.
            /// {panel 0, zone 8}, or two entries, throws. A null ZoneGroups passes.
            /// </summary>
            public void EnsureZoneGroupsAreInDefaultMode(bool provideSpecificError)
            {
                if (this.ZoneGroups == null)
                    return;

                foreach (var zg in this.ZoneGroups.Groups)
                {
                    if (!((zg.Allocated.Count == 1) && (zg.Allocated[0].Panel == 0) && (zg.Allocated[0].Zone == zg.Number)))
                    {
                        // The first group that fails throws. The flag only picks which message is
                        // used, and the detailed one adds this panel's Address and Text.
                        if (provideSpecificError)
                            throw new Exception(String.Format(Properties.Resources.ZoneGroupNotDefault, zg.Number, this.Address, this.Text));

                        throw new Exception(String.Format(Properties.Resources.ZoneGroupsNotSupported, zg.Number));
                    }
                }
            }

            /// <summary>
            /// Throws whenever zone numbers would be offset, meaning any base other than 1.
            /// </summary>
            public void EnsureZoneBaseAddressIsDefault()
            {
                if (this.ZoneBaseAddress != 1)
                    throw new Exception(Properties.Resources.ZoneBaseAddressNotSupported);
            }

            /// <summary>
            /// Walks every output of every device on every loop and skips null collections. It
            /// throws at the first output that has T1T2Dependent false or ExcludeFromEvac true. The
            /// message names the loop number and device address.
            /// </summary>
            public void EnsureT1T2DependentIsDefault()
            {
                if (null == this.Loops)
                    return;

                foreach (var loop in this.Loops)
                {
                    if (null == loop.Devices)
                        continue;

                    foreach (var device in loop.Devices)
                    {
                        if (null == device.Outputs)
                            continue;

                        foreach (var output in device.Outputs)
                        {
                            if (false == output.T1T2Dependent)
                                throw new Exception(String.Format(Properties.Resources.T1T2DependentNotSupported,
                                    loop.Number,
                                    device.Address));

                            if (true == output.ExcludeFromEvac)
                                throw new Exception(String.Format(Properties.Resources.ExcludeFromEvacNotSupported,
                                    loop.Number,
                                    device.Address));
                        }
                    }
                }
            }

            #endregion

            #region SISettings.Panel region
            /// <summary>
            /// Exposes the typed fire enumerations through the base Panel interface.
            /// </summary>
            public override IEnumerable<Loop> EnumerateLoops(bool sort)
            {
                return EnumerateFireLoops(sort);
            }

            public override IEnumerable<Zone> EnumerateZones(bool sort)
            {
                return EnumerateFireZones(sort);
            }

            /// <summary>
            /// Keeps only the first three bytes that BitConverter returns and reverses them before
            /// formatting. On a little-endian machine these are the three low bytes, now most
            /// significant first. For example, 0x123456 gives bytes 56 34 12, reversed to 12 34 56.
            /// Any higher byte is dropped.
            /// </summary>
            public string RFSerialToString()
            {
                List<Byte> list = new List<Byte>(BitConverter.GetBytes(this.RFSerial));

                if (list.Count > 3)
                    list.RemoveRange(3, list.Count - 3);

                list.Reverse();

                return Formatters.HexName(list).ToUpper();
            }

            /// <summary>
            /// Returns the first data entry that matches both context and packet IDs. It returns
            /// null when Data is null or nothing matches.
            /// </summary>
            public FirePanelData FindData(int context, int packet)
            {
                if (this.Data == null)
                    return null;

                return this.Data.FirstOrDefault((r) => { return r.ContextID == context && r.PacketID == packet; });
            }

            /// <summary>
            /// CreateNewLoop and CreateNewZone only build an object with its number set. Callers
            /// must pass it to AddLoop or AddZone to attach it.
            /// </summary>
            public override Loop CreateNewLoop(int number)
            {
                FireLoop loop = new FireLoop();

                loop.Number = number;

                return loop;
            }
            public override Zone CreateNewZone(int number)
            {
                FireZone zone = new FireZone();

                zone.Number = number;

                return zone;
            }
            /// <summary>
            /// The cast throws when the loop is not a FireLoop, so only fire loops can enter the
            /// typed list.
            /// </summary>
            public override void AddLoop(Loop loop)
            {
                Loops.Add((FireLoop)loop);
            }
            /// <summary>
            /// Same rule as AddLoop: the zone must be a FireZone or the cast throws.
            /// </summary>
            public override void AddZone(Zone zone)
            {
                Zones.Add((FireZone)zone);
            }
            #endregion

            #region Automatic Zone Group handling region
            /// <summary>
            /// Each call builds a new AutoZoneGroupBuilder over the site and this panel. The
            /// builder then resets and unpacks against the given hardware panel.
            /// </summary>
            public void ResetAndUnpackAutomaticZoneGroups(FireSite site, Lorletor.Panels.Common.Panel panel, bool allowManualUpgradeIfReq)
            {
                AutoZoneGroupBuilder builder = new AutoZoneGroupBuilder(site, this);
                builder.ResetAndUnpack(panel, allowManualUpgradeIfReq);
            }

            public bool AreAnyAutomaticZoneGroupsUnpacked(FireSite site, Lorletor.Panels.Common.Panel panel)
            {
                AutoZoneGroupBuilder builder = new AutoZoneGroupBuilder(site, this);
                return builder.AreAnyUnpacked();
            }

            /// <summary>
            /// The previous error is cleared before building. On failure the message is stored and
            /// the same exception is rethrown with its stack kept, so callers can both catch it and
            /// read LastBuildAutoAGError later.
            /// </summary>
            public void BuildAutomaticZoneGroupsIfReq(FireSite site, Lorletor.Panels.Common.Panel panel, bool force)
            {
                LastBuildAutoAGError = null;
                try
                {
                    AutoZoneGroupBuilder builder = new AutoZoneGroupBuilder(site, this);
                    builder.BuildIfReq(panel, force);
                }
                catch (Exception exp)
                {
                    LastBuildAutoAGError = exp.Message;
                    throw;
                }
            }

            /// <summary>
            /// Each entry's Zone is read as a zone group number. Unknown groups are skipped, and
            /// their allocated entries are merged without duplicates, judged by Equals. If groups 3
            /// and 4 hold {0,5},{0,2} and {0,2},{1,1}, the result is {0,2},{0,5},{1,1}. A null
            /// ZoneGroups gives an empty result.
            /// </summary>
            public IEnumerable<AllocatedEntry> UnpackZoneGroupsToZones(IEnumerable<AllocatedEntry> zgs)
            {
                List<AllocatedEntry> retZs = new List<AllocatedEntry>();

                if (ZoneGroups != null)
                {
                    foreach (var item in zgs)
                    {
                        var fzg = ZoneGroups.FindGroup(item.Zone);
                        if (fzg == null)
                            continue;
                        foreach (var agAE in fzg.Allocated)
                            if (!retZs.Any(r => r.Equals(agAE)))
                                retZs.Add(agAE);
                    }
                }

                return retZs.OrderBy(r => r.Panel).ThenBy(r => r.Zone);
            }

            /// <summary>
            /// True only when the feature is on, the hardware panel is a FireAll FirePanel that may
            /// support zone groups, and this panel, matched by IsSameID, is not among the site's
            /// grid-map-affected panels. Short-circuiting means the site query runs only when the
            /// first checks pass.
            /// </summary>
            public bool IsAutomaticZoneGroupMode(FireSite site, Lorletor.Panels.Common.Panel panel)
            {
                var fp = panel as Lorletor.Panels.FireAll.FirePanel;

                return this.EnableAutomaticZoneGroups &&
                       fp != null && fp.MaySupportZoneGroups &&
                       !site.GetPanelsEffectedByGridMap().Any(r => { return r.IsSameID(this); });
            }

            /// <summary>
            /// Both ends are inclusive. With the defaults 1 to 200, zone 200 counts and zone 201
            /// does not. An empty sequence gives false.
            /// </summary>
            public bool AreAnyZGsInAutoZGRange(IEnumerable<AllocatedEntry> allocated)
            {
                return allocated.Any(r => { return r.Zone >= this.AutomaticZoneGroupsStart && r.Zone <= this.AutomaticZoneGroupsEnd; });
            }
            #endregion

            #region Preparation of config for sending
            /// <summary>
            /// Builds automatic zone groups only when the builder judges it needed, because force
            /// is false. Any build exception reaches the caller.
            /// </summary>
            public void PrepareForSend(FireSite site, Lorletor.Panels.Common.Panel panel)
            {
                BuildAutomaticZoneGroupsIfReq(site, panel, false);
            }

            #endregion

            #region Common internal overrides
            // Returns the curent type of panel that this object handles.
            public override Type GetPanelBaseType()
            {
                // Tells the shared settings code which hardware panel type these settings pair
                // with.
                return typeof(Lorletor.Panels.FireAll.FirePanel);
            }

            // Creates a new instance of FirePanel object.
            protected override ISettings xNew()
            {
                return new FirePanel();
            }

            /// <summary>
            /// The base copy runs before the type check, so a non-FirePanel argument throws
            /// InvalidCastException only after the base values are already copied. Lists and
            /// ZoneGroups go through Settings.sSafeCopy instead of plain assignment.
            /// </summary>
            protected override void xCopyFrom(Object obj)
            {
                base.xCopyFrom(obj);

                FirePanel fp = obj as FirePanel;

                if (fp == null)
                    throw new InvalidCastException();

                this.ZoneBaseAddress = fp.ZoneBaseAddress;
                this.DataMode = fp.DataMode;
                this.RFSerial = fp.RFSerial;
                this.RFSystemFreq = fp.RFSystemFreq;
                this.RFSystemID = fp.RFSystemID;
                this.RFOffsetCalibrationRSSI = fp.RFOffsetCalibrationRSSI;
                this.RFOffsetCalibrationFreq = fp.RFOffsetCalibrationFreq;
                this.ZoneGroups = Settings.sSafeCopy(fp.ZoneGroups);
                this.DayStart = fp.DayStart;
                this.NightStart = fp.NightStart;
                this.LCProductCode = fp.LCProductCode;
                this.LCBatteryIdleTime = fp.LCBatteryIdleTime;
                this.LCBatteryAlarmTime = fp.LCBatteryAlarmTime;
                this.LCBatteryCap = fp.LCBatteryCap;
                this.LCCalculationMode = fp.LCCalculationMode;
                this.Loops = Settings.sSafeCopy(fp.Loops);
                this.Zones = Settings.sSafeCopy(fp.Zones);
                this.Outputs = Settings.sSafeCopy(fp.Outputs);
                this.Inputs = Settings.sSafeCopy(fp.Inputs);
                this.Data = Settings.sSafeCopy(fp.Data);
                this.Logs = Settings.sSafeCopy(fp.Logs);
                this.LCConvSounderProds = Settings.sSafeCopy(fp.LCConvSounderProds);
                this.LCAuxBoardProds = Settings.sSafeCopy(fp.LCAuxBoardProds);
                this.LCAccessoryProds = Settings.sSafeCopy(fp.LCAccessoryProds);
                this.EnableAutomaticZoneGroups = fp.EnableAutomaticZoneGroups;
                this.AutomaticZoneGroupsStart = fp.AutomaticZoneGroupsStart;
                this.AutomaticZoneGroupsEnd = fp.AutomaticZoneGroupsEnd;
                this.LastBuildAutoAGError = fp.LastBuildAutoAGError;
            }

            /// <summary>
            /// Fails on the first difference, starting with the base fields. Lists are compared
            /// element by element with AllEquals. Object.Equals is used for ZoneGroups and
            /// LCProductCode so that null values compare without throwing. LastBuildAutoAGError is
            /// not compared.
            /// </summary>
            protected override bool xEquals(Object obj)
            {
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                FirePanel fp = obj as FirePanel;

                if (fp == null)
                    return this.xRetNotEqual();

                if (!this.Zones.AllEquals(fp.Zones)) return this.xRetNotEqual();
                if (!this.Loops.AllEquals(fp.Loops)) return this.xRetNotEqual();
                if (!this.Outputs.AllEquals(fp.Outputs)) return this.xRetNotEqual();
                if (!this.Inputs.AllEquals(fp.Inputs)) return this.xRetNotEqual();
                if (!this.ZoneBaseAddress.Equals(fp.ZoneBaseAddress)) return this.xRetNotEqual();
                if (!this.DataMode.Equals(fp.DataMode)) return this.xRetNotEqual();
                if (!this.RFSerial.Equals(fp.RFSerial)) return this.xRetNotEqual();
                if (!this.RFSystemFreq.Equals(fp.RFSystemFreq)) return this.xRetNotEqual();
                if (!this.RFSystemID.Equals(fp.RFSystemID)) return this.xRetNotEqual();
                if (!this.RFOffsetCalibrationRSSI.Equals(fp.RFOffsetCalibrationRSSI)) return this.xRetNotEqual();
                if (!this.RFOffsetCalibrationFreq.Equals(fp.RFOffsetCalibrationFreq)) return this.xRetNotEqual();
                if (!Object.Equals(this.ZoneGroups, fp.ZoneGroups)) return this.xRetNotEqual();
                if (!this.DayStart.Equals(fp.DayStart)) return this.xRetNotEqual();
                if (!this.NightStart.Equals(fp.NightStart)) return this.xRetNotEqual();
                if (!this.Data.AllEquals(fp.Data)) return this.xRetNotEqual();
                if (!this.Logs.AllEquals(fp.Logs)) return this.xRetNotEqual();
                if (!Object.Equals(this.LCProductCode, fp.LCProductCode)) return this.xRetNotEqual();
                if (!this.LCBatteryIdleTime.Equals(fp.LCBatteryIdleTime)) return this.xRetNotEqual();
                if (!this.LCBatteryAlarmTime.Equals(fp.LCBatteryAlarmTime)) return this.xRetNotEqual();
                if (!this.LCBatteryCap.Equals(fp.LCBatteryCap)) return this.xRetNotEqual();
                if (!this.LCCalculationMode.Equals(fp.LCCalculationMode)) return this.xRetNotEqual();
                if (!this.LCConvSounderProds.AllEquals(fp.LCConvSounderProds)) return this.xRetNotEqual();
                if (!this.LCAuxBoardProds.AllEquals(fp.LCAuxBoardProds)) return this.xRetNotEqual();
                if (!this.LCAccessoryProds.AllEquals(fp.LCAccessoryProds)) return this.xRetNotEqual();
                if (EnableAutomaticZoneGroups != fp.EnableAutomaticZoneGroups) return this.xRetNotEqual();
                if (AutomaticZoneGroupsStart != fp.AutomaticZoneGroupsStart) return this.xRetNotEqual();
                if (AutomaticZoneGroupsEnd != fp.AutomaticZoneGroupsEnd) return this.xRetNotEqual();

                return true;
            }

            /// <summary>
            /// XOR-combines hashes of the fields that xEquals compares. Lists go through
            /// Collections.GetHashCode, and the possibly null ZoneGroups and LCProductCode go
            /// through sSafeHash. Any field added to xEquals needs a matching line here.
            /// </summary>
            protected override int xHashCode()
            {
                int hash = base.xHashCode();

                hash ^= this.ZoneBaseAddress.GetHashCode();
                hash ^= Collections.GetHashCode(this.Loops);
                hash ^= Collections.GetHashCode(this.Zones);
                hash ^= Collections.GetHashCode(this.Outputs);
                hash ^= Collections.GetHashCode(this.Inputs);
                hash ^= this.DataMode.GetHashCode();
                hash ^= this.RFSerial.GetHashCode();
                hash ^= this.RFSystemFreq.GetHashCode();
                hash ^= this.RFSystemID.GetHashCode();
                hash ^= this.RFOffsetCalibrationRSSI.GetHashCode();
                hash ^= this.RFOffsetCalibrationFreq.GetHashCode();
                hash ^= Settings.sSafeHash(this.ZoneGroups);
                hash ^= this.DayStart.GetHashCode();
                hash ^= this.NightStart.GetHashCode();
                hash ^= Collections.GetHashCode(this.Data);
                hash ^= Collections.GetHashCode(this.Logs);
                hash ^= Settings.sSafeHash(this.LCProductCode);
                hash ^= this.LCBatteryIdleTime.GetHashCode();
                hash ^= this.LCBatteryAlarmTime.GetHashCode();
                hash ^= this.LCBatteryCap.GetHashCode();
                hash ^= this.LCCalculationMode.GetHashCode();
                hash ^= Collections.GetHashCode(this.LCConvSounderProds);
                hash ^= Collections.GetHashCode(this.LCAuxBoardProds);
                hash ^= Collections.GetHashCode(this.LCAccessoryProds);
                hash ^= EnableAutomaticZoneGroups.GetHashCode();
                hash ^= AutomaticZoneGroupsStart.GetHashCode();
                hash ^= AutomaticZoneGroupsEnd.GetHashCode();

                return hash;
            }
            #endregion
        }
    }
}
