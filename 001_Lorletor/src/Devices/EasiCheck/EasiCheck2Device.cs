/*
 * Emergency lighting device classes that Device.sCreate finds by their TYPEID constants when it is
 * given EasiCheck2Device as the base type.
 */
using System;
using Lorletor.Devices.Common;

namespace Lorletor.Devices.EasiCheck
{
    /// <summary>A device on an emergency lighting loop; it reports two analogue values.</summary>
    public abstract class EasiCheck2Device : Device
    {
        /// <summary>
        /// Shows the second reading, where the base Device shows a dash.
        /// </summary>
        public override string AnalogueValue1Display
        {
            get { return AnalogueValue1.ToString(); }
        }
    }

    public class EmergencyLuminaire : EasiCheck2Device
    {
        /// <summary>
        /// OpticalDetector also has ID 1, so only the base type passed to sCreate tells the two
        /// apart.
        /// </summary>
        public const int TYPEID = 1;
        public override string DeviceTypeName { get { return "Emergency light"; } }
    }

    public class ScaelDevice : EasiCheck2Device, IScaelType
    {
        public const int TYPEID = 2;
        public override string DeviceTypeName { get { return "Scael device"; } }
    }
}
