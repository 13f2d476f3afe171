/*
 * Turns a fire site's cause-and-effect grid into programmed output stages on each panel.
 * FireGridMap holds an Enabled flag and a list of FireGridMapLink entries, and each link pairs an
 * input set number with an output set number and the stage options to apply. xsCauseAndEffectZones
 * walks every output set, groups its links by identical stage options, and fills each resolved
 * output's stages with zones, either directly or through zone groups drawn from per-panel queues.
 * Outputs with no link are first pointed at a spare zone that has no devices. Copy, equality,
 * hashing and sub-setting enumeration follow the same override pattern in both settings classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Lorletor.Utils;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.Panels.Common;
using Lorletor.Panels.FireAll;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public partial class FireGridMap : SettingsIdentifiable
        {
            /// <summary>
            /// Factory override that returns a new, empty FireGridMap and carries no state over
            /// from this instance.
            /// </summary>
            protected override ISettings xNew()
            {
                return new FireGridMap();
            }

            /// <summary>
            /// The base state is copied before the type check, so passing a non-FireGridMap still
            /// lets base.xCopyFrom run and then throws InvalidCastException. Links goes through
            /// Settings.sSafeCopy instead of being assigned directly.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                
                FireGridMap other = obj as FireGridMap;
                if (other == null)
                {
                    throw new InvalidCastException();
                }

                Enabled = other.Enabled;
                Links = Settings.sSafeCopy(other.Links);
            }

            /// <summary>
            /// Checks run from cheapest to widest: base state, then type, then Enabled, then an
            /// element-wise comparison of Links. Every mismatch returns through xRetNotEqual
            /// instead of a bare false.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                {
                    return xRetNotEqual();
                }

                FireGridMap other = obj as FireGridMap;
                if (other == null)
                {
                    return xRetNotEqual();
                }

                if (!Enabled.Equals(other.Enabled))
                {
                    return xRetNotEqual();
                }

                if (!Collections.AllEquals(Links, other.Links))
                {
                    return xRetNotEqual();
                }

                return true;
            }

            /// <summary>
            /// XOR-combines the same fields that xEquals compares, so two maps that compare equal
            /// also produce the same hash.
            /// </summary>
            protected override int xHashCode()
            {
                int hashCode = base.xHashCode();
                hashCode = hashCode ^ Enabled.GetHashCode();
                hashCode = hashCode ^ Collections.GetHashCode(Links);
                return hashCode;
            }

            /// <summary>
            /// Yields the base class's sub-settings first, then each link. Settings.sSafeEnumerate
            /// is used in place of a direct foreach over Links.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings sub in base.xEnumerateSubSettings())
                {
                    yield return sub;
                }

                foreach (ISettings sub in Settings.sSafeEnumerate(Links))
                {
                    yield return sub;
                }
            }


            /// <summary>
            /// Pairs a resolved output with the panel that owns it, so later steps can read the
            /// panel's address, TypeID and ZoneBaseAddress alongside the output.
            /// </summary>
            private class OutputOnPanel
            {
                public FirePanel Panel { get; set; }
                public FireOutput Output { get; set; }
            }

            private class InputOnPanel
            {
                public FirePanel Panel { get; set; }
                public FireInput Input { get; set; }
            }

            /// <summary>
            /// One group of links that share identical Stage and StageRF options. Link is the first
            /// link seen, and its options stand for the whole group. Links holds every member of
            /// the group, including that first link.
            /// </summary>
            private class MatchingLinks
            {
                public FireGridMapLink Link { get; set; }
                public SettingsList<FireGridMapLink> Links { get; set; }

                public MatchingLinks(FireGridMapLink link)
                {
                    Link = link;
                    Links = new SettingsList<FireGridMapLink>();
                    Links.Add(link);
                }
            }


            /// <summary>
            /// availableZGs maps each panel address to a queue of free zone group numbers, and
            /// every Dequeue uses one up for good. zgMode chooses between zone-group allocation and
            /// direct zone allocation. Panel data is changed in place as the method goes, and the
            /// first failure throws an Exception with a resource message, so any changes made
            /// before that point stay in place.
            /// </summary>
            private static void xsCauseAndEffectZones(FireSite site, FirePanel[] effectedPanels, Dictionary<int, Queue<int>> availableZGs, bool zgMode)
            {
                // 0 means no spare zone has been chosen. It stays 0 when every output set has at
                // least one link, because the block below then never runs.
                int allocationZone = 0;
                // Maps a panel address to the zone group number reserved on that panel for outputs
                // that have no link.
                Dictionary<int, int> panelZgs = new Dictionary<int, int>();

                // The spare zone is only needed when some output set has no grid link at all.
                if (site.OutputSets.Sets.Any((output) => !site.GridMap.Links.Any((r) => r.OutputNumber == output.Number)))
                {
                    {
                        // FindOverlappingZoneRange fills both bounds through ref. If it returns
                        // false, the scan is skipped and allocationZone stays 0.
                        int availableZoneLower = 0;
                        int availableZoneUpper = 0;
                        if (site.FindOverlappingZoneRange(ref availableZoneLower, ref availableZoneUpper))
                        {
                            // The lowest-numbered zone with no devices wins. For example, with a
                            // range of 5..8 where zone 5 has devices and zone 6 has none,
                            // allocationZone becomes 6.
                            for (int z = availableZoneLower; z <= availableZoneUpper; z++)
                            {
                                if (!site.FindDevicesOnCombZone(z).Any())
                                {
                                    allocationZone = z;
                                    break;
                                }
                            }
                        }
                        // Zone 0 therefore can never serve as the spare zone. This also covers the
                        // case where no overlapping range exists.
                        if (allocationZone == 0)
                        {
                            throw new Exception(Properties.Resources.OutputRequiresEmptyZone);
                        }
                    }

                    {
                        // Every zone related to the spare zone is labelled with the NoTrigger
                        // text.
                        foreach (FireZone zone in site.FindRelatedZones(allocationZone))
                        {
                            zone.Text = Properties.Resources.NoTrigger;
                        }
                    }

                    // In zone-group mode, each affected panel gets one zone group whose only
                    // member is the spare zone on that panel.
                    if (zgMode)
                    {
                        foreach (FirePanel panel in effectedPanels)
                        {
                            // The dictionary indexer throws KeyNotFoundException if the queue map
                            // has no entry for this panel address.
                            Queue<int> availableZGs0 = availableZGs[panel.Address];

                            FireZoneGroup zg0 = null;
                            // Short-circuiting means Dequeue is only called when the queue is
                            // non-empty. The dequeued number is used up even if FindGroup then
                            // returns null and the method throws.
                            if ((availableZGs0.Count == 0) || ((zg0 = panel.ZoneGroups.FindGroup(availableZGs0.Dequeue())) == null))
                            {
                                throw new Exception(Properties.Resources.OutputRequiresEmptyZone);
                            }
                            // panelZgs is read later to trigger unlinked outputs on this panel.
                            panelZgs[panel.Address] = zg0.Number;

                            // Converts the site-wide spare zone number into this panel's raw zone
                            // using the panel's ZoneBaseAddress.
                            int rawAllocatedZone0 = FirePanel.sCalculateRawZone(panel.ZoneBaseAddress, allocationZone);
                            // Clearing first leaves the group holding only the spare zone, tagged
                            // with this panel's address.
                            zg0.Allocated.Clear();
                            zg0.Allocated.Add(
                                new AllocatedEntry()
                                {
                                    Panel = panel.Address,
                                    Zone = rawAllocatedZone0
                                }
                            );
                            zg0.Comment = Properties.Resources.GridMapBlankZoneGroupComment;
                        }
                    }
                }

                // Index of input sets by Number. If two sets share a number, the later one
                // overwrites the earlier.
                Dictionary<int, FireInputSet> inputSetsMap = new Dictionary<int, FireInputSet>();
                foreach (FireInputSet inputSet in site.InputSets.Sets)
                {
                    inputSetsMap[inputSet.Number] = inputSet;
                }

                foreach (FireOutputSet output in site.OutputSets.Sets)
                {
                    // All links whose OutputNumber matches this set; their order follows
                    // GridMap.Links.
                    FireGridMapLink[] matchingLinks = site.GridMap.Links.Where((r) => r.OutputNumber == output.Number).ToArray();

                    // Only device entries that resolve to a real panel, device and output appear
                    // here; the rest are dropped.
                    List<OutputOnPanel> effectedOutputs = xGetOutputsFor(site, output);
                    // An output set that has links but no resolvable outputs is an error. A set
                    // with neither is passed over quietly, because both loops below then do
                    // nothing.
                    if ((effectedOutputs.Count == 0) && (matchingLinks.Length > 0))
                    {
                        throw new Exception(string.Format(Properties.Resources.OutputSetIsEmpty, output.Name));
                    }

                    foreach (OutputOnPanel outputOnPanel in effectedOutputs)
                    {
                        // Panels whose TypeID is 10 keep their existing ExcludeFromEvac and
                        // T1T2Dependent values.
                        if (outputOnPanel.Panel.TypeID != 10)
                        {
                            outputOnPanel.Output.ExcludeFromEvac = output.OutputMode.ExcludeFromEvac;
                            outputOnPanel.Output.T1T2Dependent = output.OutputMode.T1T2Dependent;
                        }
                    }

                    // Path for unlinked outputs: one zone-triggered stage that uses the set's
                    // delay and is allocated the spare zone or the spare zone group.
                    if (matchingLinks.Length == 0)
                    {
                        foreach (OutputOnPanel outputOnPanel in effectedOutputs)
                        {
                            // The reset order matters: StageCount is set before the stages are
                            // cleared and recreated, and Stages[0] is read immediately afterwards.
                            outputOnPanel.Output.StageCount = 1;
                            outputOnPanel.Output.Stages.Clear();
                            outputOnPanel.Output.CreateMissingStages();

                            FireOutputStage outputStage = outputOnPanel.Output.Stages[0];
                            outputStage.Trigger = (int)FireOutputStage.TRIGGER.Zones;
                            outputStage.Delay = output.OutputStageMode.Delay;

                            // In zone-group mode the entry's Zone holds a zone group number, and
                            // it is 0 when this panel got no spare group from the loop above.
                            // Otherwise it holds the spare zone translated to this panel.
                            int spareZg = 0;
                            int rawZone = zgMode
                                ? (panelZgs.TryGetValue(outputOnPanel.Panel.Address, out spareZg) ? spareZg : 0)
                                : FirePanel.sCalculateRawZone(outputOnPanel.Panel.ZoneBaseAddress, allocationZone);
                            // A value of 0 or less means the spare zone (or its zone group) does
                            // not map onto this panel.
                            if (rawZone <= 0)
                            {
                                throw new Exception(Properties.Resources.OutputRequiresEmptyZone);
                            }

                            // Only Zone is set here, whereas zone-group entries also carry a Panel
                            // address.
                            outputStage.Allocated.Add(
                                new AllocatedEntry()
                                {
                                    Zone = rawZone
                                }
                            );
                        }

                        // Skips stage grouping, because this output has no links to group.
                        continue;
                    }

                    // Links are grouped with a linear search on HasSameStage. For example, links
                    // A, B and C where A and C have identical options become the groups [A, C] and
                    // [B].
                    List<MatchingLinks> stageLinkGroups = new List<MatchingLinks>();
                    {
                        foreach (FireGridMapLink link in matchingLinks)
                        {
                            MatchingLinks existing = stageLinkGroups.FirstOrDefault((r) => r.Link.HasSameStage(link));
                            if (existing == null)
                            {
                                stageLinkGroups.Add(new MatchingLinks(link));
                            }
                            else
                            {
                                existing.Links.Add(link);
                            }
                        }

                        // Each distinct option set becomes one stage, and more than 3 stages are
                        // rejected before any output of this set is touched.
                        if (stageLinkGroups.Count > 3)
                        {
                            throw new Exception(string.Format(Properties.Resources.OutputHasTooManyStages, output.Name, stageLinkGroups.Count));
                        }

                        // OrderBy is stable, so groups without Type C keep their order and move
                        // ahead of the Type C groups. For example, [X (Type C), Y, Z (Type C)]
                        // becomes [Y, X, Z].
                        stageLinkGroups = stageLinkGroups.OrderBy((r) => r.Link.Stage.DependencyTypeC ? 1 : 0).ToList();
                    }

                    // Cache keyed by panel address and then by stage number. It lets several
                    // outputs on the same panel, at the same stage, share the zone groups built
                    // for the first of them instead of dequeuing new groups.
                    Dictionary<int, Dictionary<int, List<FireZoneGroup>>> zgsForPanel = new Dictionary<int, Dictionary<int, List<FireZoneGroup>>>();

                    foreach (OutputOnPanel outputOnPanel in effectedOutputs)
                    {
                        // Each output gets one stage per link group, rebuilt from scratch.
                        outputOnPanel.Output.StageCount = stageLinkGroups.Count;
                        outputOnPanel.Output.Stages.Clear();
                        outputOnPanel.Output.CreateMissingStages();

                        for (int stage = 0; stage < stageLinkGroups.Count; stage++)
                        {
                            // The group's first link supplies the stage options, because all
                            // members of the group have equal options.
                            FireGridMapLink link = stageLinkGroups[stage].Link;

                            FireOutputStage outputStage = outputOnPanel.Output.Stages[stage];
                            outputStage.Trigger = (int)FireOutputStage.TRIGGER.Zones;

                            // Only stage 0 carries the set's delay. Because Type C groups are
                            // sorted last, stage 0 is Type C only when every group is Type C, and
                            // that case is rejected if a delay is set.
                            if (stage == 0)
                            {
                                outputStage.Delay = output.OutputStageMode.Delay;
                                if (outputStage.Delay > 0)
                                {
                                    if (link.Stage.DependencyTypeC)
                                    {
                                        throw new Exception(string.Format(Properties.Resources.OutputHasDelayWithTypeC, output.Name));
                                    }
                                }
                            }

                            // RingFire250 panels take Continuous from StageRF, and all other panel
                            // types take it from Stage.
                            if (outputOnPanel.Panel.TypeID == (int)Lorletor.Panels.FireAll.FirePanel.PANELTYPE.RingFire250)
                            {
                                outputStage.Continuous = link.StageRF.Continuous;
                            }
                            else
                            {
                                outputStage.Continuous = link.Stage.Continuous;
                            }

                            outputStage.DependencyTypeC = link.Stage.DependencyTypeC;
                            outputStage.DoubleKnock = link.Stage.DoubleKnock;
                            outputStage.MCPOverride = link.Stage.MCPOverride;

                            if (!zgMode)// Don't do zg for each output stage
                            {
                                // Each link adds the zone of its input set, translated to this
                                // panel. A link whose InputNumber matches no input set is skipped
                                // without error.
                                foreach (FireGridMapLink linkForStage in stageLinkGroups[stage].Links)
                                {
                                    FireInputSet inputForLink = null;
                                    if (inputSetsMap.TryGetValue(linkForStage.InputNumber, out inputForLink))
                                    {
                                        // An input set that exists but has no devices cannot drive
                                        // an output, so the whole mapping fails.
                                        if (inputForLink.Devices.Count == 0)
                                        {
                                            throw new Exception(string.Format(Properties.Resources.OutputAssignedEmptyInputSet, output.Name, inputForLink.Name));
                                        }

                                        int rawAllocatedZone = FirePanel.sCalculateRawZone(outputOnPanel.Panel.ZoneBaseAddress, inputForLink.ZoneNumber);
                                        outputStage.Allocated.Add(
                                            new AllocatedEntry()
                                            {
                                                Zone = rawAllocatedZone
                                            }
                                        );
                                    }
                                }
                            }
                            else
                            {
                                Dictionary<int, List<FireZoneGroup>> foundZgsForPanel = null;
                                List<FireZoneGroup> foundZgs = null;
                                // The zone groups are built only for the first output seen on this
                                // panel at this stage number. Later outputs fall through and reuse
                                // the cached foundZgs.
                                if (!zgsForPanel.TryGetValue(outputOnPanel.Panel.Address, out foundZgsForPanel) || !foundZgsForPanel.TryGetValue(outputStage.Number, out foundZgs))
                                {
                                    List<AllocatedEntry> allocatedForStage = new List<AllocatedEntry>();

                                    // Gathers one entry for every affected panel to which the
                                    // input set applies, tagged with that panel's address, so a
                                    // zone group can span zones on several panels.
                                    for (int linkNumber = 0; linkNumber < stageLinkGroups[stage].Links.Count; linkNumber++)
                                    {
                                        FireGridMapLink linkForStage = stageLinkGroups[stage].Links[linkNumber];

                                        FireInputSet inputForLink = null;
                                        if (inputSetsMap.TryGetValue(linkForStage.InputNumber, out inputForLink))
                                        {
                                            if (inputForLink.Devices.Count == 0)
                                            {
                                                throw new Exception(string.Format(Properties.Resources.OutputAssignedEmptyInputSet, output.Name, inputForLink.Name));
                                            }

                                            foreach (FirePanel panel in effectedPanels.Where((r) => inputForLink.DoesApplyToPanel(r.Address)))
                                            {
                                                int rawAllocatedZone = FirePanel.sCalculateRawZone(panel.ZoneBaseAddress, inputForLink.ZoneNumber);
                                                allocatedForStage.Add(
                                                    new AllocatedEntry()
                                                    {
                                                        Panel = panel.Address,
                                                        Zone = rawAllocatedZone
                                                    }
                                                );
                                            }
                                            
                                        }
                                    }

                                    // The cache entries are created and stored before they are
                                    // filled, so the list filled below is the same one that later
                                    // outputs reuse.
                                    if (foundZgsForPanel == null)
                                    {
                                        zgsForPanel[outputOnPanel.Panel.Address] = foundZgsForPanel = new Dictionary<int, List<FireZoneGroup>>();
                                    }
                                    if (foundZgs == null)
                                    {
                                        foundZgsForPanel[outputStage.Number] = foundZgs = new List<FireZoneGroup>();
                                    }


                                    // A null allocingGroup means the next entry opens a fresh zone
                                    // group taken from this panel's queue.
                                    FireZoneGroup allocingGroup = null;
                                    Queue<int> availableZgNumbers = availableZGs[outputOnPanel.Panel.Address];

                                    // Entries are packed into groups that close at 32 entries, or
                                    // after every single entry when the stage is double knock. For
                                    // example, 70 entries without double knock give groups of 32,
                                    // 32 and 6; with double knock they give 70 groups, which then
                                    // fails the limit of 16 below.
                                    foreach (AllocatedEntry allocated in allocatedForStage)
                                    {
                                        if (allocingGroup == null)
                                        {
                                            // An empty queue, or a dequeued number that has no
                                            // matching group, means the panel has run out of zone
                                            // groups.
                                            if ((availableZgNumbers.Count == 0)
                                                || ((allocingGroup = outputOnPanel.Panel.ZoneGroups.FindGroup(availableZgNumbers.Dequeue())) == null))
                                            {
                                                throw new Exception(Properties.Resources.MapRequiresTooManyZoneGroups);
                                            }

                                            // A reused group is emptied and given a comment that
                                            // names the output set and the stage number.
                                            allocingGroup.Allocated.Clear();
                                            foundZgs.Add(allocingGroup);
                                            allocingGroup.Comment = string.Format(Properties.Resources.GridMapZoneGroupComment, output.Name, outputStage.Number);
                                        }

                                        allocingGroup.Allocated.Add(allocated);

                                        if (allocingGroup.Allocated.Count >= 32)
                                        {
                                            allocingGroup = null;// New group
                                        }
                                        else if (stageLinkGroups[stage].Link.Stage.DoubleKnock)
                                        {
                                            allocingGroup = null;// New group
                                        }
                                    }
                                }

                                // The stage's allocation lists zone group numbers, one entry per
                                // group, with no panel address.
                                foreach (FireZoneGroup zg in foundZgs)
                                {
                                    outputStage.Allocated.Add(
                                        new AllocatedEntry()
                                        {
                                            Zone = zg.Number
                                        }
                                    );
                                }
                            }

                            // After the stage is filled it must have between 1 and 16 entries, and
                            // a double-knock stage needs at least 2. In zone-group mode, a
                            // double-knock stage built from one group therefore fails.
                            if (outputStage.Allocated.Count > 16)
                            {
                                throw new Exception(string.Format(Properties.Resources.OutputHasTooManyAllocated, output.Name, outputStage.Allocated.Count));
                            }

                            if (outputStage.Allocated.Count == 0)
                            {
                                throw new Exception(string.Format(Properties.Resources.OutputHasTooFewAllocated, output.Name));
                            }

                            if (outputStage.DoubleKnock && outputStage.Allocated.Count < 2)
                            {
                                throw new Exception(string.Format(Properties.Resources.OutputHasTooFewAllocatedForDK, output.Name));
                            }
                        }

                    }
                }
            }

            /// <summary>
            /// Each device entry is resolved in turn: the panel by address, the device by loop and
            /// address, then the output by AddressSub. An entry fails silently at the first lookup
            /// that returns null. Each found output yields one result, in device order.
            /// </summary>
            private static List<OutputOnPanel> xGetOutputsFor(FireSite site, FireOutputSet output)
            {
                List<OutputOnPanel> results = new List<OutputOnPanel>();

                foreach (AllocatedEntry allocated in output.Devices)
                {
                    FirePanel panel = site.FindPanel(allocated.Panel);
                    if (panel != null)
                    {
                        FireDevice device = panel.FindDevice(allocated.Loop, allocated.Address);
                        if (device != null)
                        {
                            FireOutput foundOutput = device.FindOutput(allocated.AddressSub);
                            if (foundOutput != null)
                            {
                                results.Add(new OutputOnPanel { Output = foundOutput, Panel = panel });
                            }
                        }
                    }
                }

                return results;
            }

            private static List<InputOnPanel> xGetInputsFor(FireSite site, FireInputSet input)
            {
                List<InputOnPanel> results = new List<InputOnPanel>();

                foreach (AllocatedEntry allocated in input.Devices)
                {
                    FirePanel panel = site.FindPanel(allocated.Panel);
                    if (panel != null)
                    {
                        FireDevice device = panel.FindDevice(allocated.Loop, allocated.Address);
                        if (device != null)
                        {
                            foreach (FireInput foundInput in device.Inputs)
                            {
                                results.Add(new InputOnPanel { Input = foundInput, Panel = panel });
                            }
                        }
                    }
                }

                return results;
            }

        }

        /// <summary>
        /// One cell of the grid, linking an input set to an output set together with the stage
        /// options for that link. Stage applies on most panels, and StageRF supplies Continuous on
        /// RingFire250 panels and is compared when links are grouped.
        /// </summary>
        public class FireGridMapLink : Settings
        {
            public int InputNumber { get; set; }
            public int OutputNumber { get; set; }

            public FireOutputStage Stage { get; set; }
            public FireOutputStage StageRF { get; set; }


            public FireGridMapLink()
            {
                // -1 means the link is not yet tied to any numbered set. Because
                // xsCauseAndEffectZones matches on OutputNumber and looks up InputNumber, such a
                // link matches nothing.
                InputNumber = -1;
                OutputNumber = -1;
                Stage = new FireOutputStage();
                StageRF = new FireOutputStage();
            }


            /// <summary>
            /// Derived text for grid display; XmlIgnore keeps it out of serialization. Flags are
            /// added in a fixed order and joined with commas. For example, a link with DoubleKnock
            /// and MCPOverride set and both stages continuous yields the DK and MCPO texts joined
            /// with a comma.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public string GridDescription
            {
                get
                {
                    List<string> descriptionParts = new List<string>();

                    if (Stage.DoubleKnock)
                    {
                        descriptionParts.Add(Properties.Resources.DK);
                    }
                    if (Stage.DependencyTypeC)
                    {
                        descriptionParts.Add(Properties.Resources.TypeC);
                    }
                    if (!Stage.Continuous)
                    {
                        descriptionParts.Add(Properties.Resources.Puls);
                    }
                    if (Stage.MCPOverride)
                    {
                        descriptionParts.Add(Properties.Resources.MCPO);
                    }
                    // A non-continuous StageRF adds its own label, independent of Stage's flags.
                    if (!StageRF.Continuous)
                    {
                        descriptionParts.Add(Properties.Resources.SounderBeacon);
                    }

                    // When no flag applies, the Set text stands in, so the result is never empty.
                    if (descriptionParts.Count == 0)
                    {
                        descriptionParts.Add(Properties.Resources.Set);
                    }

                    return string.Join(",", descriptionParts);
                }
            }


            /// <summary>
            /// Compares only the stage options and ignores the input and output numbers. This is
            /// what allows links from different input sets to share one output stage in
            /// xsCauseAndEffectZones.
            /// </summary>
            public virtual bool HasSameStage(object obj)
            {
                FireGridMapLink other = obj as FireGridMapLink;
                if (other == null)
                {
                    return false;
                }

                if (!Stage.Equals(other.Stage)
                    || !StageRF.Equals(other.StageRF))
                {
                    return false;
                }

                return true;
            }

            protected override ISettings xNew()
            {
                return new FireGridMapLink();
            }

            /// <summary>
            /// Same pattern as the map's copy: base state first, then a cast check that throws,
            /// then each field. Both stages go through Settings.sSafeCopy.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                FireGridMapLink other = obj as FireGridMapLink;
                if (other == null)
                {
                    throw new InvalidCastException();
                }
                
                InputNumber = other.InputNumber;
                OutputNumber = other.OutputNumber;

                Stage = Settings.sSafeCopy(other.Stage);
                StageRF = Settings.sSafeCopy(other.StageRF);
            }

            /// <summary>
            /// object.Equals is used for the stages so that a null Stage or StageRF compares
            /// without throwing.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                {
                    return xRetNotEqual();
                }
                
                FireGridMapLink other = obj as FireGridMapLink;
                if (other == null)
                {
                    return xRetNotEqual();
                }

                if (!InputNumber.Equals(other.InputNumber)
                    || !OutputNumber.Equals(other.OutputNumber)
                    || !object.Equals(Stage, other.Stage)
                    || !object.Equals(StageRF, other.StageRF))
                {
                    return xRetNotEqual();
                }
                
                return true;
            }

            /// <summary>
            /// Settings.sSafeHash is applied to the stages, matching the null-tolerant stage
            /// comparison in xEquals.
            /// </summary>
            protected override int xHashCode()
            {
                int hashCode = base.xHashCode();
                hashCode = hashCode ^ InputNumber.GetHashCode();
                hashCode = hashCode ^ OutputNumber.GetHashCode();
                hashCode = hashCode ^ Settings.sSafeHash(Stage);
                hashCode = hashCode ^ Settings.sSafeHash(StageRF);
                return hashCode;
            }

            /// <summary>
            /// Yields base sub-settings and then whichever of Stage and StageRF are non-null.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings sub in base.xEnumerateSubSettings())
                {
                    yield return sub;
                }
                
                if (Stage != null)
                {
                    yield return Stage;
                }
                if (StageRF != null)
                {
                    yield return StageRF;
                }
            }
        }


        /// <summary>
        /// Base for data read from a panel. LoadFrom reports success as a bool, and subclasses
        /// share the string helper below.
        /// </summary>
        public abstract class FireAddiData
        {
            public abstract bool LoadFrom(FirePanel panel);

            /// <summary>
            /// Cuts a string at its first NUL character, as with fixed-size text fields. For
            /// example, "AB\0C" becomes "AB", and a string with no NUL comes back unchanged. A null
            /// argument throws at IndexOf.
            /// </summary>
            protected string xCapToNull(string orig)
            {
                int firstNull = orig.IndexOf('\0');
                if (firstNull >= 0)
                {
                    return orig.Substring(0, firstNull);
                }

                return orig;
            }
        }

        public partial class FireAddiDataT1T2 : FireAddiData
        {
            public int T1Secs { get; set; }
            public int T2Secs { get; set; }

            public bool FRE { get; set; }
            public bool FPE { get; set; }

            public bool AuxRelay { get; set; }
            public bool Sounder1 { get; set; }
            public bool Sounder2 { get; set; }

            public bool T1T2MCPOverride { get; set; }
            public bool T1T2Level1AckButton { get; set; }
        }

    }
}
