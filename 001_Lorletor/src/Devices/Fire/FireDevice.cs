using System;
using System.Collections.Generic;
using Lorletor.Devices.Common;

namespace Lorletor.Devices.Fire
{
    /// <summary>Type IDs of the sounders and the I/O unit, as stored in a device's TypeID.</summary>
    public enum TYPE
    {
        MCX = 10,
        CD = 16,
        LS = 17,
        LST = 18,
        LSV = 19,
        LSM = 20,
        MLS = 21,
        MLST = 22,
        MLSV = 23,
        MLSM = 24,
        VAD = 25,
    }

    /// <summary>Panel input triggers, numbered as SISettings.FireInput.TRIGGERTYPE.</summary>
    public enum EFirePanelInputTrigger
    {
        Fire = 0,
        Fault = 1,
        Reset = 2,
        Silence = 3,
        Isolate = 5,
        PreAlarm = 6,
        Evacuate = 7,
    }

    /// <summary>Device input triggers; Isolate takes a list of addresses.</summary>
    public enum EFireInputTrigger
    {
        Isolate = 5,
    }

    /// <summary>Output and stage triggers, numbered as SISettings.FireOutputStage.TRIGGER.</summary>
    public enum EFireOutputInputTrigger
    {
        None = 0,
        Zone = 1,
        Panel = 2,
        Isolate = 4,
        ZoneFanoutLocal = 9,
    }

    /// <summary>UL panel output types, as sent to the panel.</summary>
    public enum EFireOutputType
    {
        NAC = 0xFFFF00,
        Relay = 0xFFFF01,
    }

    /// <summary>Any device on a fire loop.</summary>
    public abstract class FireDevice : Device
    {
    }

    /// <summary>
    /// A detector whose analogue value falls in one of three bands. A null band is not used; a
    /// value outside every band is a fault.
    /// </summary>
    public abstract class AnalogueFireDevice : FireDevice
    {
        private Range mOK = new Range(8, 44);
        private Range mPreAlarm = new Range(45, 54);
        private Range mAlarm = new Range(55, 255);

        public Range OK
        {
            get { return mOK; }
            set { mOK = value; mStateStale = true; }
        }

        public Range PreAlarm
        {
            get { return mPreAlarm; }
            set { mPreAlarm = value; mStateStale = true; }
        }

        public Range Alarm
        {
            get { return mAlarm; }
            set { mAlarm = value; mStateStale = true; }
        }

        protected override DeviceState xCalcState()
        {
            if (OK != null && OK.Contains(AnalogueValue0)) return DeviceState.Normal;
            if (PreAlarm != null && PreAlarm.Contains(AnalogueValue0)) return DeviceState.Warn;
            if (Alarm != null && Alarm.Contains(AnalogueValue0)) return DeviceState.DeviceAlarm;
            return DeviceState.Fault;
        }

        public override void CopySettingsTo(Device target)
        {
            AnalogueFireDevice t = target as AnalogueFireDevice;
            if (t != null)
            {
                // All three bands are set before the state is worked out once, so the target never
                // passes through a state given by a mix of its old and new bands.
                t.mOK = OK == null ? null : new Range(OK.Min, OK.Max);
                t.mPreAlarm = PreAlarm == null ? null : new Range(PreAlarm.Min, PreAlarm.Max);
                t.mAlarm = Alarm == null ? null : new Range(Alarm.Min, Alarm.Max);
                t.xUpdateState();
            }
        }
    }

    /// <summary>
    /// A device reporting a few fixed values, each meaning one state; any other value is a fault.
    /// </summary>
    public abstract class EnumeratingFireDevice : FireDevice
    {
        public Dictionary<byte, DeviceState> States { get; private set; }

        protected EnumeratingFireDevice(Dictionary<byte, DeviceState> states)
        {
            States = states;
        }

        protected override DeviceState xCalcState()
        {
            DeviceState s;
            return States.TryGetValue(AnalogueValue0, out s) ? s : DeviceState.Fault;
        }

        /// <summary>Call after changing States, so the state follows at once.</summary>
        public void StatesChanged()
        {
            xUpdateState();
        }

        public override void CopySettingsTo(Device target)
        {
            EnumeratingFireDevice t = target as EnumeratingFireDevice;
            if (t != null)
            {
                t.States = new Dictionary<byte, DeviceState>(States);
                t.StatesChanged();
            }
        }
    }

