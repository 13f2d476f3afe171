/*
 * Holds the settings of one fire device and lets a caller reshape it. Configure adds or drops the
 * optional sounder, fan controller, repeater, ARO and hybrid parts, and grows or trims the
 * numbered input and output lists. The Copy…From methods bring inputs, outputs or the sounder over
 * from another device. The x-prefixed overrides connect the class to the Settings framework: xNew
 * and xCopyFrom build copies, xEquals and xHashCode cover the same fields, and
 * xEnumerateSubSettings yields the child settings objects. xPostLoadProcessing runs after loading
 * and may drop the Sounder.
 */
using System;
using System.Collections.Generic;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    partial class SISettings : SettingsIdentifiable
    {
        /// <summary>
        /// Settings for the fire devices. Note, this class is used polymorphically
        /// </summary>
        public partial class FireDevice : SISettings.Device
        {
            /// <summary>
            /// Each optional part is created only when its flag is set and it is currently null, so
            /// a part that already exists keeps its settings. A cleared flag sets the part to null.
            /// Inputs and Outputs must already be non-null, since their Count is read without a
            /// check.
            /// </summary>
            public void Configure(bool isSounder, bool isFC, bool isRepeater, bool isARO, bool isHybrid, int inputs, int outputs)
            {
                if (isSounder && this.Sounder == null)
                {
                    this.Sounder = new FireSounder();
                    this.Sounder.CreateAllNewIDs();
                }
                else if (!isSounder && this.Sounder != null)
                {
                    this.Sounder = null;
                }

                if (isFC && this.FanController == null)
                {
                    this.FanController = new FireLoopFC();
                    this.FanController.CreateAllNewIDs();
                }
                else if (!isFC && this.FanController != null)
                {
                    this.FanController = null;
                }

                if (isRepeater && this.Repeater == null)
                {
                    this.Repeater = new FireRepeater();
                    this.Repeater.CreateAllNewIDs();
                }
                else if (!isRepeater && this.Repeater != null)
                {
                    this.Repeater = null;
                }

                if (isARO && this.ARO == null)
                {
                    this.ARO = new FireARO();
                    this.ARO.CreateAllNewIDs();
                }
                else if (!isARO && this.ARO != null)
                {
                    this.ARO = null;
                }

                if (isHybrid && this.Hybrid == null)
                {
                    this.Hybrid = new HybridSettings();
                    this.Hybrid.CreateAllNewIDs();
                    // Only the hybrid part gets default child devices when it is created; the
                    // other parts start from their constructor defaults.
                    this.Hybrid.CreateDefaultDevices();
                }
                else if (!isHybrid && this.Hybrid != null)
                {
                    this.Hybrid = null;
                }

                // Grows the list from its current length and numbers new inputs one-based from
                // where it ends. With 2 inputs and inputs = 5, entries numbered 3, 4 and 5 are
                // appended; existing inputs are never renumbered.
                for (int i = this.Inputs.Count; i < inputs; i++)
                {
                    FireInput input = new FireInput();
                    input.CreateAllNewIDs();
                    input.Number = i + 1;
                    this.Inputs.Add(input);
                }

                for (int i = this.Outputs.Count; i < outputs; i++)
                {
                    FireOutput output = new FireOutput();
                    output.CreateAllNewIDs();
                    output.Number = i + 1;
                    // A new FireOutput starts with an empty Stages list, so stages 1 to 3 are
                    // filled in before it is added.
                    output.CreateMissingStages();
                    this.Outputs.Add(output);
                }

                // Shrinking removes from the end, so the entries that remain stay in their
                // positions. With 5 inputs and inputs = 3, the last two entries are removed.
                while (this.Inputs.Count > inputs)
                {
                    this.Inputs.RemoveAt(this.Inputs.Count - 1);
                }

                while (this.Outputs.Count > outputs)
                {
                    this.Outputs.RemoveAt(this.Outputs.Count - 1);
                }
            }

            /// <summary>
            /// Properties cannot be passed by ref, so the lists go through locals and are written
            /// back after xCopyList. rhs.Inputs is written back as well, but xCopyList never
            /// reassigns rhs.
            /// </summary>
            public void CopyInputsFrom(FireDevice rhs, bool maintainNumber, bool copyID)
            {
                SettingsList<FireInput> lhs = this.Inputs;
                SettingsList<FireInput> rhsList = rhs.Inputs;

                this.xCopyList(ref lhs, ref rhsList, maintainNumber, copyID);

                this.Inputs = lhs;
                rhs.Inputs = rhsList;
            }

            /// <summary>
            /// Uses the same pattern as CopyInputsFrom, applied to Outputs.
            /// </summary>
            public void CopyOutputsFrom(FireDevice rhs, bool maintainNumber, bool copyID)
            {
                SettingsList<FireOutput> lhs = this.Outputs;
                SettingsList<FireOutput> rhsList = rhs.Outputs;

                this.xCopyList(ref lhs, ref rhsList, maintainNumber, copyID);

                this.Outputs = lhs;
                rhs.Outputs = rhsList;
            }

            /// <summary>
            /// Replaces this Sounder with a copy of rhs's. Unless copyID is true, CreateAllNewIDs
            /// runs on the copy instead of keeping the IDs copied from rhs.
            /// </summary>
            public void CopySounderFrom(FireDevice rhs, bool copyID)
            {
                this.Sounder = Settings.sSafeCopy<FireSounder>(rhs.Sounder);

                if (this.Sounder != null && !copyID)
                {
                    this.Sounder.CreateAllNewIDs();
                }
            }

            /// <summary>
            /// With maintainNumber false, lhs becomes a new list holding one copy per rhs item, or
            /// null when rhs is null. With maintainNumber true, the length of lhs is kept: its
            /// first entries are overwritten by copies of rhs items, extra lhs entries stay as they
            /// were, and extra rhs items are ignored. A null rhs leaves lhs untouched in that case.
            /// When copyID is false, each copy gets new IDs.
            /// </summary>
            protected void xCopyList<T>(ref SettingsList<T> lhs, ref SettingsList<T> rhs, bool maintainNumber, bool copyID)
                where T : SettingsIdentifiable, new()
            {
                // Example: lhs has 4 items and rhs has 2. With maintainNumber, len = 4, so
                // positions 0 and 1 take copies of rhs and positions 2 and 3 keep their old items.
                // Without it, len = 2 and lhs becomes a new two-item list.
                int len = maintainNumber ? (lhs != null ? lhs.Count : 0) : (rhs != null ? rhs.Count : 0);

                if (rhs != null)
                {
                    // A null lhs gets a new list even when maintainNumber is set. In that case len
                    // was computed as 0, so the new list stays empty.
                    if (lhs == null || !maintainNumber)
                    {
                        lhs = new SettingsList<T>();
                    }

                    for (int i = 0; i < len; i++)
                    {
                        // This skips positions past the end of rhs, which happens only when
                        // maintainNumber keeps a longer lhs.
                        if (i < rhs.Count)
                        {
                            T inp = Settings.sSafeCopy<T>(rhs[i]);
                            if (!copyID) { inp.CreateAllNewIDs(); }

                            // Add is reached only for a freshly created list. An existing lhs
                            // already has len entries, so it is overwritten in place.
                            if (i >= lhs.Count)
                            {
                                lhs.Add(inp);
                            }
                            else
                            {
                                lhs[i] = inp;
                            }
                        }
                    }

                    if (lhs.Count > len)
                    {
                        lhs.RemoveRange(len, len - lhs.Count);
                    }
                }
                else if (!maintainNumber)
                {
                    lhs = null;
                }
            }

        /// <summary>
        /// Create an instance of the derived concrete object that implements ISettings
        /// </summary>
        /// <returns>A returned object must not be references by any other instances, it must be totally and unreferenced copy</returns>
        protected override ISettings xNew()
        {
            return new FireDevice();
        }

        /// <summary>
        /// Perfroms a deep copy all the contents of obj into the current instance
        /// </summary>
        /// <param name="rhs">The instance of ISettings to base the current instance on</param>
        protected override void xCopyFrom(object obj)
        {
            // ! You must not add any class members in this section ! //

            base.xCopyFrom(obj);

            // The check runs after base.xCopyFrom, so for an obj that is not a FireDevice the base
            // part is already copied when InvalidCastException is thrown.
            if (typeof(SISettings.FireDevice).IsInstanceOfType(obj) == false)
            {
                throw new InvalidCastException();
            }

            // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
            SISettings.FireDevice lhs = (SISettings.FireDevice)obj;

            // -- Value type numeric types can have their value copied
            this.ZoneAddress = lhs.ZoneAddress;
            // Plain fields are assigned directly, while the child parts and lists below go through
            // sSafeCopy instead of sharing references with lhs.
            this.DateOfFirstUse = lhs.DateOfFirstUse;
            this.DateOfLastIntervention = lhs.DateOfLastIntervention;
            this.Comment = lhs.Comment;
            this.LCCableLengthToNext = lhs.LCCableLengthToNext;
            this.LCProductCode = lhs.LCProductCode;
            this.LCSpurLength = lhs.LCSpurLength;

            // -- Demo Default Clone method
            this.Sounder = Settings.sSafeCopy(lhs.Sounder);
            this.FanController = Settings.sSafeCopy(lhs.FanController);
            this.Repeater = Settings.sSafeCopy(lhs.Repeater);
            this.ARO = Settings.sSafeCopy(lhs.ARO);
            this.Hybrid = Settings.sSafeCopy(lhs.Hybrid);
            this.Inputs = Settings.sSafeCopy(lhs.Inputs);
            this.Outputs = Settings.sSafeCopy(lhs.Outputs);
            this.LCExtraProds = Settings.sSafeCopy(lhs.LCExtraProds);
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
            SISettings.FireDevice rhs = obj as SISettings.FireDevice;
            // An obj that is not a FireDevice compares unequal instead of throwing, unlike
            // xCopyFrom.
            if (rhs == null) { return this.xRetNotEqual(); }

            // -- Demo Default Clone Equality method
            if (this.ZoneAddress.Equals(rhs.ZoneAddress)
            && object.Equals(this.Sounder, rhs.Sounder)
            && object.Equals(this.FanController, rhs.FanController)
            && object.Equals(this.Repeater, rhs.Repeater)
            && object.Equals(this.ARO, rhs.ARO)
            && object.Equals(this.Hybrid, rhs.Hybrid)

            && object.Equals(this.DateOfFirstUse, rhs.DateOfFirstUse)
            && object.Equals(this.DateOfLastIntervention, rhs.DateOfLastIntervention)
            && object.Equals(this.Comment, rhs.Comment)

            && this.LCCableLengthToNext.Equals(rhs.LCCableLengthToNext)
            && object.Equals(this.LCProductCode, rhs.LCProductCode)
            && this.LCSpurLength.Equals(rhs.LCSpurLength)
            )
            {
                // The lists are compared with Collections.AllEquals only after every scalar field
                // and optional part has matched. Inputs, Outputs and LCExtraProds must all pass.
                if (!Collections.AllEquals(this.Inputs, rhs.Inputs))
                    return this.xRetNotEqual();
                if (!Collections.AllEquals(this.Outputs, rhs.Outputs))
                    return this.xRetNotEqual();

                return Collections.AllEquals(this.LCExtraProds, rhs.LCExtraProds) || this.xRetNotEqual();
            }

            return this.xRetNotEqual();
        }

        /// <summary>
        /// Gets a hash code for this instance
        /// </summary>
        /// <returns></returns>
        protected override int xHashCode()
        {
            // Hashes the same fields that xEquals compares and XORs them onto the base code. Equal
            // devices therefore get equal codes, as long as each part's hash agrees with its
            // Equals.
            int code = base.xHashCode();

            // -- Demo Default Hash Code method
            code ^= this.ZoneAddress.GetHashCode();
            code ^= Settings.sSafeHash(this.Sounder);
            code ^= Settings.sSafeHash(this.FanController);
            code ^= Settings.sSafeHash(this.Repeater);
            code ^= Settings.sSafeHash(this.ARO);
            code ^= Settings.sSafeHash(this.Hybrid);
            code ^= Collections.GetHashCode(this.Inputs);
            code ^= Collections.GetHashCode(this.Outputs);

            code ^= Settings.sSafeHash(this.DateOfFirstUse);
            code ^= Settings.sSafeHash(this.DateOfLastIntervention);
            code ^= Settings.sSafeHash(this.Comment);

            code ^= this.LCCableLengthToNext.GetHashCode();
            code ^= Settings.sSafeHash(this.LCProductCode);
            code ^= this.LCSpurLength.GetHashCode();
            code ^= Collections.GetHashCode(this.LCExtraProds);

            return code;
        }

        /// <summary>
        /// Yields the base children first, then the non-null optional parts in a fixed order, then
        /// the items of Inputs, Outputs and LCExtraProds. Dates, Comment and the other scalar
        /// fields are not yielded.
        /// </summary>
        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (ISettings settings in base.xEnumerateSubSettings())
            {
                yield return settings;
            }

            if (this.Sounder != null) { yield return this.Sounder; }
            if (this.FanController != null) { yield return this.FanController; }
            if (this.Repeater != null) { yield return this.Repeater; }
            if (this.ARO != null) { yield return this.ARO; }
            if (this.Hybrid != null) { yield return this.Hybrid; }
            foreach (ISettings settings in Settings.sSafeEnumerate(this.Inputs)) { yield return settings; }
            foreach (ISettings settings in Settings.sSafeEnumerate(this.Outputs)) { yield return settings; }
            foreach (ISettings settings in Settings.sSafeEnumerate(this.LCExtraProds)) { yield return settings; }
        }


        /// <summary>
        /// Base processing runs first. All three conditions must hold; a device with TypeID 9 and
        /// any other output count keeps its Sounder.
        /// </summary>
        protected override void xPostLoadProcessing()
        {
            base.xPostLoadProcessing();

            // At one point, sounders were stored in output 4 on the Zone Node
            // Now they are always a global object, so delete this when loading old back-up files.
            if (this.TypeID == 9 && this.Sounder != null && this.Outputs != null && this.Outputs.Count == 4)
            {
                this.Sounder = null;
            }
        }
    }
}
}
