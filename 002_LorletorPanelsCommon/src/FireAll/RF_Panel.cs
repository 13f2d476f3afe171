using System;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.FireAll
{
    /// <summary>
    /// The radio (RF) fire panel, type ID 10: its devices are commissioned by radio, so the GUI does
    /// not add or remove them, and it has no zone groups (the transfer neither sends nor keeps
    /// them). Its capacities are stand-in figures.
    /// </summary>
    public class RF_Panel : FirePanel
    {
        public const int TYPEID = 10;

        public override int TypeID { get { return TYPEID; } }
        public override bool IsRF { get { return true; } }
        public override bool MaySupportZoneGroups { get { return false; } }
        public override int MaxZones { get { return 250; } }
        public override int MaxZoneLEDs { get { return 0; } }
        public override int MaxLoops { get { return 1; } }
        public override int MaxLoopDevices { get { return 250; } }
        public override int MaxPreferedLoopDevices { get { return 250; } }
        public override int MaxNetworkSize { get { return 63; } }
        public override decimal MaxLoopCurrent { get { return 0.35M; } }
        public override decimal MaxSounderCurrent { get { return 1.5M; } }
        public override decimal LoopVoltage { get { return 28.0M; } }
        public override int MaxSoundersPerLoop { get { return 250; } }
        public override int MaxIOPerLoop { get { return 250; } }
        public override int MaxZMUSpurDevices { get { return 0; } }
        public override int ConventionalSounderOutputs { get { return 0; } }
        public override bool SupportFirmware { get { return true; } }
        public override bool SupportLogo { get { return false; } }
        public override bool SupportEventLog { get { return true; } }
        public override string TypeName { get { return Resources.RF_Panel; } }
        public override string TypeDescription { get { return Resources.RF_PanelDescription; } }
    }
}