    public abstract class Sounder : FireDevice, ISounderType
    {
        public virtual bool HasBeacon
        {
            get { return false; }
        }

        public override string DeviceTypeName
        {
            get { return "Sounder " + ((TYPE)TypeID).ToString(); }
        }
    }

    public class OpticalDetector : AnalogueFireDevice
    {
        public const int TYPEID = 1;
        public override string DeviceTypeName { get { return "Optical detector"; } }
    }

    public class HeatDetector : AnalogueFireDevice
    {
        public const int TYPEID = 2;
        public override string DeviceTypeName { get { return "Heat detector"; } }
    }

    public class MultiSensorDetector : AnalogueFireDevice
    {
        public const int TYPEID = 3;
        public override string DeviceTypeName { get { return "Multi-sensor"; } }
    }

    public class CallPoint : EnumeratingFireDevice
    {
        public const int TYPEID = 4;
        public CallPoint()
            : base(new Dictionary<byte, DeviceState> { { 16, DeviceState.Normal }, { 64, DeviceState.DeviceAlarm } })
        {
        }
        public override string DeviceTypeName { get { return "Manual call point"; } }
    }

    public class MCIMInput : FireDevice, IInputDevice
    {
        public const int TYPEID = 5;
        public int MaxInputs { get { return 1; } }
        public override string DeviceTypeName { get { return "Input unit"; } }
    }

    public class FanController : FireDevice
    {
        public const int TYPEID = 6;
        public override string DeviceTypeName { get { return "Fan controller"; } }
    }

    public class Repeater : FireDevice
    {
        public const int TYPEID = 7;
        public const int MAX_CHANNELS = 8;
        public override string DeviceTypeName { get { return "Repeater"; } }

        /// <summary>Channels of a repeater of the given type; 0xFF is a repeater with no type yet.</summary>
        public static int sGetMaxChannels(int type)
        {
            return type == 0xFF ? 0 : MAX_CHANNELS;
        }
    }

    public class GasReleasePanel : FireDevice
    {
        public const int TYPEID = 8;
        public override string DeviceTypeName { get { return "Gas release panel"; } }
    }

    public class InputOutputUnit : FireDevice, IInputDevice, IOutputDevice
    {
        public const int TYPEID = (int)TYPE.MCX;
        public int MaxInputs { get { return 2; } }
        public int MaxOutputs { get { return 2; } }
        public override string DeviceTypeName { get { return "I/O unit"; } }
    }

    public class SounderCD : Sounder { public const int TYPEID = (int)TYPE.CD; }
    public class SounderLS : Sounder { public const int TYPEID = (int)TYPE.LS; }
    public class SounderLST : Sounder { public const int TYPEID = (int)TYPE.LST; }
    public class SounderLSV : Sounder { public const int TYPEID = (int)TYPE.LSV; }
    public class SounderLSM : Sounder { public const int TYPEID = (int)TYPE.LSM; }
    public class SounderMLS : Sounder { public const int TYPEID = (int)TYPE.MLS; }
    public class SounderMLST : Sounder { public const int TYPEID = (int)TYPE.MLST; }
    public class SounderMLSV : Sounder { public const int TYPEID = (int)TYPE.MLSV; }
    public class SounderMLSM : Sounder { public const int TYPEID = (int)TYPE.MLSM; }

    public class VisualAlarmDevice : Sounder
    {
        public const int TYPEID = (int)TYPE.VAD;
        public override bool HasBeacon { get { return true; } }
        public override string DeviceTypeName { get { return "Visual alarm"; } }
    }

    /// <summary>Sorts RF device types by what they sound.</summary>
    public class RFDevices
    {
        public enum DEVITECATEGORY
        {
            SOUND_SILENCE,
            SOUND,
            SOUND_BEACON,
        }

        public static DEVITECATEGORY sGetCategory(int type)
        {
            Sounder s = Device.sCreate(typeof(FireDevice), type, Device.FAILACTION.RETURN_NULL) as Sounder;
            if (s == null)
            {
                return DEVITECATEGORY.SOUND_SILENCE;
            }
            return s.HasBeacon ? DEVITECATEGORY.SOUND_BEACON : DEVITECATEGORY.SOUND;
        }
    }
}
