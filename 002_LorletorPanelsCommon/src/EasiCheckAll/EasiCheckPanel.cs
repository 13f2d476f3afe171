using System;
using System.Linq;
using Lorletor.Utils;
using Lorletor.Panels.Common;

namespace Lorletor.Panels.EasiCheckAll
{
    /// <summary>
    /// Base of the EasiCheck (emergency lighting) panel types, whose loops hold EasiCheck devices.
    /// </summary>
    public abstract class EasiCheckPanel : Panel
    {
        public override Type DeviceType { get { return typeof(Lorletor.Devices.EasiCheck.EasiCheck2Device); } }
        public override Type[] SupportedDevices { get { return Reflection.ImplementorsOf(DeviceType).ToArray(); } }
    }
}
