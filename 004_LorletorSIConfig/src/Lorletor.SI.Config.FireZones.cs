/*
 * Implements copy, equality and hashing for fire output stages, and models zone groups: a
 * FireZoneGroups container holds numbered FireZoneGroup entries, each with a comment and a list of
 * allocated entries. CreateMissingGroups fills numbers 1 to 250 with default groups.
 * ResetToDefault defines that default as a single allocated entry whose Zone equals the group's
 * own Number. As in the other settings classes, xCopyFrom, xEquals and xHashCode first defer to
 * the base and then handle their own fields, and sub-setting lists are yielded after the base
 * sub-settings.
 */
namespace Lorletor.SI.Config
{
    using Lorletor.Utils;
    using System;
    using System.Collections.Generic;

    public partial class SISettings : SettingsIdentifiable
    {
        public partial class FireOutputStage : Settings, SISettings.IRequireAutoZGBuild
        {
            /// <summary>
            /// Each value is a separate bit, so triggers can be combined. AnyZoneGroup2Devices is
            /// Global | Zones, numerically 9.
            /// </summary>
            public enum TRIGGER
            {
                Zones = 1,
                Panels = 2,
                Devices = 4,
                Global = 8,
                AnyZoneGroup2Devices = (8 | 1)
            }
            /// <summary>
            /// Copies every stage field, including the four automatic zone group flags. Allocated
            /// goes through sSafeCopy and the rest are plain assignments. InvalidCastException is
            /// thrown after the base copy when the source is not a FireOutputStage.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireOutputStage src = obj as FireOutputStage;
                if (src == null)
                    throw new InvalidCastException();
                Trigger = src.Trigger;
                Continuous = src.Continuous;
                DoubleKnock = src.DoubleKnock;
                Delay = src.Delay;
                MCPOverride = src.MCPOverride;
                DependencyTypeC = src.DependencyTypeC;
                Number = src.Number;
                PulsingOffDuration = src.PulsingOffDuration;
                PulsingOnDuration = src.PulsingOnDuration;
                Allocated = sSafeCopy(src.Allocated);
                HasUserChosenAutoZGMode = src.HasUserChosenAutoZGMode;
                LastChosenZGWasAutoZGMode = src.LastChosenZGWasAutoZGMode;
                IsUsingAutomaticZoneGroups = src.IsUsingAutomaticZoneGroups;
                AreAutomaticZoneGroupsUnpacked = src.AreAutomaticZoneGroupsUnpacked;
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireOutputStage src = obj as FireOutputStage;
                if (src == null)
                    return xRetNotEqual();
                if (!Trigger.Equals(src.Trigger))
                    return xRetNotEqual();
                if (!Continuous.Equals(src.Continuous))
                    return xRetNotEqual();
                if (!DoubleKnock.Equals(src.DoubleKnock))
                    return xRetNotEqual();
                if (!Delay.Equals(src.Delay))
                    return xRetNotEqual();
                if (!MCPOverride.Equals(src.MCPOverride))
                    return xRetNotEqual();
                if (!DependencyTypeC.Equals(src.DependencyTypeC))
                    return xRetNotEqual();
                if (!Number.Equals(src.Number))
                    return xRetNotEqual();
                if (!PulsingOffDuration.Equals(src.PulsingOffDuration))
                    return xRetNotEqual();
                if (!PulsingOnDuration.Equals(src.PulsingOnDuration))
                    return xRetNotEqual();
                if (!HasUserChosenAutoZGMode.Equals(src.HasUserChosenAutoZGMode))
                    return xRetNotEqual();
                if (!LastChosenZGWasAutoZGMode.Equals(src.LastChosenZGWasAutoZGMode))
                    return xRetNotEqual();
                if (!IsUsingAutomaticZoneGroups.Equals(src.IsUsingAutomaticZoneGroups))
                    return xRetNotEqual();
                if (!AreAutomaticZoneGroupsUnpacked.Equals(src.AreAutomaticZoneGroupsUnpacked))
                    return xRetNotEqual();
                // Allocated is compared last, through Collections.AllEquals, after all thirteen
                // scalar fields.
                return Collections.AllEquals<AllocatedEntry>(Allocated, src.Allocated) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                // Every field xEquals compares is folded in, which keeps equal stages hashing
                // equal. The order of the XORs does not affect the result.
                int hash = base.xHashCode();
                hash ^= Trigger.GetHashCode();
                hash ^= Continuous.GetHashCode();
                hash ^= DoubleKnock.GetHashCode();
                hash ^= Delay.GetHashCode();
                hash ^= MCPOverride.GetHashCode();
                hash ^= DependencyTypeC.GetHashCode();
                hash ^= Collections.GetHashCode<AllocatedEntry>(Allocated);
                hash ^= Number.GetHashCode();
                hash ^= PulsingOffDuration.GetHashCode();
                hash ^= PulsingOnDuration.GetHashCode();
                hash ^= HasUserChosenAutoZGMode.GetHashCode();
                hash ^= LastChosenZGWasAutoZGMode.GetHashCode();
                hash ^= IsUsingAutomaticZoneGroups.GetHashCode();
                hash ^= AreAutomaticZoneGroupsUnpacked.GetHashCode();
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                foreach (var setting in sSafeEnumerate(Allocated))
                    yield return setting;
                yield break;
            }
        }
        /// <summary>
        /// Holds the zone groups in Groups. Lookups go by each group's Number, not by its position
        /// in the list.
        /// </summary>
        public class FireZoneGroups : SettingsIdentifiable
        {
            public SettingsList<FireZoneGroup> Groups { get; set; }
            public FireZoneGroups()
            {
                Groups = new SettingsList<FireZoneGroup>();
            }
            /// <summary>
            /// Performs the same rebuild as a slave's channel list, over numbers 1 to 250. Existing
            /// groups are keyed by Number, and a later duplicate replaces an earlier one. Each
            /// missing number gets a new group, and the list is refilled in ascending Number order.
            /// Groups numbered outside 1..250 are kept. Example: a list holding only group 4 ends
            /// with 250 groups; group 4 is unchanged and every other group is allocated to its own
            /// zone number.
            /// </summary>
            public virtual void CreateMissingGroups()
            {
                SortedList<int, FireZoneGroup> sorted = new SortedList<int, FireZoneGroup>();
                foreach (FireZoneGroup group in Groups)
                    sorted[group.Number] = group;
                Groups.Clear();
                for (int number = 1; number <= 250; number++)
                {
                    if (!sorted.ContainsKey(number))
                    {
                        FireZoneGroup group = new FireZoneGroup
                        {
                            Number = number
                        };
                        // Number is set in the initializer before ResetToDefault runs, and
                        // ResetToDefault reads it: group 12 gets one allocated entry with Zone 12.
                        group.CreateAllNewIDs();
                        group.ResetToDefault(true);
                        sorted[number] = group;
                    }
                }
                foreach (KeyValuePair<int, FireZoneGroup> entry in sorted)
                {
                    Groups.Add(entry.Value);
                }
            }
            /// <summary>
            /// Linear scan that returns the first group with the given Number, or null. It creates
            /// nothing, so a missing number stays null until CreateMissingGroups runs.
            /// </summary>
            public FireZoneGroup FindGroup(int number)
            {
                foreach (FireZoneGroup group in Groups)
                {
                    if (group.Number == number)
                    {
                        return group;
                    }
                }
                return null;
            }
            /// <summary>
            /// Applies ResetToDefault to each group, so afterwards every group's Allocated holds
            /// only its own zone. resetComment decides whether comments are cleared as well.
            /// </summary>
            public void ResetAllToDefault(bool resetComment)
            {
                foreach (FireZoneGroup group in Groups)
                {
                    group.ResetToDefault(resetComment);
                }
            }
            protected override ISettings xNew()
            {
                return new FireZoneGroups();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireZoneGroups src = obj as FireZoneGroups;
                if (src == null)
                    throw new InvalidCastException();
                Groups = sSafeCopy(src.Groups);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireZoneGroups src = obj as FireZoneGroups;
                if (src == null)
                    return xRetNotEqual();
                return Collections.AllEquals<FireZoneGroup>(Groups, src.Groups) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= Collections.GetHashCode<FireZoneGroup>(Groups);
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                foreach (var group in sSafeEnumerate(Groups))
                    yield return group;
                yield break;
            }
        }
        /// <summary>
        /// A numbered group of allocated entries, with a free-text comment.
        /// </summary>
        public class FireZoneGroup : SettingsIdentifiable
        {
            public int Number { get; set; }
            public string Comment { get; set; }
            public SettingsList<AllocatedEntry> Allocated { get; set; }
            public const int ANY_PANEL = 0;
            public const int MAX_ALLOCATED = 32;
            public FireZoneGroup()
            {
                Number = 0;
                Comment = string.Empty;
                Allocated = new SettingsList<AllocatedEntry>();
            }
            /// <summary>
            /// Replaces Allocated with a single entry whose Zone is this group's Number, so Number
            /// must be set before the call. With Number 0, the constructor default, the entry gets
            /// Zone 0. Comment is cleared only when resetComment is true; otherwise it is kept.
            /// </summary>
            public void ResetToDefault(bool resetComment)
            {
                Allocated.Clear();
                if (resetComment)
                {
                    Comment = string.Empty;
                }
                AllocatedEntry item = new AllocatedEntry
                {
                    Zone = Number
                };
                Allocated.Add(item);
            }
            protected override ISettings xNew()
            {
                return new FireZoneGroup();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireZoneGroup src = obj as FireZoneGroup;
                if (src == null)
                    throw new InvalidCastException();
                Number = src.Number;
                Comment = src.Comment;
                Allocated = sSafeCopy(src.Allocated);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireZoneGroup src = obj as FireZoneGroup;
                if (src == null)
                    return xRetNotEqual();
                if (!Number.Equals(src.Number))
                    return xRetNotEqual();
                // Comments are compared case-sensitively, and a null comment is not equal to an
                // empty one.
                if (!object.Equals(Comment, src.Comment))
                    return xRetNotEqual();
                return Collections.AllEquals<AllocatedEntry>(Allocated, src.Allocated) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= Number.GetHashCode();
                hash ^= sSafeHash(Comment);
                hash ^= Collections.GetHashCode<AllocatedEntry>(Allocated);
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                // Each allocated entry is yielded after the base sub-settings.
                foreach (var entry in sSafeEnumerate(Allocated))
                    yield return entry;
                yield break;
            }
        }
    }
}
