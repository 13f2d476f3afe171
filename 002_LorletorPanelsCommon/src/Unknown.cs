/*
 * Serves as a fallback panel for a type ID with no specific implementation. It reports zero zones,
 * loops, devices, sounders and I/O, supports no firmware, logo or event log, and lists no
 * supported devices. It still exposes fixed network-size and loop electrical limits, uses "no
 * entry" images and the base Device type, and keeps the type ID it was constructed with.
 */
using System;
using System.Drawing;
using Lorletor.Utils;
using Lorletor.Devices.Common;
using Lorletor.Panels.Common.Properties;

namespace Lorletor.Panels.Common
{
	public class Unknown : Panel
	{
		/// <summary>
		/// Set only in a constructor and returned by TypeID, so an unknown panel still reports the
		/// number it was created for.
		/// </summary>
		readonly int mTypeID;

		public override int TypeID { get { return mTypeID; } }
		public override int MaxZones { get { return 0; } }
		public override int MaxZoneLEDs { get { return 0; } }
		public override int MaxLoops { get { return 0; } }
		public override int MaxLoopDevices { get { return 0; } }
		public override int MaxPreferedLoopDevices { get { return 0; } }
		/// <summary>
		/// Unlike the zero capacities, the network size and the electrical limits below return
		/// fixed non-zero values.
		/// </summary>
		public override int MaxNetworkSize { get { return 126; } }
		public override decimal MaxLoopCurrent { get { return 0.35M; } }
		public override decimal MaxSounderCurrent { get { return 1.5M; } }
		public override decimal LoopVoltage { get { return 28.0M; } }
		public override int MaxSoundersPerLoop { get { return 0; } }
		public override int MaxIOPerLoop { get { return 0; } }
		public override int MaxZMUSpurDevices { get { return 0; } }
		public override int ConventionalSounderOutputs { get { return 0; } }
		public override bool SupportFirmware { get { return false; } }
		public override bool SupportLogo { get { return false; } }
		public override bool SupportEventLog { get { return false; } }
		public override Type DeviceType { get { return typeof(Device); } }
		public override string TypeName { get { return Resources.Unknown; } }
		public override string TypeDescription { get { return Resources.Unknown; } }
		/// <summary>
		/// Returns an empty array rather than null, so callers can enumerate it safely.
		/// </summary>
		public override Type[] SupportedDevices { get { return Type.EmptyTypes; } }
		public override Image Image16 { get { return Resources.noentry16; } }
		public override Image Image32 { get { return Resources.noentry32; } }
		public override Image Image64 { get { return Resources.noentry64; } }

		/// <summary>
		/// The parameterless form records type ID 0.
		/// </summary>
		public Unknown() { mTypeID = 0; }
		public Unknown(int typeID) { mTypeID = typeID; }
	}
}
