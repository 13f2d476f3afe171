using System;
using System.Collections.Generic;
using Lorletor.Utils;
using System.Xml.Serialization;
using Lorletor.Devices.Common;

namespace Lorletor.SI.Config
{
    partial class SISettings
    {
        /// <summary>
        /// A numbered input on a fire device: its trigger type, latching and day/night flags,
        /// allocated entries, and cascade settings.
        /// </summary>
        public class FireInput : SettingsIdentifiable
        {
            /// <summary>
            /// NotSet is 255, outside the 0 to 14 range of real triggers. The numbers are what gets
            /// stored, so changing them breaks saved files.
            /// </summary>
            public enum TRIGGERTYPE
            {
                NotSet = 255,
                Fire = 0,
                Fault = 1,
                Reset = 2,
                Silence = 3,
                IsolateZones = 4,
                IsolateAddresses = 5,
                PreAlarm = 6,
                Evacuate = 7,
                FireAndExtActivate = 8,
                FREActivate = 9,
                NoneFire = 10,
                PerformanceMode = 11,
                Cascade = 12,
                CustomTrigger = 13,
                FPEFeedback = 14,
            }

            /// <summary>
            /// The device only affects the PreAlarm text. With no device, both names are shown
            /// joined. An MCIMInput shows the technical-input name, and any other device shows
            /// pre-alarm.
            /// </summary>
            public static string sToString(Lorletor.Devices.Common.Device device, TRIGGERTYPE value)
            {
                switch (value)
                {
                    case TRIGGERTYPE.Evacuate: return Properties.Resources.Evacuate;
                    case TRIGGERTYPE.Fault: return Properties.Resources.Fault;
                    case TRIGGERTYPE.Fire: return Properties.Resources.Fire;
                    case TRIGGERTYPE.FireAndExtActivate: return Properties.Resources.FireExtActive;
                    case TRIGGERTYPE.FREActivate: return Properties.Resources.FREActive;
                    case TRIGGERTYPE.IsolateAddresses: return Properties.Resources.IsolateAddresses;
                    case TRIGGERTYPE.IsolateZones: return Properties.Resources.IsolateZones;
                    case TRIGGERTYPE.NoneFire: return Properties.Resources.NoneFire;
                    case TRIGGERTYPE.PerformanceMode: return Properties.Resources.PerformanceMode;
                    case TRIGGERTYPE.PreAlarm:
                        if (device == null)
                        {
                            return string.Format(Properties.Resources.TextSlashText, Properties.Resources.PreAlarm, Properties.Resources.TechnicalInput);
                        }
                        else if (device is Lorletor.Devices.Fire.MCIMInput)
                        {
                            return Properties.Resources.TechnicalInput;
                        }
                        else
                        {
                            return Properties.Resources.PreAlarm;
                        }
                    case TRIGGERTYPE.Reset: return Properties.Resources.Reset;
                    case TRIGGERTYPE.Silence: return Properties.Resources.Silence;
                    case TRIGGERTYPE.NotSet: return Properties.Resources.NotSet;
                    case TRIGGERTYPE.Cascade: return Properties.Resources.Cascade;
                    case TRIGGERTYPE.CustomTrigger: return Properties.Resources.CustomTrigger;
                    case TRIGGERTYPE.FPEFeedback: return Properties.Resources.FPEFeedback;
                    default: return string.Empty;
                }
            }

            /// <summary>
            /// The most allocated entries an input is allowed, exposed through MaxAllocation. The
            /// allocated list itself is not limited here.
            /// </summary>
            public const int MAX_ALLOCATION = 8;          

            /// <summary>
            /// Not serialised, because it only reports the constant.
            /// </summary>
            [XmlIgnoreAttribute]
            public int MaxAllocation
            {
                get { return FireInput.MAX_ALLOCATION; }
            }

            /// <summary>
            /// Holds a TRIGGERTYPE number as an int. A value outside the enum shows as an empty
            /// string.
            /// </summary>
            public int Trigger { get; set; }

            public bool NonLatching { get; set; }

            public bool DayNight { get; set; }

            public SettingsList<AllocatedEntry> Allocated { get; set; }

            /// <summary>
            /// One-based position on the device, as Configure assigns it. A bare new input has 0
            /// until one is given.
            /// </summary>
            public int Number { get; set; }

            public FireInputCascade Cascade { get; set; }

            public FireInput()
                : base()
            {
                this.Trigger = (int)TRIGGERTYPE.Fire;  // default is Fire trigger
                this.NonLatching = false;
                this.DayNight = false;
                this.Allocated = new SettingsList<AllocatedEntry>();
                this.Number = 0;
                // The cascade is always created here, and the sub-settings walk returns it without
                // a null check.
                this.Cascade = new FireInputCascade();
            }

            /// <summary>
            /// Create an instance of the derived concrete object that implements ISettings
            /// </summary>
            /// <returns>A returned object must not be references by any other instances, it must be totally and unreferenced copy</returns>
            protected override ISettings xNew()
            {
                return new SISettings.FireInput();
            }

