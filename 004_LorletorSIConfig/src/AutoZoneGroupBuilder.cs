/*
 * Converts the zone allocations of a panel's settings items into automatically built zone groups,
 * and back again. xBuildUnpackedItems collects each item's allocation as plain zones. BuildIfReq
 * passes these to xBuildZoneGroups, which reuses a group for a later item when all of the group's
 * zones remain in that item's set, splits leftover zones into groups of at most 32 and merges
 * groups past an item's limit. xApply then writes the groups into the panel's automatic zone-group
 * range and points the items at them. ResetAndUnpack reverses this by putting plain zones back on
 * the items and resetting that range.
 */
using Lorletor.SI.Config.Properties;
using Lorletor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorletor.SI.Config
{
    class AutoZoneGroupBuilder
    {
        /// <summary>
        /// Working state for one item during a build: UnpackedZones holds the zones not yet covered
        /// by a group and shrinks as groups are connected, while ZoneGroups records the suggested
        /// groups the item will reference.
        /// </summary>
        class UnpackedAutoZGItem
        {
            public SISettings.IRequireAutoZGBuild Item { get; private set; }
            public SettingsList<SISettings.AllocatedEntry> UnpackedZones { get; private set; }
            public List<SuggestedZoneGroup> ZoneGroups { get; private set; }

            public UnpackedAutoZGItem (SISettings.IRequireAutoZGBuild item, IEnumerable<SISettings.AllocatedEntry> unpackedZones)
            {
                Item = item;
                // Snapshotted once so ResetToOrig can rebuild the working list, letting each build
                // start from the item's full zone set whatever an earlier pass removed.
                mOrigUnpackedZones = unpackedZones.ToArray ();

                UnpackedZones = new SettingsList<SISettings.AllocatedEntry> (mOrigUnpackedZones);
                ZoneGroups = new List<SuggestedZoneGroup> ();
            }

            public void ResetToOrig ()
            {
                UnpackedZones = new SettingsList<SISettings.AllocatedEntry> (mOrigUnpackedZones);
                ZoneGroups.Clear ();
            }

            readonly SISettings.AllocatedEntry[] mOrigUnpackedZones;
        }

        /// <summary>
        /// Candidate zone group linked many-to-many with items: AssociatedItems lists every item
        /// that will reference it, and xConnect and xDisconnect keep both sides of the link in
        /// step.
        /// </summary>
        class SuggestedZoneGroup
        {
            public List<UnpackedAutoZGItem> AssociatedItems { get; private set; }
            public SettingsList<SISettings.AllocatedEntry> UnpackedZones { get; private set; }

            public SuggestedZoneGroup ()
            {
                AssociatedItems = new List<UnpackedAutoZGItem> ();
                UnpackedZones = new SettingsList<SISettings.AllocatedEntry> ();
            }

            /// <summary>
            /// Drops entries that Distinct's default equality treats as repeats, so a group does
            /// not list the same zone twice.
            /// </summary>
            public void RemoveRepeatedUnpackedZones ()
            {
                UnpackedZones = new SettingsList<SISettings.AllocatedEntry> (UnpackedZones.Distinct ());
            }
        }

        readonly SISettings.FireSite mSiteSettings;
        readonly SISettings.FirePanel mPanelSettings;

        public AutoZoneGroupBuilder (SISettings.FireSite site, SISettings.FirePanel settings)
        {
            mSiteSettings = site;
            mPanelSettings = settings;
        }

        /// <summary>
        /// Works on every automatic item, and on manual items pointing into the automatic range
        /// when allowManualUpgradeIfReq is set, then resets every zone group in that range; a later
        /// BuildIfReq regroups them.
        /// </summary>
        public void ResetAndUnpack (Panels.Common.Panel panel, bool allowManualUpgradeIfReq)
        {
            if (mPanelSettings.IsAutomaticZoneGroupMode (mSiteSettings, panel) == false)
                    return;

            // Forced so that a list is returned even when no item is unpacked yet.
            var items = xBuildUnpackedItems (true, allowManualUpgradeIfReq);
            foreach (var item in items)
            {
                // The allocation becomes plain zones and the four flags mark the item unpacked and
                // automatic, which also switches the included manual items to automatic mode.
                item.Item.Allocated.Clear ();
                item.Item.Allocated.AddRange (item.UnpackedZones);
                item.Item.AreAutomaticZoneGroupsUnpacked = true;
                item.Item.HasUserChosenAutoZGMode = true;
                item.Item.IsUsingAutomaticZoneGroups = true;
                item.Item.LastChosenZGWasAutoZGMode = true;
            }

            // Inclusive range; the groups the items referenced are reset because the items now
            // hold the zones directly.
            for (int sgn = mPanelSettings.AutomaticZoneGroupsStart; sgn <= mPanelSettings.AutomaticZoneGroupsEnd; sgn++)
            {
                var sg = mPanelSettings.ZoneGroups.FindGroup (sgn);
                sg.ResetToDefault (true); ;
            }

            mPanelSettings.CreateAllMissingIDs ();
        }

        /// <summary>
        /// Rebuilds only when some automatic item is still unpacked, unless force is set; otherwise
        /// the settings are left untouched.
        /// </summary>
        public void BuildIfReq (Panels.Common.Panel panel, bool force)
        {
            if (mPanelSettings.IsAutomaticZoneGroupMode (mSiteSettings, panel) == false)
                return;

            var unpackedItems = xBuildUnpackedItems (force, false);
            if (unpackedItems == null)
                return;

            // Runs before grouping and applying, both of which may call xGenerateName, which
            // follows SettingsParent links.
            mPanelSettings.BuildParentTree ();

            var groups = xBuildZoneGroups (unpackedItems);
            xApply (unpackedItems, groups);
        }

        /// <summary>
        /// True when at least one item in automatic mode holds plain zones rather than group
        /// references.
        /// </summary>
        public bool AreAnyUnpacked ()
        {
            return xBuildUnpackedItems (false, false) != null;
        }

        /// <summary>
        /// Returns null when no collected item is unpacked and force is false, which callers read
        /// as nothing to build. Automatic items are always collected; manual ones only when
        /// includeManualUsingAutoRange is set and one of their entries lies in the automatic range.
        /// </summary>
        List<UnpackedAutoZGItem> xBuildUnpackedItems (bool force, bool includeManualUsingAutoRange)
        {
            var items = new List<UnpackedAutoZGItem> ();

            bool hasUnpacked = false;
            foreach (var subSettings in mPanelSettings.GetAllSubSettings ())
            {
                var item = subSettings as SISettings.IRequireAutoZGBuild;
                if (item == null)
                    continue;

                if (item.IsUsingAutomaticZoneGroups == false)
                {
                    if (includeManualUsingAutoRange == false)
                        continue;

                    // Example: with a range of 100 to 131, a manual item allocating 5 and 120 is
                    // included, while one allocating only 5 is skipped.
                    if (item.Allocated.Any (r => r.Zone >= mPanelSettings.AutomaticZoneGroupsStart && r.Zone <= mPanelSettings.AutomaticZoneGroupsEnd) == false)
                        continue;
                }

                IEnumerable<SISettings.AllocatedEntry> unpackedZones;
                // Packed items still reference zone groups, so these are expanded into their
                // zones; unpacked items already hold zones and are copied as they are.
                if (item.AreAutomaticZoneGroupsUnpacked == false)
                {
                    unpackedZones = mPanelSettings.UnpackZoneGroupsToZones (item.Allocated);
                }
                else
                {
                    hasUnpacked = true;
                    unpackedZones = item.Allocated.ToArray ();
                }

                items.Add (new UnpackedAutoZGItem (item, unpackedZones));
            }

            if (hasUnpacked == false && force == false)
                return null;

            return items;
        }

        /// <summary>
        /// Items are taken smallest first so groups made for small zone sets can be reused whole by
        /// larger items. Example: A holds zones {1,2} and B holds {1,2,3}; A creates group G1
        /// {1,2}; B matches G1, is connected to it and keeps only {3}, which becomes new group G2.
        /// </summary>
        List<SuggestedZoneGroup> xBuildZoneGroups (IEnumerable<UnpackedAutoZGItem> items)
        {
            var zoneGroups = new List<SuggestedZoneGroup> ();
            // Clears groups and removals left by an earlier pass over the same items.
            foreach (var item in items)
                item.ResetToOrig ();

            foreach (var orderedItem in items.OrderBy (r => r.UnpackedZones.Count))
            {
                // Try and find a group that is already using all of these zones.
                foreach (var zg in zoneGroups)
                {

                    // Checked against the zones the item still has left, so once a group's zones
                    // are removed, a later group overlapping them no longer matches.
                    if (xZGHasAllIn (zg, orderedItem) == false)
                        continue;

                    xConnect (zg, orderedItem, true);
                }

                // Is there anything left to work on?
                while (orderedItem.UnpackedZones.Count > 0)
                {
                    // Create the suggested zone group.
                    var zg = new SuggestedZoneGroup ();
                    // A suggested group holds at most 32 zones; an item with 70 remaining zones
                    // yields groups of 32, 32 and 6.
                    zg.UnpackedZones.AddRange (orderedItem.UnpackedZones.Take (32));
                    int takenCount = zg.UnpackedZones.Count;
                    zg.RemoveRepeatedUnpackedZones ();
                    // The count before de-duplication is what gets removed, so the whole taken
                    // run leaves the item even when repeats were dropped from the group.
                    orderedItem.UnpackedZones.RemoveRange (0, takenCount);
                    // False because RemoveRange above has already taken these zones off the item.
                    xConnect (zg, orderedItem, false);
                    zoneGroups.Add (zg);
                }
            }

            // Items referencing more groups than MaxAllocation get their two smallest groups
            // merged repeatedly until they fit. Example: a limit of 2 with groups of 3, 5 and 10
            // zones leaves a merged group of 8 and the group of 10.
            foreach (var item in items.Where (r => r.ZoneGroups.Count > r.Item.MaxAllocation))
            {
                while (item.ZoneGroups.Count > item.Item.MaxAllocation)
                {
                    var sortedZGs = item.ZoneGroups.OrderBy (r => r.UnpackedZones.Count).ToArray ();
                    // With fewer than two groups nothing can be merged, so the limit cannot be
                    // met.
                    if (sortedZGs.Length < 2)
                        throw new Exception (String.Format (Properties.Resources.AllocationListTooLarge, xGenerateName (item.Item)));

                    var newGroup = new SuggestedZoneGroup ();

                    newGroup.UnpackedZones.AddRange (SettingsCollection.sCopyRange (sortedZGs[0].UnpackedZones));
                    newGroup.UnpackedZones.AddRange (SettingsCollection.sCopyRange (sortedZGs[1].UnpackedZones));
                    newGroup.RemoveRepeatedUnpackedZones ();

                    // Remove all the old groups
                    xDisconnect (sortedZGs[0], item);
                    xDisconnect (sortedZGs[1], item);

                    // Connect new group only
                    xConnect (newGroup, item, false);
                    zoneGroups.Add (newGroup);

                    // An old group is dropped only when no other item still references it; those
                    // items keep the unmerged version.
                    if (sortedZGs[0].AssociatedItems.Count == 0)
                        zoneGroups.Remove (sortedZGs[0]);
                    if (sortedZGs[1].AssociatedItems.Count == 0)
                        zoneGroups.Remove (sortedZGs[1]);

                    // The merged group is checked against the same 32-zone cap used when
                    // splitting, and exceeding it ends the build with an error naming the item.
                    if (newGroup.UnpackedZones.Count > 32)
                        throw new Exception (String.Format (Properties.Resources.AllocationListTooLarge, xGenerateName (item.Item)));
                }
            }

            return zoneGroups;
        }

        /// <summary>
        /// Assigns the groups to consecutive panel zone-group numbers from AutomaticZoneGroupsStart
        /// and replaces each affected item's allocation with references to those numbers.
        /// </summary>
        void xApply (IEnumerable<UnpackedAutoZGItem> items, List<SuggestedZoneGroup> zoneGroups)
        {
            // Size of the inclusive range, floored at zero when End is below Start; for example,
            // Start 100 and End 131 give 32.
            int maxPossible = Math.Max (0, mPanelSettings.AutomaticZoneGroupsEnd - mPanelSettings.AutomaticZoneGroupsStart + 1);
            if (zoneGroups.Count > maxPossible)
                throw new Exception (String.Format (Properties.Resources.NotEnoughZoneGroupsForAutomatic, zoneGroups.Count, maxPossible));

            // As a safety measure all panel related stuff is created here.
            if (mPanelSettings.ZoneGroups == null)
            {
                // Created and filled when absent, since the loops below call FindGroup on it.
                mPanelSettings.ZoneGroups = new SISettings.FireZoneGroups ();
                mPanelSettings.ZoneGroups.CreateMissingGroups ();
            }

            // Cleared first because each item gets one entry added back per group below.
            foreach (var item in items)
                item.Item.Allocated.Clear ();

            {
            int sgi = mPanelSettings.AutomaticZoneGroupsStart;
                foreach (var zg in zoneGroups)
                {
                    var sg = mPanelSettings.ZoneGroups.FindGroup (sgi);
                    sg.Allocated.Clear ();
                    sg.Allocated.AddRange (zg.UnpackedZones);
                    // The comment names every item using the group, each wrapped by the
                    // SquareBrackets format and separated by spaces.
                    sg.Comment = String.Format (
                        Properties.Resources.AutoZoneGroupCommentMsg,
                        String.Join (" ", zg.AssociatedItems.Select (r => String.Format (Properties.Resources.SquareBrackets, xGenerateName (r.Item))).ToArray ()));

                    foreach (var item in zg.AssociatedItems)
                    {
                        item.Item.Allocated.Add (new SISettings.AllocatedEntry () { Zone = sgi });
                        // Marks the item as packed again, so AreAnyUnpacked and an unforced
                        // BuildIfReq no longer count it.
                        item.Item.AreAutomaticZoneGroupsUnpacked = false;
                    }

                    sgi++;
                }

                // Numbers left over in the range are reset and labelled unused, so no groups from
                // an earlier build remain there.
                for (; sgi <= mPanelSettings.AutomaticZoneGroupsEnd; sgi++)
                {
                    var sg = mPanelSettings.ZoneGroups.FindGroup (sgi);
                    sg.ResetToDefault (false);
                    sg.Comment = Properties.Resources.AutoZoneGroupCommentNotUsed;
                }

                mPanelSettings.CreateAllMissingIDs ();
            }
        }

        /// <summary>
        /// Compares with Equals against the item's remaining zones; a group with no zones trivially
        /// matches.
        /// </summary>
        bool xZGHasAllIn (SuggestedZoneGroup zg, UnpackedAutoZGItem item)
        {
            foreach (var zge in zg.UnpackedZones)
            {
                if (item.UnpackedZones.Any (r => r.Equals (zge)) == false)
                    return false;
            }

            return true;
        }


        void xDisconnect (SuggestedZoneGroup zg, UnpackedAutoZGItem item)
        {
            zg.AssociatedItems.Remove (item);
            item.ZoneGroups.Remove (zg);
        }

        /// <summary>
        /// Links both sides; with removeItemsUnpacked the group's zones also leave the item's
        /// remaining list, which is how reusing an existing group shrinks the work left for the
        /// item.
        /// </summary>
        void xConnect (SuggestedZoneGroup zg, UnpackedAutoZGItem item, bool removeItemsUnpacked)
        {
            zg.AssociatedItems.Add (item);
            item.ZoneGroups.Add (zg);

            if (removeItemsUnpacked)
            {
                foreach (var allocated in zg.UnpackedZones)
                    item.UnpackedZones.Remove (allocated);
            }
        }

        /// <summary>
        /// Walks from the item up the SettingsParent chain, keeping the nearest object of each
        /// kind, then builds a loop and address label extended by output and stage or by input when
        /// present, falling back to a panel output label and then to the item's own ToString.
        /// </summary>
        string xGenerateName (SISettings.IRequireAutoZGBuild item)
        {
            ISettings settings = item as ISettings;

            SISettings.FireDevice device = null;
            SISettings.FireOutput dOutput = null;
            SISettings.FireOutputStage dOutputStage = null;
            SISettings.FireInput dInput = null;
            SISettings.FireLoop dLoop = null;
            SISettings.FirePanelOutput pOutput = null;

            while (settings != null)
            {
                if (device == null)
                    device = settings as SISettings.FireDevice;
                if (dOutput == null)
                    dOutput = settings as SISettings.FireOutput;
                if (dOutputStage == null)
                    dOutputStage = settings as SISettings.FireOutputStage;
                if (dInput == null)
                    dInput = settings as SISettings.FireInput;
                if (dLoop == null)
                    dLoop = settings as SISettings.FireLoop;
                if (pOutput == null)
                    pOutput = settings as SISettings.FirePanelOutput;

                settings = settings.SettingsParent;
            }

            if (dLoop != null && device != null)
            {
                // Both output and stage are needed for the four-part form; spaces are removed from
                // the format templates so the parts join without gaps.
                if (dOutput != null && dOutputStage != null)
                    return String.Format (Properties.Resources.TextSlashTextSlashTextSlashText.Replace (" ", ""),
                        String.Format (Properties.Resources.LNumber, dLoop.Number),
                        String.Format (Properties.Resources.AdrNumber, device.Address),
                        String.Format (Properties.Resources.OptNumber, dOutput.Number),
                        String.Format (Properties.Resources.StgNumber, dOutputStage.Number));
                if (dInput != null)
                    return String.Format (Properties.Resources.TextSlashTextSlashText.Replace (" ", ""), String.Format (Properties.Resources.LNumber, dLoop.Number), String.Format (Properties.Resources.AdrNumber, device.Address), String.Format (Properties.Resources.IptNumber, dInput.Number));
                return String.Format (Properties.Resources.TextSlashText.Replace (" ", ""), String.Format (Properties.Resources.LNumber, dLoop.Number), String.Format (Properties.Resources.AdrNumber, device.Address));
            }

            if (pOutput != null)
                return String.Format (Properties.Resources.POptText, pOutput.ToString ());

            return item.ToString ();
        }
    }
}
