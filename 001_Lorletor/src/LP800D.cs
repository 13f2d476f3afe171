/*
 * Loop modes for the LP800 interface. LP800D covers v32 hardware, which must be told its loop type
 * right after the connect handshake: Fire uses 0x01 with 2 data bytes and FireDevice, Lighting
 * uses 0x00 with 3 data bytes and EasiCheck2Device. LP800_Orig behaves like fire mode but sends
 * nothing extra after connecting.
 */
using System;
using Lorletor.Devices.Common;
using Lorletor.Devices.EasiCheck;
using Lorletor.Devices.Fire;

namespace Lorletor
{
    public abstract class LP800D : LP800Base.LP800Mode
    {
        private const byte GENERAL_SET_LOOPTYPE = 0x63;

        protected abstract byte LoopMode { get; }

        /// <summary>
        /// Two exchanges in order: the set-loop-type command must be acknowledged, and then the
        /// LoopMode byte. A non-ACK reply to the mode byte means the hardware refused that loop
        /// type, hence NotSupportedException.
        /// </summary>
        public override void ConnectPost(LP800Base lp)
        {
            if (ReadByte(lp, GENERAL_SET_LOOPTYPE) != LP800Base.GENERAL_ACK)
            {
                throw new LP800Base.DidNotAcknowledgeException(lp);
            }
            if (ReadByte(lp, LoopMode) != LP800Base.GENERAL_ACK )
            {
                throw new NotSupportedException();
            }
        }
    }

    public class FireLP800 : LP800D
    {
        /// <summary>
        /// Two bytes per record: one analogue value and the dual-address flag.
        /// </summary>
        public override int DataBytes
        {
            get { return 2; }
        }

        public override Type DeviceClass
        {
            get { return typeof(Lorletor.Devices.Fire.FireDevice); }
        }

        /// <summary>
        /// Creates a FireDevice with DETECTOR fail action. The result is null if Device.sCreate
        /// returns something other than a FireDevice.
        /// </summary>
        public static Lorletor.Devices.Fire.FireDevice sCreate(int typeID)
        {
            return Device.sCreate(typeof(FireDevice), typeID, Device.FAILACTION.DETECTOR) as FireDevice;
        }

        protected override byte LoopMode
        {
            get { return 0x01; }
        }

        public override bool LightingMode
        {
            get { return false; }
        }
    }

    public class LightingLP800 : LP800D
    {
        /// <summary>
        /// Three bytes per record: AnalogueValue0, AnalogueValue1 and the dual-address flag.
        /// </summary>
        public override int DataBytes
        {
            get { return 3; }
        }

        public override Type DeviceClass
        {
            get { return typeof(Lorletor.Devices.EasiCheck.EasiCheck2Device); }
        }

        protected override byte LoopMode
        {
            get { return 0x00; }
        }

        public override bool LightingMode
        {
            get { return true; }
        }

        /// <summary>
        /// Creates an EasiCheck2Device with DETECTOR fail action. The as cast yields null for any
        /// other type.
        /// </summary>
        public static EasiCheck2Device CreateEC2(int typeID)
        {
            return Device.sCreate(typeof(Lorletor.Devices.EasiCheck.EasiCheck2Device), typeID, Device.FAILACTION.DETECTOR) as EasiCheck2Device;
        }
    }

    /// <summary>
    /// Default mode of LP800Base and the one chosen when v32 hardware is off. No loop-type command
    /// is sent after connecting.
    /// </summary>
    public class LP800_Orig : LP800Base.LP800Mode
    {
        public override int DataBytes
        {
            get { return 2; }
        }

        public override Type DeviceClass
        {
            get { return typeof(FireDevice); }
        }
        public override bool LightingMode
        {
            get { return false; }
        }

        public override void ConnectPost(LP800Base lp)
        {
            // no changes required.
        }
    }
}
