/*
 * Applies a site's grid map, which is a list of links between numbered input sets and output sets,
 * to the site's panels, and keeps those links in line with the sets that exist. sApplyMap works on
 * a copy of the site and runs four steps in a fixed order: zones, then input modes, then zone
 * groups, then cause-and-effect zones. The zone-group step hands its flag and per-panel group
 * queues to the cause-and-effect step. Only when every step completes is the copy copied back into
 * the site. Any error message is kept in BuildErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public partial class FireGridMap : SettingsIdentifiable
        {
            /// <summary>
            /// When false, sApplyMap returns at once and leaves the site and BuildErrorMsg
            /// untouched.
            /// </summary>
            public Boolean Enabled { get; set; }
            public SettingsList<FireGridMapLink> Links { get; set; }
            [XmlIgnore()]
            public String BuildErrorMsg { get; set; }
            [XmlIgnore()]
            public Boolean HasBuildError
            {
                // Reports an error whenever BuildErrorMsg holds any text; both null and empty
                // count as no error.
                get
                {
                    return !String.IsNullOrEmpty(BuildErrorMsg);
                }

                set
                {
                    if (value)
                    {
                        BuildErrorMsg = null;
                    }
                    else if (BuildErrorMsg == null)
                    {
                        BuildErrorMsg = String.Empty;
                    }
                }
            }

            public FireGridMapLink FindLink(int input, int output)
            {
                // Returns the first link that matches both numbers, so a duplicate pair yields
                // only the earlier entry; returns null when there is no match.
                return Links.FirstOrDefault(r => r.InputNumber == input && r.OutputNumber == output);
            }

            /// <summary>
            /// Remove all site inputs and outputs from the grid map that no longer exist.
            /// </summary>
            public void CleanupLinks(FireInputSets inputs, FireOutputSets outputs)
            {
                // Loops over an array snapshot so that removing from Links inside the loop does
                // not break the enumeration.
                foreach (FireGridMapLink link in Links.ToArray())
                {
                    // A link is dropped when either its input number or its output number is
                    // missing from the given sets. For example, input 3 with output 7 goes when
                    // output set 7 has been deleted.
                    if (!inputs.Sets.Any(r => r.Number.Equals(link.InputNumber)) ||
                        !outputs.Sets.Any(r => r.Number.Equals(link.OutputNumber)))
                    {
                        Links.Remove(link);
                    }
                }
            }

            /// <summary>
            /// Link the specified output to every input, using the given link as a template.
            /// </summary>
            public void AddLinkToAllInputs(FireInputSets inputs, FireOutputSet output, FireGridMapLink link)
            {
                // Clears this output's existing links first, so calling this again does not pile
                // up duplicate links for the same pair.
                DeleteLinksToAllInputs(output);

                foreach (FireInputSet input in inputs.Sets)
                {
                    // Each input set gets its own copy of the template, and the copy's numbers are
                    // then overwritten. With no input sets, the output is left with no links at
                    // all.
                    FireGridMapLink newlink = Settings.sSafeCopy(link);
                    newlink.InputNumber = input.Number;
                    newlink.OutputNumber = output.Number;
                    Links.Add(newlink);
                }
            }

            /// <summary>
            /// Delete all grid map links which use the given output number.
            /// </summary>
            public void DeleteLinksToAllInputs(FireOutputSet output)
            {
                foreach (FireGridMapLink link in Links.ToArray())
                {
                    if (link.OutputNumber == output.Number)
                    {
                        Links.Remove(link);
                    }
                }
            }

            /// <summary>
            /// Get all grid map links which use the given output number.
            /// </summary>
            public IEnumerable<FireGridMapLink> GetLinksToOutput(FireOutputSet output)
            {
                // Materialised as an array, so the result is a snapshot that later changes to
                // Links do not affect.
                return Links.Where(r => r.OutputNumber == output.Number).ToArray();
            }

            /// <summary>
            /// Get all grid map links which use the given input number.
            /// </summary>
            public IEnumerable<FireGridMapLink> GetLinksToInput(FireInputSet input)
            {
                // Materialised as an array, like GetLinksToOutput.
                return Links.Where(r => r.InputNumber == input.Number).ToArray();
            }

            public FireGridMap()
            {
                Enabled = false;
                Links = new SettingsList<FireGridMapLink>();
            }

            /// <summary>
            /// Attempt to apply the site's grid map to the site.
            /// Returns FALSE if there are logical errors with the grid map relative to the inputs/outputs.
            /// </summary>
            public static Boolean sApplyMapIfPos(FireSite site)
            {
                // Wraps sApplyMap for callers that want a flag instead of an exception. Errors
                // raised inside sApplyMap's steps still leave their message in BuildErrorMsg.
                try
                {
                    sApplyMap(site);
                    return true;
                }

                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Attempt to apply the site's grid map to the site. 
            /// Will throw an exception if there are logical errors with the grid map relative to the inputs/outputs.
            /// </summary>
            public static void sApplyMap(FireSite site)
            {
                if (!site.GridMap.Enabled)
                {
                    return;
                }

                try
                {
                    // All steps change this copy, and site.CopyFrom is reached only when all four
                    // have finished without throwing.
                    FireSite copy = Settings.sSafeCopy(site);
                    FirePanel[] effectedPanels = copy.GetPanelsEffectedByGridMap().ToArray();
                    Dictionary<Int32, Queue<Int32>> availableZGs = null;

                    // The order matters: the zone-group step resets and allocates groups, and its
                    // outputs feed the cause-and-effect step that follows.
                    xsApplyZones(copy, effectedPanels);
                    xsApplyInputs(copy, effectedPanels);
                    Boolean apply_zg = xsApplyZoneGroups(copy, effectedPanels, out availableZGs);
                    xsCauseAndEffectZones(copy, effectedPanels, availableZGs, apply_zg);

                    site.CopyFrom(copy);
                    // A successful apply clears any earlier error, which makes HasBuildError
                    // false.
                    site.GridMap.BuildErrorMsg = null;
                }

                catch (Exception ex)
                {
                    // Keeps the message for the UI. The bare throw rethrows while keeping the
                    // original stack trace.
                    site.GridMap.BuildErrorMsg = ex.Message;
                    throw;
                }
            }

            private static void xsApplyZones(FireSite site, FirePanel[] effectedPanels)
            {
                // Built once before any zones are added here, so zones created later in this
                // method are not in this lookup.
                SortedList<Int32, List<FireZone>> relatedZones = site.GenerateCombinedRelatedZones(false, null);
                Int32 minZone = 0;
                Int32 maxZone = 0;

                // The site must have a common zone range across its panels. Without one, no input
                // set can be placed, so the whole apply fails.
                if (!site.FindOverlappingZoneRange(ref minZone, ref maxZone))
                {
                    throw new Exception(Properties.Resources.ZoneOverlapInvalidMsg);
                }

                foreach (FireInputSet input in site.InputSets.Sets)
                {
                    // Each input set's zone must fall inside that range and must not be zero. For
                    // example, with a range of 1 to 64, zones 0 and 65 are both rejected.
                    if (input.ZoneNumber < minZone || input.ZoneNumber > maxZone || input.ZoneNumber == 0)
                    {
                        throw new Exception(String.Format(Properties.Resources.InputSetInvalid, input.Name));
                    }

                    // Renames every related zone that shares this site zone number to the input
                    // set's name.
                    if (input.SetZoneName)
                    {
                        List<FireZone> zones = null;

                        if (relatedZones.TryGetValue(input.ZoneNumber, out zones))
                        {
                            foreach (FireZone zone in zones)
                            {
                                zone.Text = input.Name;
                            }
                        }
                    }

                    foreach (AllocatedEntry entry in input.Devices)
                    {
                        FirePanel panel = site.FindPanel(entry.Panel);

                        // Device entries whose panel or device cannot be found are skipped
                        // silently rather than treated as errors.
                        if (panel == null)
                        {
                            continue;
                        }

                        FireDevice device = panel.FindDevice(entry.Loop, entry.Address);

                        if (device == null)
                        {
                            continue;
                        }

                        // Converts the site zone number into the panel's own zone number using the
                        // panel's zone base address.
                        Int32 rawZone = FirePanel.sCalculateRawZone(panel.ZoneBaseAddress, input.ZoneNumber);
                        device.ZoneNumber = rawZone;

                        // A non-positive raw zone means the site zone cannot be expressed on this
                        // panel, and the input set is reported as invalid.
                        if (rawZone <= 0)
                        {
                            throw new Exception(String.Format(Properties.Resources.InputSetInvalid, input.Name));
                        }

                        FireZone panelZone = panel.FindZone(rawZone);

                        // Creates the panel zone when it is missing. Its text comes from the input
                        // set's name when SetZoneName is set. Otherwise it takes the first related
                        // zone's text, and failing that, a formatted default that uses the site
                        // zone number.
                        if (panelZone == null)
                        {
                            panelZone = new FireZone();
                            panelZone.CreateAllNewIDs();
                            panelZone.Number = rawZone;

                            if (input.SetZoneName)
                            {
                                panelZone.Text = input.Name;
                            }
                            else
                            {
                                List<FireZone> existing = null;
                                relatedZones.TryGetValue(input.ZoneNumber, out existing);

                                if (existing != null && existing.Count > 0)
                                {
                                    panelZone.Text = existing[0].Text;
                                }
                                else
                                {
                                    panelZone.Text = String.Format(Properties.Resources.ZoneNumber, input.ZoneNumber);
                                }
                            }

                            panel.Zones.Add(panelZone);
                        }

                        FireLoop loop = panel.FindLoop(entry.Loop);

                        // Registers the raw zone on the device's loop too, but only when the loop
                        // exists and does not already list it.
                        if (loop != null && loop.FindZone(rawZone) == null)
                        {
                            FireLoopZone loopZone = new FireLoopZone();
                            loopZone.CreateAllNewIDs();
                            loopZone.Number = rawZone;
                            loop.Zones.Add(loopZone);
                        }
                    }
                }
            }

            private static void xsApplyInputs(FireSite site, FirePanel[] effectedPanels)
            {
                foreach (FireInputSet inputSet in site.InputSets.Sets)
                {
                    // For each input set, copies its day/night, non-latching and trigger settings
                    // onto every matching panel input. An input set with no matching inputs
                    // changes nothing.
                    List<InputOnPanel> inputs = xGetInputsFor(site, inputSet);

                    if (inputs.Count == 0)
                    {
                        continue;
                    }

                    foreach (InputOnPanel item in inputs)
                    {
                        item.Input.DayNight = inputSet.InputMode.DayNight;
                        item.Input.NonLatching = inputSet.InputMode.NonLatching;
                        item.Input.Trigger = inputSet.InputMode.Trigger;
                    }
                }
            }

            private static Boolean xsApplyZoneGroups(FireSite site, FirePanel[] effectedPanels, out Dictionary<Int32, Queue<Int32>> availableZGs)
            {
                // Resets the zone groups on the affected panels before deciding whether they are
                // needed, so groups from an earlier apply do not remain.
                foreach (FirePanel panel in effectedPanels)
                {
                    panel.ZoneGroups.ResetAllToDefault(true);
                }

                Boolean useZoneGroups = false;

                foreach (FirePanel panel in effectedPanels)
                {
                    // Zone groups are needed when any affected panel has a zone base address other
                    // than 1.
                    if (panel.ZoneBaseAddress != 1)
                    {
                        useZoneGroups = true;
                        break;
                    }
                }

                // Zone groups are also needed when any output set has more than 16 links. For
                // example, an output linked to 17 inputs gives 17 > 16, which switches zone groups
                // on.
                if (site.OutputSets.Sets.Any(output => site.GridMap.Links.Count(r => r.OutputNumber == output.Number) > 16))
                {
                    useZoneGroups = true;
                }

                if (useZoneGroups)
                {
                    foreach (FirePanel panel in effectedPanels)
                    {
                        Lorletor.Panels.FireAll.FirePanel panelType = Lorletor.Panels.Common.Panel.sLoadPanel(typeof(Lorletor.Panels.FireAll.FirePanel), panel.TypeID, Lorletor.Devices.Common.Device.FAILACTION.ReturnNull) as Lorletor.Panels.FireAll.FirePanel;

                        // Every affected panel must then load as a panel type that may support
                        // zone groups. The first one that does not fails the whole apply, with its
                        // address and text in the message.
                        if (panelType == null || !panelType.MaySupportZoneGroups)
                        {
                            throw new Exception(String.Format(Properties.Resources.MapRequiresZoneGroupSupport, panel.Address, panel.Text));
                        }
                    }

                    availableZGs = new Dictionary<Int32, Queue<Int32>>();

                    // Gives each affected panel, keyed by address, its own queue of group numbers
                    // 1 to 250 in ascending order, to be taken from the front. A repeated address
                    // would replace the earlier queue.
                    foreach (FirePanel panel in effectedPanels.OrderBy(r => r.Address))
                    {
                        Queue<Int32> groups = new Queue<Int32>();
                        availableZGs[panel.Address] = groups;

                        for (Int32 i = 1; i <= 250; i++)
                        {
                            groups.Enqueue(i);
                        }
                    }
                }
                else
                {
                    availableZGs = null;
                }

                // The same flag goes to the cause-and-effect step, and availableZGs is null
                // whenever the flag is false.
                return useZoneGroups;
            }
        }
    }
}
