/*
 * Describes a panel that only marks a presence on the network. Every zone, loop, current and
 * sounder limit is zero, and its only non-zero capacity is a network size of 126. It supports no
 * devices and has no firmware, logo or event-log support. Its TypeID 0xff is the value that
 * Panel.sLoadPanelType maps straight to this class before any reflection scan. Panel.sLoadPanels
 * also yields a fresh instance of it first whenever network-presence panels are requested.
 */
using System;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.Common
{
    /// <summary>
    /// Represents the Ec0232 panel for display and 'sizing' purposes.
    /// </summary>
    public class Ec0232 : Panel
    {
        /// <summary>
        /// The ID of this type of panel.
        /// </summary>
        public const int TYPEID = 0xff;

        /// <summary>
        /// Return this PanelID.
        /// </summary>
        public override int TypeID { get { return TYPEID; } }

        public override int MaxZones { get { return 0; } }
        public override int MaxZoneLEDs { get { return 0; } }

        public override int MaxLoops { get { return 0; } }
        public override int MaxLoopDevices { get { return 0; } }
        public override int MaxPreferedLoopDevices { get { return 0; } }

        /// <summary>
        /// This is the one non-zero capacity in the class; the loop, zone and sounder limits above
        /// and below it all return zero.
        /// </summary>
        public override int MaxNetworkSize { get { return 126; } }

        public override decimal MaxLoopCurrent { get { return 0.0M; } }
        public override decimal MaxSounderCurrent { get { return 0.0M; } }
        public override decimal LoopVoltage { get { return 0.0M; } }

        public override int MaxSoundersPerLoop { get { return 0; } }
        public override int MaxIOPerLoop { get { return 0; } }
        public override int MaxZMUSpurDevices { get { return 0; } }
        public override int ConventionalSounderOutputs { get { return 0; } }

        public override bool SupportFirmware { get { return false; } }
        public override bool SupportLogo { get { return false; } }
        public override bool SupportEventLog { get { return false; } }

        public override System.Drawing.Image Image16 { get { return Resources.eco232_16; } }
        public override System.Drawing.Image Image32 { get { return Resources.eco232_32; } }
        public override System.Drawing.Image Image50 { get { return Resources.eco232_50; } }
        public override System.Drawing.Image Image64 { get { return Resources.eco232_64; } }

        public override Type DeviceType { get { return typeof(Lorletor.Devices.Common.Device); } }

        /// <summary>
        /// Empty, so sLoadEverything stores an empty device dictionary under key 0xff for this
        /// panel.
        /// </summary>
        public override Type[] SupportedDevices { get { return Type.EmptyTypes; } }
        public override string TypeName { get { return Resources.Ec0232; } }
        public override string TypeDescription { get { return Resources.Ec0232Description; } }

        /// <summary>
        /// True, so the reflection scan in sLoadPanels keeps this type only when
        /// includeNetPresenses is set.
        /// </summary>
        public override bool IsNetPresenceOnly { get { return true; } }

        /// <summary>
        /// False, so the reflection scan in sLoadPanels also needs includeNonEditable before it
        /// yields this type.
        /// </summary>
        public override bool IsEditableBySiteInstaller { get { return false; } }
    }
}
