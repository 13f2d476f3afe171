using System;
using Lorletor.Utils;
using System.Xml.Serialization;

namespace Lorletor.SI.Config
{
    partial class SISettings
    {
        /// <summary>
        /// Sounder settings: a tone and a volume, each stored as an int.
        /// </summary>
        public class FireSounder : SettingsIdentifiable
        {
            /// <summary>
            /// The enum values are the stored numbers, so reordering or renumbering them changes
            /// what saved files mean.
            /// </summary>
            public enum TONE { Continuous = 0, TwoTone = 1, SlowWhoop = 2 }
            public enum VOLUME { Low = 0, Medium = 1, High = 2 }

            /// <summary>
            /// Stored as an int rather than TONE, so any number loads without error. Values outside
            /// the enum show as an empty string in sToString.
            /// </summary>
            public int Tone { get; set; }

            public int Volume { get; set; }

            /// <summary>
            /// Gives the display text for a tone, or an empty string for a number that has no enum
            /// member.
            /// </summary>
            public static string sToString(SISettings.FireSounder.TONE value)
            {
                switch (value)
                {
                    case TONE.Continuous: return Properties.Resources.ToneContinuous;
                    case TONE.TwoTone: return Properties.Resources.ToneTwoTone;
                    case TONE.SlowWhoop: return Properties.Resources.ToneSlowWhoop;
                    default: return string.Empty;
                }
            }

            public static string sToString(SISettings.FireSounder.VOLUME value)
            {
                switch (value)
                {
                    case VOLUME.Low: return Properties.Resources.VolumeLow;
                    case VOLUME.Medium: return Properties.Resources.VolumeMed;
                    case VOLUME.High: return Properties.Resources.VolumeHigh;
                    default: return string.Empty;
                }
            }

            /// <summary>
            /// A new sounder starts at Continuous tone and Low volume, both 0.
            /// </summary>
            public FireSounder()
                : base()
            {
                this.Tone = 0;
                this.Volume = 0;
            }

            /// <summary>
            /// Create an instance of the derived concrete object that implements ISettings
            /// </summary>
            /// <returns>A returned object must not be references by any other instances, it must be totally and unreferenced copy</returns>
            protected override ISettings xNew()
            {
                return new SISettings.FireSounder();
            }

            /// <summary>
            /// Perfroms a deep copy all the contents of obj into the current instance
            /// </summary>
            /// <param name="rhs">The instance of ISettings to base the current instance on</param>
            protected override void xCopyFrom(object obj)
            {
                // ! You must not add any class members in this section ! //

                base.xCopyFrom(obj);

                // Runs after the base copy, so a wrong-type source throws only after the base
                // members have been copied.
                if (typeof(SISettings.FireSounder).IsInstanceOfType(obj) == false)
                {
                    throw new InvalidCastException();
                }

                // -- Casting always allowed bar null reference, but fiddling with casting in case we believe it prone to human design error
                SISettings.FireSounder lhs = (SISettings.FireSounder)obj;

                // -- Demo Default Clone method
                this.Tone = lhs.Tone;
                this.Volume = lhs.Volume;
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
                SISettings.FireSounder rhs = obj as SISettings.FireSounder;
                if (rhs == null) { return this.xRetNotEqual(); }

                // -- Demo Default Clone Equality method
                if (!this.Tone.Equals(rhs.Tone)
                || !this.Volume.Equals(rhs.Volume)
                )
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
                // ! You must not add any class members in this section ! //

                int code = base.xHashCode();

                // -- Demo Default Hash Code method
                code ^= this.Tone.GetHashCode();
                // Uses the same two fields as xEquals, so equal sounders always hash alike.
                code ^= this.Volume.GetHashCode();

                return code;
            }
        }
    }
}