            /// <summary>
            /// Perfroms a deep copy all the contents of obj into the current instance
            /// </summary>
            /// <param name="rhs">The instance of ISettings to base the current instance on</param>
            protected override void xCopyFrom(object obj)
            {
                // ! You must not add any class members in this section ! //

                base.xCopyFrom(obj);

                if (typeof(SISettings.FireInput).IsInstanceOfType(obj) == false)
                {
                    throw new InvalidCastException();
                }

                // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
                SISettings.FireInput lhs = (SISettings.FireInput)obj;

                // -- Demo Default Clone method
                this.Trigger = lhs.Trigger;
                this.NonLatching = lhs.NonLatching;
                this.DayNight = lhs.DayNight;
                this.Number = lhs.Number;
                this.Allocated = Settings.sSafeCopy(lhs.Allocated);
                // A null cascade in the source becomes null here. The sub-settings walk would then
                // return null, because it does not check.
                this.Cascade = Settings.sSafeCopy(lhs.Cascade);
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
                SISettings.FireInput rhs = obj as SISettings.FireInput;
                if (rhs == null) { return this.xRetNotEqual(); }

                // -- Demo Default Clone Equality method
                if (this.Trigger.Equals(rhs.Trigger)
                && this.NonLatching.Equals(rhs.NonLatching)
                && this.DayNight.Equals(rhs.DayNight)
                && this.Number.Equals(rhs.Number)
                && Collections.AllEquals(this.Allocated, rhs.Allocated)
                && object.Equals(this.Cascade, rhs.Cascade)
                )
                {
                }
                else
                {
                    return this.xRetNotEqual();
                }

                return true;
            }

            /// <summary>
            /// Gets a hash code for this instance
            /// </summary>
            /// <returns></returns>
            protected override int xHashCode()
            {
                int code = base.xHashCode();

                // -- Demo Default Hash Code method
                code ^= this.Trigger.GetHashCode();
                code ^= this.NonLatching.GetHashCode();
                code ^= this.DayNight.GetHashCode();
                code ^= Collections.GetHashCode(this.Allocated);
                // Hashes the same members that xEquals compares, so equal inputs get equal hashes.
                code ^= this.Number.GetHashCode();
                code ^= Settings.sSafeHash(this.Cascade);

                return code;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings settings in base.xEnumerateSubSettings())
                {
                    yield return settings;
                }

                foreach (ISettings settings in Settings.sSafeEnumerate(this.Allocated)) { yield return settings; }
                // Returned without a null check, unlike the allocated list, which relies on the
                // constructor always setting a cascade.
                yield return this.Cascade;
            }
        }

        /// <summary>
        /// The cascade delay for an input. This class derives from Settings rather than
        /// SettingsIdentifiable, so it carries no ID of its own.
        /// </summary>
        public class FireInputCascade : Settings
        {
            /// <summary>
            /// Declared here, but nothing in this class checks a count against it.
            /// </summary>
            public const int MAX_ALLOCATION = 7;

            public int DelaySecs { get; set; }

            public FireInputCascade()
                : base()
            {
                // A delay of zero seconds is the starting value.
                this.DelaySecs = 0;
            }

            /// <summary>
            /// Create an instance of the derived concrete object that implements ISettings
            /// </summary>
            /// <returns>A returned object must not be references by any other instances, it must be totally and unreferenced copy</returns>
            protected override ISettings xNew()
            {
                return new SISettings.FireInputCascade();
            }

            /// <summary>
            /// Perfroms a deep copy all the contents of obj into the current instance
            /// </summary>
            /// <param name="rhs">The instance of ISettings to base the current instance on</param>
            protected override void xCopyFrom(object obj)
            {
                // ! You must not add any class members in this section ! //

                base.xCopyFrom(obj);

                if (typeof(SISettings.FireInputCascade).IsInstanceOfType(obj) == false) { throw new InvalidCastException(); }

                // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
                SISettings.FireInputCascade lhs = (SISettings.FireInputCascade)obj;

                // -- Demo Default Clone method
                this.DelaySecs = lhs.DelaySecs;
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
                SISettings.FireInputCascade rhs = obj as SISettings.FireInputCascade;
                if (rhs == null) { return this.xRetNotEqual(); }

                // -- Demo Default Clone Equality method
                if (this.DelaySecs.Equals(rhs.DelaySecs))
                {
                    return true;
                }

                return this.xRetNotEqual();
            }

            /// <summary>
            /// Gets a hash code for this instance
            /// </summary>
            /// <returns></returns>
            protected override int xHashCode()
            {
                int code = base.xHashCode();

                // -- Demo Default Hash Code method
                code ^= this.DelaySecs.GetHashCode();

                return code;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings settings in base.xEnumerateSubSettings())
                {
                    yield return settings;
                }
            }
        }
    }
}
