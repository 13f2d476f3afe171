/*
 * Gives an input set its copy, equality, hashing and child-settings enumeration. These cover the
 * number, the zone number, the SetZoneName flag, the name, the input mode and the device list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;

namespace Lorletor.SI.Config
{
    public partial class SISettings : SettingsIdentifiable
    {
        public partial class FireInputSet : SettingsIdentifiable
        {
            public bool DoesApplyToPanel(Int32 address)
            {
                // True when at least one allocated device sits on the panel with that address;
                // false for an empty device list.
                return Devices.Any(r => r.Panel == address);
            }

            protected override ISettings xNew()
            {
                return new FireInputSet();
            }

            protected override void xCopyFrom(Object obj)
            {
                // Copies the base state first, and then rejects any source that is not a
                // FireInputSet.
                base.xCopyFrom(obj);

                FireInputSet l = obj as FireInputSet;

                if (l == null)
                {
                    throw new InvalidCastException();
                }

                Number = l.Number;
                ZoneNumber = l.ZoneNumber;
                SetZoneName = l.SetZoneName;
                Name = l.Name;
                // InputMode and Devices go through Settings.sSafeCopy instead of sharing the
                // source's references.
                InputMode = Settings.sSafeCopy(l.InputMode);
                Devices = Settings.sSafeCopy(l.Devices);
            }

            protected override Boolean xEquals(Object obj)
            {
                if (!base.xEquals(obj))
                {
                    return xRetNotEqual();
                }

                FireInputSet l = obj as FireInputSet;

                if (l == null)
                {
                    return xRetNotEqual();
                }

                // Compares the scalar fields and the input mode before the device list, so the
                // list comparison runs only when everything else matches.
                if ((!Number.Equals(l.Number)) || (!ZoneNumber.Equals(l.ZoneNumber)) || (!SetZoneName.Equals(l.SetZoneName))
                    || (!Object.Equals(Name, l.Name)) || (!Object.Equals(InputMode, l.InputMode)))
                {
                    return xRetNotEqual();
                }

                // A false result from AllEquals falls through to xRetNotEqual, which supplies the
                // method's result.
                return Collections.AllEquals(Devices, l.Devices) || xRetNotEqual();
            }

            /// <summary>
            /// XOR-combines base and field hashes; a null Name contributes nothing to the hash.
            /// </summary>
            protected override Int32 xHashCode()
            {
                Int32 ret = base.xHashCode();
                // Because XOR is used, equal field hashes cancel out. For example, if Number and
                // ZoneNumber hash to the same value, together they add nothing.
                ret ^= Number.GetHashCode();
                ret ^= ZoneNumber.GetHashCode();
                ret ^= SetZoneName.GetHashCode();
                ret ^= Settings.sSafeHash(Name);
                ret ^= Collections.GetHashCode(Devices);
                ret ^= Settings.sSafeHash(InputMode);
                return ret;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings s in base.xEnumerateSubSettings())
                {
                    yield return s;
                }

                // Yields the base sub-settings, then InputMode unless it is null, then each device
                // entry.
                if (InputMode != null)
                {
                    yield return InputMode;
                }

                foreach (ISettings s in Settings.sSafeEnumerate(Devices))
                {
                    yield return s;
                }
            }
        }
    }
}
