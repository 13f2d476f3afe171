/*
 * Settings node types for fire panel data, loop slaves with their channels, and repeaters. Every
 * class overrides the same four framework hooks: xNew makes a blank instance, xCopyFrom copies
 * fields after the base copy, xEquals compares fields one by one after the base comparison, and
 * xHashCode XORs field hashes onto the base hash. Where sub-settings are enumerated, the tree runs
 * from FireLoopFC to its slaves, from each slave to its channels, and from each channel to its
 * FireOutput. The CreateMissing methods fill numbered gaps in a slave's or a repeater's channel
 * list and leave that list ordered by Number.
 */
namespace Lorletor.SI.Config
{
    using Lorletor.Utils;
    using System;
    using System.Collections.Generic;

    public partial class SISettings
    {
        /// <summary>
        /// Carries a raw byte payload tagged by ContextID and PacketID. It does not override
        /// xEnumerateSubSettings, so Data takes part in copy, equality and hashing but is not
        /// walked as sub-settings.
        /// </summary>
        public class FirePanelData : SettingsIdentifiable
        {
            public int ContextID { get; set; }
            public int PacketID { get; set; }
            public SettingsStructList<byte> Data { get; set; }
            public FirePanelData()
            {
                ContextID = 0;
                PacketID = 0;
                Data = new SettingsStructList<byte>();
            }
            protected override ISettings xNew()
            {
                return new FirePanelData();
            }
            protected override void xCopyFrom(object obj)
            {
                // The base copy runs before the type check, so with a source of another type the
                // base part has already been overwritten when InvalidCastException is thrown.
                base.xCopyFrom(obj);
                FirePanelData src = obj as FirePanelData;
                if (src == null)
                    throw new InvalidCastException();
                ContextID = src.ContextID;
                PacketID = src.PacketID;
                Data = sSafeCopy(src.Data);
            }
            protected override bool xEquals(object obj)
            {
                // The comparison runs in a fixed order: the base first, then the type, then the
                // scalar fields, then the list. The first mismatch exits through xRetNotEqual.
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FirePanelData src = obj as FirePanelData;
                if (src == null)
                    return xRetNotEqual();
                if (!ContextID.Equals(src.ContextID))
                    return xRetNotEqual();
                if (!PacketID.Equals(src.PacketID))
                    return xRetNotEqual();
                // When AllEquals is true, the || short-circuits to true; otherwise the method
                // returns whatever xRetNotEqual gives, the same exit as every earlier mismatch.
                return Collections.AllEquals<byte>(Data, src.Data) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                // Fields are XORed onto the base hash. Int32 hashes are the values themselves, so
                // equal values cancel: ContextID 5 and PacketID 5 contribute 5 ^ 5 = 0. Equal
                // objects still hash equal, because every field xEquals compares is folded in
                // here.
                int hash = base.xHashCode();
                hash ^= ContextID.GetHashCode();
                hash ^= PacketID.GetHashCode();
                hash ^= Collections.GetHashCode<byte>(Data);
                return hash;
            }
        }
        /// <summary>
        /// Container for a loop's slaves. Its only own state is the Slaves list, and its equality,
        /// hash and sub-setting enumeration all rest on that list.
        /// </summary>
        public class FireLoopFC : SettingsIdentifiable
        {
            public SettingsList<FireLoopFCSlave> Slaves { get; set; }
            public FireLoopFC()
            {
                Slaves = new SettingsList<FireLoopFCSlave>();
            }
            protected override ISettings xNew()
            {
                return new FireLoopFC();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireLoopFC src = obj as FireLoopFC;
                if (src == null)
                    throw new InvalidCastException();
                Slaves = sSafeCopy(src.Slaves);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireLoopFC src = obj as FireLoopFC;
                if (src == null)
                    return xRetNotEqual();
                return Collections.AllEquals<FireLoopFCSlave>(Slaves, src.Slaves) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= Collections.GetHashCode<FireLoopFCSlave>(Slaves);
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                // Base sub-settings are yielded first and each slave after them, so a walker
                // reaches the inherited children before the slave nodes.
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                foreach (var setting in sSafeEnumerate(Slaves))
                    yield return setting;
                yield break;
            }
        }
        /// <summary>
        /// One addressed device on a loop, with text, two password strings and its channel list.
        /// CreateMissingChannels is the only member that reshapes Channels.
        /// </summary>
        public class FireLoopFCSlave : SettingsIdentifiable
        {
            public int TypeID { get; set; }
            public int Address { get; set; }
            public string Text { get; set; }
            public string Password1 { get; set; }
            public string Password2 { get; set; }
            public SettingsList<FireLoopFCChannel> Channels { get; set; }
            public FireLoopFCSlave()
            {
                TypeID = 0;
                Address = 0;
                Text = string.Empty;
                Password1 = string.Empty;
                Password2 = string.Empty;
                Channels = new SettingsList<FireLoopFCChannel>();
            }
            /// <summary>
            /// Rebuilds Channels so that numbers 1 to 6 are all present and the list is in Number
            /// order. Existing channels are first keyed by Number; when two share a number, the
            /// later one in the list overwrites the earlier, so only one per number survives.
            /// Channels numbered outside 1..6 are kept and sorted in with the rest. Example:
            /// numbers [3, 1, 3, 9] become [1, 2, 3, 4, 5, 6, 9], where 3 is the second channel
            /// that had number 3.
            /// </summary>
            public void CreateMissingChannels()
            {
                SortedList<int, FireLoopFCChannel> sorted = new SortedList<int, FireLoopFCChannel>();
                foreach (FireLoopFCChannel channel in Channels)
                    sorted[channel.Number] = channel;
                // Clearing is safe at this point because every channel that will be kept is
                // already held in sorted.
                Channels.Clear();
                for (int number = 1; number <= 6; number++)
                {
                    if (!sorted.ContainsKey(number))
                    {
                        FireLoopFCChannel channel = new FireLoopFCChannel
                        {
                            Number = number
                        };
                        // Fresh IDs are created after the initializer has set Number. The Output's
                        // StageCount is set to 0 before CreateMissingStages, so that call starts
                        // from a zero count whatever the FireOutput constructor set.
                        channel.CreateAllNewIDs();
                        channel.Output.StageCount = 0;
                        channel.Output.CreateMissingStages();
                        sorted[number] = channel;
                    }
                }
                // SortedList enumerates in ascending key order, which is what puts Channels in
                // Number order.
                foreach (KeyValuePair<int, FireLoopFCChannel> entry in sorted)
                {
                    Channels.Add(entry.Value);
                }
            }
            protected override ISettings xNew()
            {
                return new FireLoopFCSlave();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireLoopFCSlave src = obj as FireLoopFCSlave;
                if (src == null)
                    throw new InvalidCastException();
                TypeID = src.TypeID;
                Address = src.Address;
                Text = src.Text;
                Password1 = src.Password1;
                Password2 = src.Password2;
                Channels = sSafeCopy(src.Channels);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireLoopFCSlave src = obj as FireLoopFCSlave;
                if (src == null)
                    return xRetNotEqual();
                if (!TypeID.Equals(src.TypeID))
                    return xRetNotEqual();
                if (!Address.Equals(src.Address))
                    return xRetNotEqual();
                // Strings are compared with object.Equals: two nulls are equal, null differs from
                // empty, and the comparison is case-sensitive. In xHashCode they go through
                // sSafeHash.
                if (!object.Equals(Text, src.Text))
                    return xRetNotEqual();
                if (!object.Equals(Password1, src.Password1))
                    return xRetNotEqual();
                if (!object.Equals(Password2, src.Password2))
                    return xRetNotEqual();
                return Collections.AllEquals<FireLoopFCChannel>(Channels, src.Channels) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= TypeID.GetHashCode();
                hash ^= Address.GetHashCode();
                hash ^= sSafeHash(Text);
                hash ^= sSafeHash(Password1);
                hash ^= sSafeHash(Password2);
                hash ^= Collections.GetHashCode<FireLoopFCChannel>(Channels);
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                foreach (var setting in sSafeEnumerate(Channels))
                    yield return setting;
                yield break;
            }
        }
        /// <summary>
        /// One numbered channel of a slave. It holds an enable flag, text, an optional target and
        /// an optional confirm location, each given as panel, loop and address, plus a FireOutput.
        /// </summary>
        public class FireLoopFCChannel : SettingsIdentifiable
        {
            public bool Enabled { get; set; }
            public int Number { get; set; }
            public string Text { get; set; }
            public bool UseTarget { get; set; }
            public int TargetPanel { get; set; }
            public int TargetLoop { get; set; }
            public int TargetAddress { get; set; }
            public bool UseConfirm { get; set; }
            public int ConfirmPanel { get; set; }
            public int ConfirmLoop { get; set; }
            public int ConfirmAddress { get; set; }
            public FireOutput Output { get; set; }
            public FireLoopFCChannel()
            {
                Enabled = false;
                Number = 0;
                Text = string.Empty;
                UseTarget = false;
                TargetPanel = 0;
                TargetLoop = 0;
                TargetAddress = 0;
                UseConfirm = false;
                ConfirmPanel = 0;
                ConfirmLoop = 0;
                ConfirmAddress = 0;
                Output = new FireOutput();
            }
            protected override ISettings xNew()
            {
                return new FireLoopFCChannel();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireLoopFCChannel src = obj as FireLoopFCChannel;
                if (src == null)
                    throw new InvalidCastException();
                Enabled = src.Enabled;
                Number = src.Number;
                Text = src.Text;
                UseTarget = src.UseTarget;
                TargetPanel = src.TargetPanel;
                TargetLoop = src.TargetLoop;
                TargetAddress = src.TargetAddress;
                UseConfirm = src.UseConfirm;
                ConfirmPanel = src.ConfirmPanel;
                ConfirmLoop = src.ConfirmLoop;
                ConfirmAddress = src.ConfirmAddress;
                // Output is the only nested setting here and goes through sSafeCopy. All other
                // fields are plain value or string assignments.
                Output = sSafeCopy(src.Output);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireLoopFCChannel src = obj as FireLoopFCChannel;
                if (src == null)
                    return xRetNotEqual();
                if (!Enabled.Equals(src.Enabled))
                    return xRetNotEqual();
                if (!Number.Equals(src.Number))
                    return xRetNotEqual();
                if (!object.Equals(Text, src.Text))
                    return xRetNotEqual();
                if (!UseTarget.Equals(src.UseTarget))
                    return xRetNotEqual();
                if (!TargetPanel.Equals(src.TargetPanel))
                    return xRetNotEqual();
                if (!TargetLoop.Equals(src.TargetLoop))
                    return xRetNotEqual();
                if (!TargetAddress.Equals(src.TargetAddress))
                    return xRetNotEqual();
                if (!UseConfirm.Equals(src.UseConfirm))
                    return xRetNotEqual();
                if (!ConfirmPanel.Equals(src.ConfirmPanel))
                    return xRetNotEqual();
                if (!ConfirmLoop.Equals(src.ConfirmLoop))
                    return xRetNotEqual();
                if (!ConfirmAddress.Equals(src.ConfirmAddress))
                    return xRetNotEqual();
                // object.Equals returns true for the same reference or two nulls and false when
                // only one side is null; otherwise it defers to the Output's own Equals. This
                // differs from the list fields elsewhere, which use Collections.AllEquals.
                if (!object.Equals(Output, src.Output))
                    return xRetNotEqual();
                return true;
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= Enabled.GetHashCode();
                hash ^= Number.GetHashCode();
                hash ^= sSafeHash(Text);
                hash ^= UseTarget.GetHashCode();
                hash ^= TargetPanel.GetHashCode();
                hash ^= TargetLoop.GetHashCode();
                hash ^= TargetAddress.GetHashCode();
                hash ^= UseConfirm.GetHashCode();
                hash ^= ConfirmPanel.GetHashCode();
                hash ^= ConfirmLoop.GetHashCode();
                hash ^= ConfirmAddress.GetHashCode();
                // Output goes through sSafeHash, as the strings do. It can be null, which
                // xEnumerateSubSettings also checks.
                hash ^= sSafeHash(Output);
                return hash;
            }
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var sub in base.xEnumerateSubSettings())
                    yield return sub;
                // A null Output is skipped rather than yielded.
                if (Output != null)
                    yield return Output;
                yield break;
            }
        }
        public partial class FireRepeater : SettingsIdentifiable
        {
            public SettingsList<FireRepeaterChannel> Channels { get; set; }
            public int Type { get; set; }
            public FireRepeater()
            {
                Channels = new SettingsList<FireRepeaterChannel>();
                // Type starts at 0xff, unlike the other integer fields in this file, which start
                // at 0.
                Type = 0xff;
            }
            /// <summary>
            /// Ensures channels 1 to req exist, giving each missing one fresh IDs and its number,
            /// then sorts the list by Number. Unlike the slave version, it never removes a channel,
            /// so duplicates and out-of-range numbers stay. A req of 0 or less adds nothing but
            /// still sorts. Example: numbers [2, 5] with req 3 gain 1 and 3, giving [1, 2, 3, 5].
            /// </summary>
            public virtual void CreateMissingChannels(int req)
            {
                // A null Channels is replaced with an empty list first, because FindChannel
                // iterates it without a null check.
                if (Channels == null)
                    Channels = new SettingsList<FireRepeaterChannel>();
                for (int ii = 1; ii <= req; ++ii)
                {
                    if (FindChannel(ii) == null)
                    {
                        FireRepeaterChannel ch = new FireRepeaterChannel();
                        ch.CreateAllNewIDs();
                        ch.Number = ii;
                        Channels.Add(ch);
                    }
                }
                // Sorting runs once, after all additions, so the new channels appended at the end
                // land in Number order.
                Channels.Sort((lhs, rhs) => lhs.Number.CompareTo(rhs.Number));
            }
            /// <summary>
            /// Linear scan that returns the first channel with that Number, or null when none
            /// matches.
            /// </summary>
            public virtual FireRepeaterChannel FindChannel(int number)
            {
                foreach (FireRepeaterChannel ch in Channels)
                {
                    if (ch.Number == number)
                        return ch;
                }
                return null;
            }
            protected override ISettings xNew()
            {
                return new FireRepeater();
            }
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);
                FireRepeater src = obj as FireRepeater;
                if (src == null)
                    throw new InvalidCastException();
                Type = src.Type;
                Channels = sSafeCopy(src.Channels);
            }
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return xRetNotEqual();
                FireRepeater src = obj as FireRepeater;
                if (src == null)
                    return xRetNotEqual();
                if (!Type.Equals(src.Type))
                    return xRetNotEqual();
                return Lorletor.Utils.Collections.AllEquals<FireRepeaterChannel>(Channels, src.Channels) || xRetNotEqual();
            }
            protected override int xHashCode()
            {
                int hash = base.xHashCode();
                hash ^= Type.GetHashCode();
                hash ^= Collections.GetHashCode<FireRepeaterChannel>(Channels);
                return hash;
            }
        }
    }
}
