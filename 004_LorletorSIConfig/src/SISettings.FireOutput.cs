/*
 * Describes one fire output and its stages. A FireOutput holds flags, a number and a Stages list
 * of FireOutputStage entries. CreateMissingStages orders that list by stage number and fills in
 * stages 1 to 3, and FindStage looks a stage up by number. FireOutputStage stores a stage's
 * trigger, timing, double-knock, allocation and automatic zone group settings, and maps TRIGGER
 * values to display text. FireOutput also overrides copy, equality, hashing and child enumeration
 * so that its stages take part.
 */
using System;
using System.Collections.Generic;
using Lorletor.Utils;
using System.Xml.Serialization;

namespace Lorletor.SI.Config
{
    partial class SISettings
    {
        public class FireOutput : SettingsIdentifiable
        {
            /// <summary>
            /// A new output has an empty Stages list; FireDevice.Configure runs CreateMissingStages
            /// to add stages 1 to 3. StageCount starts at 1 and is not tied to Stages.Count
            /// anywhere here.
            /// </summary>
            public FireOutput()
                : base()
            {
                this.StageCount = 1;
                this.T1T2Dependent = true;
                this.ExcludeFromEvac = false;
                this.Stages = new SettingsList<FireOutputStage>();
                this.Number = 0;
            }

            /// <summary>
            /// Rebuilds Stages in ascending stage-number order. Entries that share a Number
            /// collapse to the last one seen, missing numbers 1 to 3 are added as default stages,
            /// and stages with other numbers are kept. Example: stages numbered 3, 1, 3 become 1, a
            /// new 2, and the second 3.
            /// </summary>
            public virtual void CreateMissingStages()
            {
                // The list is keyed by Number, so the final loop reads the stages back in
                // ascending order.
                SortedList<int, FireOutputStage> list = new SortedList<int, FireOutputStage>();

                foreach (FireOutputStage stage in this.Stages)
                {
                    list[stage.Number] = stage;
                }

                // Clearing Stages is harmless here because the SortedList still holds every stage
                // that is kept.
                this.Stages.Clear();

                for (int stageNumber = 1; stageNumber <= 3; stageNumber++)
                {
                    if (!list.ContainsKey(stageNumber))
                    {
                        FireOutputStage stage = new FireOutputStage();
                        stage.Number = stageNumber;
                        list[stageNumber] = stage;
                    }
                }

                foreach (KeyValuePair<int, FireOutputStage> entry in list)
                {
                    this.Stages.Add(entry.Value);
                }
            }

            /// <summary>
            /// A linear search that returns the first stage with this Number, or null when none
            /// matches. After CreateMissingStages, numbers 1 to 3 are found unless Stages is
            /// changed afterwards.
            /// </summary>
            public FireOutputStage FindStage(int number)
            {
                foreach (FireOutputStage stage in this.Stages)
                {
                    if (stage.Number == number)
                    {
                        return stage;
                    }
                }

                return null;
            }

            public int StageCount { get; set; }

            public bool T1T2Dependent { get; set; }

            public bool ExcludeFromEvac { get; set; }

            public SettingsList<SISettings.FireOutputStage> Stages { get; set; }

            public int Number { get; set; }

            protected override ISettings xNew()
            {
                return new SISettings.FireOutput();
            }

            /// <summary>
            /// Perfroms a deep copy all the contents of obj into the current instance
            /// </summary>
            /// <param name="rhs">The instance of ISettings to base the current instance on</param>
            protected override void xCopyFrom(object obj)
            {
                // ! You must not add any class members in this section ! //

                base.xCopyFrom(obj);

                // As in FireDevice, base.xCopyFrom has already run by the time this type check
                // throws.
                if (typeof(SISettings.FireOutput).IsInstanceOfType(obj) == false)
                {
                    throw new InvalidCastException();
                }

                // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
                SISettings.FireOutput lhs = (SISettings.FireOutput)obj;

                // -- Demo Default Clone method
                this.StageCount = lhs.StageCount;
                this.T1T2Dependent = lhs.T1T2Dependent;
                this.ExcludeFromEvac = lhs.ExcludeFromEvac;
                this.Number = lhs.Number;
                // Stages goes through sSafeCopy instead of being shared with lhs.
                this.Stages = Settings.sSafeCopy(lhs.Stages);
            }

