/*
 * Answers site-wide questions about fire panels, and keeps the input and output sets in step when
 * devices or panels change. Zones on different panels are related when the panel's CalculateZone
 * gives them the same combined number; the lookups group or filter by that number, or turn it back
 * into a raw zone per panel. The DeleteDevices, RemoveAddresses, InsertDevices and DeletePanel
 * overrides change the panels first, then apply the same removal or address shift to the device
 * entries in InputSets and OutputSets. Copy, equality, hashing and sub-settings enumeration cover
 * Panels, GridMap, InputSets and OutputSets. Post-load processing creates any of the last three
 * that are missing, gives them valid IDs, then cleans grid map links against the sets.
 */
using System;
using System.Collections.Generic;
using Lorletor.Utils;
using Lorletor.Panels.FireAll;
using Lorletor.Panels.Common;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.Panels.EasiCheckAll;
using System.Linq;

namespace Lorletor.SI.Config
{
    partial class SISettings
    {
        public partial class FireSite : SISettings.Site
        {
            /// <summary>
            /// Generates a collection of all zones on all panels that are related because
            /// they have the same logical number when zone groupings are added.
            /// </summary>
            /// <param name="onlyWithDevices">If True, will only return zones that have devices attached to them.</param>
            /// <param name="favourPanelAddress">If set, will cause the produced zone lists to be in order of precedence according to the listed panel addresses. E.g. If 1001 and 1002 are both present and this parameter is set to 1002, 1002 will always come first on the list relative to zone 1001.</param>
            /// <returns>A SortedList with keys as the logical combined zone numbers and values as a list of zones.</returns>
            public SortedList<int, List<FireZone>> GenerateCombinedRelatedZones(bool onlyWithDevices, int? favourPanelAddress)
            {
                // Keys are combined zone numbers, kept in ascending order by the SortedList, and
                // each value gathers zones from every panel that maps to that number.
                var list = new SortedList<int, List<FireZone>>();

                // There are two passes so that the favoured panel's zones are added first to each
                // list. Pass 0 takes only the favoured panel, and pass 1 takes the rest. With no
                // favoured address, pass 0 takes every panel and pass 1 is skipped.
                for (int att = 0; att < 2; att++)
                {
                    if (favourPanelAddress == null && att == 1)
                        break;

                    foreach (var panel in this.EnumerateFirePanels(true))
                    {
                        // Example: panels 1001 and 1002 with favour 1002. Pass 0 adds 1002's zones
                        // and pass 1 adds 1001's, so 1002's zone comes first in each shared list.
                        // If no panel has the favoured address, pass 0 adds nothing and the result
                        // matches the unfavoured order.
                        if (att == 0 && favourPanelAddress != null && favourPanelAddress.Value != panel.Address)
                            continue;

                        // Reading .Value is safe here because pass 1 only runs when
                        // favourPanelAddress is set. Every panel with the favoured address was
                        // taken in pass 0.
                        if (att == 1 && favourPanelAddress.Value == panel.Address)
                            continue;

                        foreach (var z in panel.EnumerateFireZones(true))
                        {
                            if (onlyWithDevices)
                            {
                                // The device list is built only to test whether it is empty, and
                                // zones with no devices on this panel are left out.
                                var devs = new List<FireDevice>(panel.FindDevicesOnZone(z.Number));
                                if (devs.Count == 0)
                                    continue;
                            }

                            var num = panel.CalculateZone(z);

                            List<FireZone> zones;
                            // The first zone found for a combined number creates that number's
                            // list, and later zones append to it.
                            if (!list.TryGetValue(num, out zones))
                            {
                                zones = new List<FireZone>();
                                list.Add(num, zones);
                            }

                            zones.Add(z);
                        }
                    }
                }

                return list;
            }

