/*
 * Gives the EasiCheck panel type its fixed capacities and features. EasiCheckPanel supplies the
 * device base type, and the supported devices are listed by reflection over the EasiCheck2Device
 * subclasses.
 */
using System;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.EasiCheckAll
{
    /// <summary>
    /// The EasiCheck panel, type ID 4: the type a retrieved configuration defaults to. Its
    /// capacities are stand-in figures, as no product data ships with the program.
    /// </summary>
    public class EasiCheck : EasiCheckPanel
    {
        public const int TYPEID = 4;

        /// <summary>
        /// Returns the constant, so an instance and the TYPEID field give the same ID.
        /// </summary>
        public override int TypeID { get { return TYPEID; } }
        public override int MaxZones { get { return 32; } }
        /// <summary>
        /// This is zero, as are the network size, the sounder, I/O and spur counts, and the sounder
        /// current.
        /// </summary>
        public override int MaxZoneLEDs { get { return 0; } }
        public override int MaxLoops { get { return 2; } }
        public override int MaxLoopDevices { get { return 126; } }
        /// <summary>
        /// The preferred count of 100 sits below the hard limit of 126 devices per loop.
        /// </summary>
        public override int MaxPreferedLoopDevices { get { return 100; } }
        public override int MaxNetworkSize { get { return 0; } }
        public override decimal MaxLoopCurrent { get { return 0.35M; } }
        public override decimal MaxSounderCurrent { get { return 0.0M; } }
        public override decimal LoopVoltage { get { return 28.0M; } }
        public override int MaxSoundersPerLoop { get { return 0; } }
        public override int MaxIOPerLoop { get { return 0; } }
        public override int MaxZMUSpurDevices { get { return 0; } }
        public override int ConventionalSounderOutputs { get { return 0; } }
        public override bool SupportFirmware { get { return true; } }
        public override bool SupportLogo { get { return false; } }
        public override bool SupportEventLog { get { return true; } }
        /// <summary>
        /// The name and description come from resources rather than literals.
        /// </summary>
        public override string TypeName { get { return Resources.EasiCheck; } }
        public override string TypeDescription { get { return Resources.EasiCheckDescription; } }
    }
}