            /// <summary>
            /// Test two objects for total equality in general (not just class and inheritence hierarchy)
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            protected override bool xEquals(object obj)
            {
                // ! You must not add any class members in this section ! //

                if (!base.xEquals(obj)) { return xRetNotEqual(); }

                // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
                SISettings.FireOutput rhs = obj as SISettings.FireOutput;
                if (rhs == null) { return this.xRetNotEqual(); }

                // -- Demo Default Clone Equality method
                if (this.StageCount.Equals(rhs.StageCount)
                && this.T1T2Dependent.Equals(rhs.T1T2Dependent)
                && this.ExcludeFromEvac.Equals(rhs.ExcludeFromEvac)
                && this.Number.Equals(rhs.Number)
                )
                {
                    // Stages are compared with Collections.AllEquals only after the four scalar
                    // fields match. A mismatch is reported through xRetNotEqual.
                    return Collections.AllEquals(this.Stages, rhs.Stages) || this.xRetNotEqual();
                }

                return this.xRetNotEqual();
            }

            /// <summary>
            /// Gets a hash code for this instance
            /// </summary>
            /// <returns></returns>
            protected override int xHashCode()
            {
                // XORs the same five fields that xEquals compares onto the base code.
                int code = base.xHashCode();

                // -- Demo Default Hash Code method
                code ^= this.StageCount.GetHashCode();
                code ^= this.T1T2Dependent.GetHashCode();
                code ^= this.ExcludeFromEvac.GetHashCode();
                code ^= Collections.GetHashCode(this.Stages);
                code ^= this.Number.GetHashCode();

                return code;
            }

            /// <summary>
            /// Yields the base children first, then each entry of Stages through sSafeEnumerate.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings settings in base.xEnumerateSubSettings())
                {
                    yield return settings;
                }

                foreach (ISettings settings in Settings.sSafeEnumerate(this.Stages)) { yield return settings; }
            }
        }

        public partial class FireOutputStage : Settings, IRequireAutoZGBuild
        {
            /// <summary>
            /// Instances read this through MaxAllocation, which is marked XmlIgnore, so
            /// XmlSerializer does not write it out.
            /// </summary>
            public const int MAX_ALLOCATION = 16;

            public FireOutputStage()
                : base()
            {
                this.Trigger = 8;
                this.Continuous = true;
                this.DoubleKnock = false;
                this.Delay = 0;
                this.MCPOverride = false;
                this.DependencyTypeC = false;
                this.Allocated = new SettingsList<AllocatedEntry>();
                this.Number = 0;
                this.PulsingOffDuration = 0;
                this.PulsingOnDuration = 0;
                this.HasUserChosenAutoZGMode = false;
                this.LastChosenZGWasAutoZGMode = false;
                this.IsUsingAutomaticZoneGroups = false;
                this.AreAutomaticZoneGroupsUnpacked = false;
            }

            public int Trigger { get; set; }

            public bool Continuous { get; set; }

            public bool DoubleKnock { get; set; }

            public int Delay { get; set; }

            public bool MCPOverride { get; set; }

            public bool DependencyTypeC { get; set; }

            public SettingsList<AllocatedEntry> Allocated { get; set; }

            public int Number { get; set; }

            public int PulsingOffDuration { get; set; }

            public int PulsingOnDuration { get; set; }

            /// <summary>
            /// The getter is true only when both DoubleKnock and DependencyTypeC are false. Setting
            /// true clears both flags, and setting false is ignored. It is marked XmlIgnore because
            /// its value comes from those two flags.
            /// </summary>
            [XmlIgnoreAttribute]
            public bool IsNotDKOrTypeC
            {
                get
                {
                    return !DoubleKnock && !DependencyTypeC;
                }

                set
                {
                    if (value)
                    {
                        DoubleKnock = DependencyTypeC = false;
                    }
                }
            }

            /// <summary>
            /// Maps a trigger to its resource text. Any value not listed here returns an empty
            /// string.
            /// </summary>
            public static string sToString(SISettings.FireOutputStage.TRIGGER trigger)
            {
                switch (trigger)
                {
                    case TRIGGER.AnyZoneGroup2Devices: return Properties.Resources.AnyZoneGroup2Devices;
                    case TRIGGER.Devices: return Properties.Resources.ByAddress;
                    case TRIGGER.Global: return Properties.Resources.Global;
                    case TRIGGER.Panels: return Properties.Resources.ByPanel;
                    case TRIGGER.Zones: return Properties.Resources.ByZoneGroup;
                    default: return String.Empty;
                }
            }

            [XmlIgnoreAttribute]
            public int MaxAllocation { get { return FireOutputStage.MAX_ALLOCATION; } }

            public bool HasUserChosenAutoZGMode { get; set; }

            public bool LastChosenZGWasAutoZGMode { get; set; }

            public bool IsUsingAutomaticZoneGroups { get; set; }

            public bool AreAutomaticZoneGroupsUnpacked { get; set; }

            protected override ISettings xNew()
            {
                return new SISettings.FireOutputStage();
            }
        }
    }
}