            /// <summary>
            /// Returns a list of all zones that match the provided logical combined zone number.
            /// </summary>
            /// <returns>List of matching zones</returns>
            public List<FireZone> FindRelatedZones(int combinedZoneNumber)
            {
                // Zones are not filtered by devices here. Results come in ascending panel address
                // order, then in each panel's zone order.
                var list = new List<FireZone>();

                foreach (var panel in this.EnumerateFirePanels(true))
                {
                    foreach (var z in panel.EnumerateFireZones(true))
                    {
                        if (combinedZoneNumber == panel.CalculateZone(z))
                            list.Add(z);
                    }
                }

                return list;
            }

            /// <summary>
            /// Returns a list of all devices that are on zone with the provided
            /// combined zone number.
            /// </summary>
            public IEnumerable<FireDevice> FindDevicesOnCombZone(int combinedZoneNumber)
            {
                // This works the other way round from FindRelatedZones: the combined number is
                // turned into each panel's raw zone through its ZoneBaseAddress, and devices are
                // looked up by that zone. The iterator is lazy, so no panel is read until the
                // caller enumerates.
                foreach (var panel in this.EnumerateFirePanels(true))
                {
                    var rawZone = FirePanel.sCalculateRawZone(panel.ZoneBaseAddress, combinedZoneNumber);
                    foreach (var dev in panel.FindDevicesOnZone(rawZone))
                        yield return dev;
                }
            }
            
            /// <summary>
            /// Returns a list of loop zones mathcing the provided
            /// logical, combined zone number.
            /// </summary>
            public List<FireLoopZone> FindRelatedLoopZones(int combinedZoneNumber)
            {
                var list = new List<FireLoopZone>();

                foreach (var panel in this.EnumerateFirePanels(true))
                {
                    foreach (var loop in panel.EnumerateFireLoops(true))
                    {
                        // Uses the same test as FindRelatedZones, but walks each loop's loop zones
                        // instead of the panel's zone list.
                        foreach (var z in loop.EnumerateFireLoopZone(true))
                        {
                            if (combinedZoneNumber == panel.CalculateZone(z))
                                list.Add(z);
                        }
                    }
                }

                return list;
            }

            /// <summary>
            /// Finds the first panel with the provided address
            /// </summary>
            /// <param name="address">The panel address to find</param>
            /// <returns>The first matching panel or null if not found.</returns>
            public FirePanel FindPanel(int address)
            {
                // Walks Panels in stored order, not address order. When addresses repeat, only the
                // first match is returned.
                foreach (var c in this.Panels)
                {
                    if (c.Address == address)
                        return c;
                }
                return null;
            }

            public override IEnumerable<Panel> EnumeratePanels(bool sort)
            {
                // Gives the base class the same panels as FirePanel, typed as Panel.
                return this.EnumerateFirePanels(sort);
            }

            /// <summary>
            /// Enumerates the panels of this site, optionally sorted by address.
            /// </summary>
            public IEnumerable<FirePanel> EnumerateFirePanels(bool sort)
            {
                if (sort)
                {
                    // The query orderby is a stable sort, so panels with equal addresses keep
                    // their stored order. The sort runs again each time the result is enumerated.
                    foreach (var comp in (from r in this.Panels orderby r.Address select r))
                        yield return comp;
                }
                else
                {
                    foreach (var comp in this.Panels)
                        yield return comp;
                }
            }

            /// <summary>
            /// Any result above 1 means more than one panel has that address.
            /// </summary>
            public int CountPanelAddresses(int panelAddress)
            {
                var count = 0;
                foreach (var panel in this.Panels)
                {
                    if (panel.Address.Equals(panelAddress))
                        count++;
                }

                return count;
            }

