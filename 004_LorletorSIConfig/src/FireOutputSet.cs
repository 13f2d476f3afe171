/*
 * Defines a numbered output set: the name, the allocated sounders or strobes, and the output and
 * stage modes applied when it fires. It also provides copy, equality, hashing and child-settings
 * enumeration over those fields. The grid map links output sets to input sets by Number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public class FireOutputSet : SettingsIdentifiable
        {
            public Int32 Number { get; set; }          //Site specific output number.
            public String Name { get; set; }
            public SettingsList<AllocatedEntry> Devices { get; set; }   //Buzzer and/or strobes which will trigger when this set is activated.
            public FireOutput OutputMode { get; set; }
            public FireOutputStage OutputStageMode { get; set; }

            public FireOutputSet()
                : base()
            {
                // -1 marks a set that has not yet been given a site output number.
                Number = -1;
                Name = String.Empty;
                Devices = new SettingsList<AllocatedEntry>();
                OutputMode = new FireOutput();
                // A new output set starts with zero stages in its output mode.
                OutputMode.StageCount = 0;
                OutputStageMode = new FireOutputStage();
            }

            public bool DoesApplyToPanel(Int32 address)
            {
                // True when any allocated device is on the panel with that address; false when
                // Devices is empty.
                return Devices.Any(r => r.Panel == address);
            }

            protected override ISettings xNew()
            {
                return new FireOutputSet();
            }

            protected override void xCopyFrom(Object obj)
            {
                // Copies the base state first, and then throws InvalidCastException for a source
                // of any other type.
                base.xCopyFrom(obj);

                FireOutputSet l = obj as FireOutputSet;

                if (l == null)
                {
                    throw new InvalidCastException();
                }

                Number = l.Number;
                Name = l.Name;
                // Both modes and the device list are taken through Settings.sSafeCopy rather than
                // assigned directly.
                OutputMode = Settings.sSafeCopy(l.OutputMode);
                OutputStageMode = Settings.sSafeCopy(l.OutputStageMode);
                Devices = Settings.sSafeCopy(l.Devices);
            }

            protected override Boolean xEquals(Object obj)
            {
                if (!base.xEquals(obj))
                {
                    return xRetNotEqual();
                }

                FireOutputSet l = obj as FireOutputSet;

                if (l == null)
                {
                    return xRetNotEqual();
                }

                // Number, Name and both modes must match before the device lists are compared.
                if (!Number.Equals(l.Number) || (!Object.Equals(Name, l.Name) || !Object.Equals(OutputMode, l.OutputMode) || !Object.Equals(OutputStageMode, l.OutputStageMode)))
                {
                    return xRetNotEqual();
                }

                // When the device lists differ, the result of xRetNotEqual is returned.
                return Collections.AllEquals(Devices, l.Devices) || xRetNotEqual();
            }

            protected override Int32 xHashCode()
            {
                // XOR-combines the same fields that xEquals compares, so two sets that compare
                // equal give equal hashes. A null Name or mode contributes nothing.
                Int32 ret = base.xHashCode();
                ret ^= Number.GetHashCode();
                ret ^= Settings.sSafeHash(Name);
                ret ^= Collections.GetHashCode(Devices);
                ret ^= Settings.sSafeHash(OutputMode);
                ret ^= Settings.sSafeHash(OutputStageMode);
                return ret;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings s in base.xEnumerateSubSettings())
                {
                    yield return s;
                }

                // Yields the base sub-settings first, then OutputMode and OutputStageMode where
                // they are not null, and finally each device entry.
                if (OutputMode != null)
                {
                    yield return OutputMode;
                }

                if (OutputStageMode != null)
                {
                    yield return OutputStageMode;
                }

                foreach (ISettings s in Settings.sSafeEnumerate(Devices))
                {
                    yield return s;
                }
            }
        }
    }
}
