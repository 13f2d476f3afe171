using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;
using Lorletor.Panels.Common;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.FireAll
{
    /// <summary>
    /// Base of the fire panel types: their panel outputs and inputs and the enums whose numbers the
    /// site settings store in plain int fields.
    /// </summary>
    public abstract class FirePanel : Panel
    {
        /// <summary>
        /// Panel type IDs (DF6000 is 1). No type in this assembly has the CxPlus ID.
        /// </summary>
        public enum PANELTYPE
        {
            CxPlus = 2,
            RingFire250 = FireAll.RF_Panel.TYPEID,
        }

        /// <summary>
        /// Panel output types, stored in FirePanelOutput.Type and sent as the first byte of a panel
        /// output. The UL types are numbered last, above every byte value; the transfer sends them
        /// as 0xFFFF00 (NAC) and 0xFFFF01 (relay).
        /// </summary>
        public enum OUTPUTTYPE
        {
            SoundersPowerSupply = 0,
            ULPremier = 0xFFFF00,
            UL300M = 0xFFFF01,
        }

        /// <summary>
        /// Panel input types, stored in FirePanelInput.Type.
        /// </summary>
        public enum INPUTTYPE
        {
            Programmable = 0,
        }

        /// <summary>
        /// Device output stage triggers, the values FireOutputStage.Trigger holds (FireOutputStage.TRIGGER:
        /// Zones 1, Devices 4, Global 8, AnyZoneGroup2Devices 9).
        /// </summary>
        public enum OUTPUTTRIGGER
        {
            Input = 1,
            Calculation = 4,
            Disabled = 8,
            SAV = 9,
        }

        /// <summary>
        /// Loop input events, the values FireInput.Trigger holds (FireInput.TRIGGERTYPE:
        /// IsolateZones 4, IsolateAddresses 5, Cascade 12).
        /// </summary>
        public enum LOOPINPUTEVENT
        {
            Disable = 4,
            ClipIn = 5,
            Transponder = 12,
        }

        /// <summary>
        /// Panel output triggers, the values FirePanelOutput.Trigger holds (OutputInfo.TRIGGERTYPE).
        /// </summary>
        public enum PANELOUTPUTTRIGGER
        {
            ONGROUP = OutputInfo.TRIGGERTYPE.AnyZoneGroup2Devices,
        }

        public class OutputInfo
        {
            public enum TRIGGERTYPE
            {
                AnyZoneGroup2Devices = 1,
                Global = 8,
            }
        }

        /// <summary>
        /// What a panel output type accepts.
        /// </summary>
        public class PanelOutputInfo : OutputInfo
        {
            public bool SupportsDKGlobal { get; set; }
            public bool SupportsPulsing { get; set; }
            public bool SupportsDependencyTypeC { get; set; }
        }

        public class PanelOutput
        {
            public OUTPUTTYPE Type { get; set; }
            public int ULNumber { get; set; }

            public PanelOutputInfo CreateInfo()
            {
                return sGetInfo((int)Type);
            }
        }

        public class PanelInput
        {
            public INPUTTYPE Type { get; set; }
        }

        /// <summary>
        /// Returns what the output type accepts, or null for a type that is not known.
        /// </summary>
        public static PanelOutputInfo sGetInfo(int type)
        {
            switch ((OUTPUTTYPE)type)
            {
                case OUTPUTTYPE.SoundersPowerSupply:
                    return new PanelOutputInfo() { SupportsDKGlobal = true, SupportsPulsing = true, SupportsDependencyTypeC = true };
                case OUTPUTTYPE.ULPremier:
                case OUTPUTTYPE.UL300M:
                    return new PanelOutputInfo() { SupportsDKGlobal = false, SupportsPulsing = false, SupportsDependencyTypeC = false };
                default:
                    return null;
            }
        }

        public static string sToString(OUTPUTTYPE type)
        {
            switch (type)
            {
                case OUTPUTTYPE.SoundersPowerSupply: return Resources.SoundersPowerSupply;
                case OUTPUTTYPE.ULPremier: return Resources.ULPremier;
                case OUTPUTTYPE.UL300M: return Resources.UL300M;
                default: return Resources.Unknown;
            }
        }

        public static string sToString(OUTPUTTYPE type, int ulNumber)
        {
            return string.Format(Resources.TextSpaceNumber, sToString(type), ulNumber);
        }

        public virtual IEnumerable<PanelOutput> Outputs
        {
            get { yield return new PanelOutput() { Type = OUTPUTTYPE.SoundersPowerSupply }; }
        }

        public virtual IEnumerable<PanelInput> Inputs
        {
            get { yield return new PanelInput() { Type = INPUTTYPE.Programmable }; }
        }

        public virtual bool MaySupportZoneGroups { get { return true; } }

        public override Type DeviceType { get { return typeof(Lorletor.Devices.Fire.FireDevice); } }
        public override Type[] SupportedDevices { get { return Reflection.ImplementorsOf(DeviceType).ToArray(); } }
    }
}