            public override void DeleteDevices(Panel panel, Loop loop, List<int> addresses)
            {
                // The base class changes the loop first. Then every input and output set entry on
                // that panel and loop whose address is in the list is removed.
                base.DeleteDevices(panel, loop, addresses);

                if (this.InputSets != null && this.InputSets.Sets != null)
                {
                    foreach (var set in (this.InputSets.Sets))
                    {
                        // ToArray takes a snapshot, so removing from set.Devices does not break
                        // the loop over it.
                        foreach (var dev in set.Devices.ToArray())
                        {
                            if (dev.IsSameLoop(panel.Address, loop.Number) &&
                                addresses.Contains(dev.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                        }
                    }
                }

                if (this.OutputSets != null && this.OutputSets.Sets != null)
                {
                    foreach (var set in (this.OutputSets.Sets))
                    {
                        foreach (var dev in set.Devices.ToArray())
                        {
                            if (dev.IsSameLoop(panel.Address, loop.Number) &&
                                addresses.Contains(dev.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                        }
                    }
                }
            }

            public override void RemoveAddresses(Panel panel, Loop loop, List<int> addresses)
            {
                // Removed addresses close up the gap. Set entries at removed addresses are
                // dropped, and later entries on the same loop move down by the number of removed
                // addresses below them.
                base.RemoveAddresses(panel, loop, addresses);

                if (this.InputSets != null && this.InputSets.Sets != null)
                {
                    foreach (var set in (this.InputSets.Sets))
                    {
                        // Only entries on this panel and loop are touched. The snapshot lets
                        // entries be removed while looping.
                        foreach (var dev in set.Devices.Where(r => r.IsSameLoop(panel.Address, loop.Number)).ToArray())
                        {
                            if (addresses.Contains(dev.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                            else
                            {
                                // Example: removing [3, 5] moves a device at 7 to 5 (two removed
                                // addresses are below 7) and a device at 4 to 3. A device at 5 was
                                // already removed above. Count reads the address before it is
                                // changed.
                                dev.Address -= addresses.Count(a => a < dev.Address);
                            }
                        }
                    }
                }

                if (this.OutputSets != null && this.OutputSets.Sets != null)
                {
                    foreach (var set in (this.OutputSets.Sets))
                    {
                        foreach (var dev in set.Devices.Where(r => r.IsSameLoop(panel.Address, loop.Number)).ToArray())
                        {
                            if (addresses.Contains(dev.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                            else
                            {
                                dev.Address -= addresses.Count(a => a < dev.Address);
                            }
                        }
                    }
                }
            }

            public override void InsertDevices(Panel panel, Loop loop, int address, int maxAddress, int count)
            {
                // Inserting count devices at address moves every set entry at or after that
                // address up by count. Entries that end up past maxAddress are removed from their
                // set.
                base.InsertDevices(panel, loop, address, maxAddress, count);

                if (this.InputSets != null && this.InputSets.Sets != null)
                {
                    foreach (var set in (this.InputSets.Sets))
                    {
                        foreach (var dev in set.Devices.Where(r => r.IsSameLoop(panel.Address, loop.Number)).ToArray())
                        {
                            if (dev.Address >= address)
                                dev.Address += count;
                            // Example: insert 2 at 10 with maxAddress 250. A device at 10 moves to
                            // 12, and one at 249 moves to 251 and is removed. The test also
                            // removes an entry that was already above maxAddress before any shift.
                            if (dev.Address > maxAddress)
                                set.Devices.Remove(dev);
                        }
                    }
                }

                if (this.OutputSets != null && this.OutputSets.Sets != null)
                {
                    foreach (var set in (this.OutputSets.Sets))
                    {
                        foreach (var dev in set.Devices.Where(r => r.IsSameLoop(panel.Address, loop.Number)).ToArray())
                        {
                            if (dev.Address >= address)
                                dev.Address += count;
                            if (dev.Address > maxAddress)
                                set.Devices.Remove(dev);
                        }
                    }
                }
            }

            public override void DeletePanel(Panel panel)
            {
                // Panels that are not FirePanel are ignored and nothing changes.
                var firePan = panel as FirePanel;
                if (firePan == null)
                    return;

                this.Panels.Remove(firePan);

                if (this.InputSets != null && this.InputSets.Sets != null)
                {
                    foreach (var set in (this.InputSets.Sets))
                    {
                        foreach (var dev in set.Devices.ToArray())
                        {
                            // Set entries are matched by panel address only, so entries for any
                            // other panel with the same address are removed too.
                            if (dev.IsSamePanel(firePan.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                        }
                    }
                }

                if (this.OutputSets != null && this.OutputSets.Sets != null)
                {
                    foreach (var set in (this.OutputSets.Sets))
                    {
                        foreach (var dev in set.Devices.ToArray())
                        {
                            if (dev.IsSamePanel(firePan.Address))
                            {
                                set.Devices.Remove(dev);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Finds the range of overlapping panel zone addresses. This method
            /// will ignore panels that are network presence only or not editable by the site installer.
            /// </summary>
            /// <param name="firstCombinedZone">Will contain the resulting first combined zone, or zero if returns false.</param>
            /// <param name="lastCombinedZone">Will contain the resulting last combined zone, or zero if returns false.</param>
            /// <returns>True is a valid range found, false if there is no overlap.</returns>
            public virtual bool FindOverlappingZoneRange(ref int firstCombinedZone, ref int lastCombinedZone)
            {
                // The range starts as wide as possible and is narrowed to the intersection of each
                // counted panel's zone range. If no panel is counted, the method returns true with
                // int.MinValue..int.MaxValue. When it returns false, the ref arguments keep the
                // values passed in.
                var overlapFirst = int.MinValue;
                var overlapLast = int.MaxValue;

                foreach (var panel in this.Panels)
                {
                    // A panel object is loaded from the type ID to read its type-level flags and
                    // MaxZones. ZoneBaseAddress comes from the settings panel.
                    var panObj = Lorletor.Panels.Common.Panel.sLoadPanel(typeof(Lorletor.Panels.FireAll.FirePanel),
                        panel.TypeID, Lorletor.Devices.Common.Device.FAILACTION.NEWDEV);

                    if (panObj.IsNetPresenceOnly)
                        continue;

                    if (!panObj.IsEditableBySiteInstaller)
                        continue;

                    overlapFirst = Math.Max(overlapFirst, panel.ZoneBaseAddress);
                    // A panel covers ZoneBaseAddress through ZoneBaseAddress + MaxZones - 1.
                    // Example: base 1 with 500 zones gives [1, 500], and base 201 with 500 zones
                    // gives [201, 700], so the overlap is [201, 500].
                    overlapLast = Math.Min(overlapLast, panel.ZoneBaseAddress + panObj.MaxZones - 1);
                }

                if (overlapFirst > overlapLast)
                    return false;
                else
                {
                    firstCombinedZone = overlapFirst;
                    lastCombinedZone = overlapLast;
                    return true;
                }
            }

            public IEnumerable<FirePanel> GetPanelsEffectedByGridMap()
            {
                // Nothing is yielded while the grid map is disabled. Otherwise, panels are yielded
                // in address order when either the input sets or the output sets apply to their
                // address.
                if (this.GridMap.Enabled)
                {
                    foreach (var panel in this.EnumerateFirePanels(true))
                    {
                        if (!this.InputSets.DoesApplyToPanel(panel.Address) &&
                            !this.OutputSets.DoesApplyToPanel(panel.Address))
                            continue;

                        yield return panel;
                    }
                }
            }

            public override string GenerateDescription()
            {
                // Fills the resource format with the site name (an empty string when null) and the
                // panel count.
                return string.Format(Properties.Resources.FireSiteDesc,
                    this.Name ?? string.Empty,
					this.Panels.Count);
            }

            public override Panel AddPanel(int address, string text, Lorletor.Panels.Common.Panel panel, int panelTypeID)
            {
                // The new panel gets fresh IDs and takes only the given address, text and type ID.
                // The panel argument is not read.
                var p = new FirePanel();
                p.CreateAllNewIDs();
                p.Text = text;
                p.Address = address;
                p.TypeID = panelTypeID;

                this.Panels.Add(p);
                return p;
            }

            #region xImplementations
            protected override ISettings xNew()
            {
                return new FireSite();
            }

            protected override void xCopyFrom(object obj)
            {
                // Base state is copied first. Any source that is not a FireSite throws
                // InvalidCastException.
                base.xCopyFrom(obj);
                var me = obj as FireSite;
                if (me == null)
                    throw new InvalidCastException();

                this.Panels = Settings.sSafeCopy(me.Panels);
                this.GridMap = Settings.sSafeCopy(me.GridMap);
                this.InputSets = Settings.sSafeCopy(me.InputSets);
                this.OutputSets = Settings.sSafeCopy(me.OutputSets);
            }

            protected override bool xEquals(object obj)
            {
                // Each failed check returns through xRetNotEqual. The checks call Equals directly
                // on GridMap, InputSets and OutputSets, so these must be non-null, which
                // xPostLoadProcessing ensures.
                if (!base.xEquals(obj))
                    return this.xRetNotEqual();

                var rhs = obj as FireSite;
                if (rhs == null)
                    return this.xRetNotEqual();

                if (!Collections.AllEquals(this.Panels, rhs.Panels))
                    return this.xRetNotEqual();

                if (!this.GridMap.Equals(rhs.GridMap))
                    return this.xRetNotEqual();

                if (!this.InputSets.Equals(rhs.InputSets))
                    return this.xRetNotEqual();

                if (!this.OutputSets.Equals(rhs.OutputSets))
                    return this.xRetNotEqual();

                return true;
            }

            protected override int xHashCode()
            {
                // The base hash and each member's hash are combined with XOR, and the members are
                // hashed through the safe helpers.
                var ret = base.xHashCode();
                ret ^= Collections.GetHashCode(this.Panels);
                ret ^= Settings.sSafeHash(this.GridMap);
                ret ^= Settings.sSafeHash(this.InputSets);
                ret ^= Settings.sSafeHash(this.OutputSets);

                return ret;
            }

            protected override IEnumerable<Lorletor.Utils.ISettings> xEnumerateSubSettings()
            {
                // Children come in this order: base children, GridMap, InputSets, OutputSets, then
                // each panel. Any null member is skipped.
                foreach (var child in base.xEnumerateSubSettings())
                    yield return child;

                if (this.GridMap != null)
                    yield return this.GridMap;
                if (this.InputSets != null)
                    yield return this.InputSets;
                if (this.OutputSets != null)
                    yield return this.OutputSets;
                foreach (var panel in Settings.sSafeEnumerate(this.Panels))
                {
                    yield return panel;
                }
            }

            protected override void xPostLoadProcessing()
            {
                base.xPostLoadProcessing();

                // Each of the three members is created if it is missing, and given new IDs if its
                // ID is not valid. This must happen before CleanupLinks, which needs all three.
                if (this.GridMap == null)
                    this.GridMap = new FireGridMap();
                if (!this.GridMap.IsIDValid)
                    this.GridMap.CreateAllNewIDs();

                if (this.InputSets == null)
                    this.InputSets = new FireInputSets();
                if (!this.InputSets.IsIDValid)
                    this.InputSets.CreateAllNewIDs();

                if (this.OutputSets == null)
                    this.OutputSets = new FireOutputSets();
                if (!this.OutputSets.IsIDValid)
                    this.OutputSets.CreateAllNewIDs();

                // Links are cleaned against the sets before the map is applied (by SISettings, once
                // the panels are processed), so the map only uses devices still present.
                this.GridMap.CleanupLinks(this.InputSets, this.OutputSets);
            }
            #endregion
        }

        public partial class FirePanel : SISettings.Panel
        {
            public SettingsList<FireLoop> Loops { get; set; }
            public SettingsList<FireZone> Zones { get; set; }
            public SettingsList<FirePanelOutput> Outputs { get; set; }
            public SettingsList<FirePanelInput> Inputs { get; set; }

            /// <summary>
            /// Used as the first zone of this panel's range in FindOverlappingZoneRange, and with
            /// sCalculateRawZone to turn combined zone numbers into this panel's raw zones.
            /// </summary>
            public int ZoneBaseAddress { get; set; }
            public int DataMode { get; set; }
            public int RFSerial { get; set; }

            public const int ZoneGroupFirst = 1;
            public const int ZoneGroupLast = 250;
        }
    }
}
