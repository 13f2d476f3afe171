using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Lorletor.Devices.Common
{
    /// <summary>
    /// A device on a loop, and the catalogue of device types. Each concrete device class carries a
    /// TYPEID constant; sCreate finds the class for a type ID by reflection over the loaded
    /// assemblies, as Panel.sLoadPanel does for panels.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// What sCreate and sCreateFromDeviceType do when the type cannot be found or built. Each
        /// name callers use stands for one of four actions.
        /// </summary>
        public enum FAILACTION
        {
            THROW = 0,
            EXCEPTION = THROW,
            ThrowException = THROW,
            DEFAULT = THROW,
            RETURN_NULL = 1,
            NULL = RETURN_NULL,
            ReturnNull = RETURN_NULL,
            thenReturnNull = RETURN_NULL,
            Return = RETURN_NULL,
            RETURN_UNKNOWN = 2,
            UNKNOWN = RETURN_UNKNOWN,
            NEWDEV = RETURN_UNKNOWN,
            Fault = RETURN_UNKNOWN,
            SENSOR = RETURN_UNKNOWN,
            DETECTOR = RETURN_UNKNOWN,
            CreateBase = 3,
        }

        /// <summary>The state worked out from the analogue values; several names per state.</summary>
        public enum DeviceState
        {
            Normal = 0,
            OK = Normal,
            DeviceNormal = Normal,
            Warn = 1,
            Warning = Warn,
            DevicePreAlarm = Warn,
            DeviceAlarm = 2,
            Fault = 3,
            DeviceFault = Fault,
            RefreshFailure = Fault,
            Other = 4,
            Away = Other,
        }

        public delegate void DeviceEvent(Device d);

        /// <summary>An inclusive band of analogue values.</summary>
        public class Range
        {
            public byte Min { get; set; }
            public byte Max { get; set; }

            public Range(byte min, byte max)
            {
                Min = min;
                Max = max;
            }

            public bool Contains(byte value)
            {
                return value >= Min && value <= Max;
            }
        }

        public event DeviceEvent OnStateChanged;
        public event DeviceEvent OnLEDChanged;

        protected int mTypeID;
        private byte mAnalogueValue0;
        private byte mAnalogueValue1;
        private bool mTestLED;
        private DeviceState mState = DeviceState.Other;
        /// <summary>Set when a setting changes; the state is worked out again when next read.</summary>
        protected bool mStateStale;
        private static Image msImage64;
        private static Image msImage50;

        public Device()
        {
            FieldInfo f = GetType().GetField("TYPEID");
            if (f != null && f.IsLiteral)
            {
                mTypeID = Convert.ToInt32(f.GetRawConstantValue());
            }
        }

        public byte Address { get; set; }

        public virtual int TypeID
        {
            get { return mTypeID; }
        }

        /// <summary>The base device stands for every type, as in the device filter.</summary>
        public virtual string DeviceTypeName
        {
            get { return "All devices"; }
        }

        public LoopConnector LoopConnection { get; set; }

        /// <summary>Set by the loop connector through reflection, so the setters stay public.</summary>
        public byte AnalogueValue0
        {
            get { return mAnalogueValue0; }
            set
            {
                mAnalogueValue0 = value;
                xUpdateState();
            }
        }

        public byte AnalogueValue1
        {
            get { return mAnalogueValue1; }
            set
            {
                mAnalogueValue1 = value;
                xUpdateState();
            }
        }

        public virtual string AnalogueValue0Display
        {
            get { return AnalogueValue0.ToString(); }
        }

        public virtual string AnalogueValue1Display
        {
            get { return "-"; }
        }

        public DeviceState State
        {
            get
            {
                if (mStateStale)
                {
                    xUpdateState();
                }
                return mState;
            }
        }

        public string StatusText
        {
            get { return sGetStatusText(State); }
        }

        /// <summary>
        /// Switches the device's test LED through its loop connector; the new value is kept only
        /// when the connector accepted it.
        /// </summary>
        public bool TestLED
        {
            get { return mTestLED; }
            set
            {
                LoopConnector.ISupportTestLED l = LoopConnection as LoopConnector.ISupportTestLED;
                if (l == null)
                {
                    throw new NotImplementedException();
                }
                l.TestLED(Address, value);
                mTestLED = value;
                DeviceEvent e = OnLEDChanged;
                if (e != null)
                {
                    e(this);
                }
            }
        }

        /// <summary>Device art is a blank placeholder.</summary>
        public virtual Image DeviceImage64
        {
            get { return msImage64 ?? (msImage64 = new Bitmap(64, 64)); }
        }

        public virtual Image DeviceImageBoxed50
        {
            get { return msImage50 ?? (msImage50 = new Bitmap(50, 50)); }
        }

        /// <summary>Devices with inputs or outputs carry cause and effect to the panel.</summary>
        public virtual bool UploadCauseAndEffect
        {
            get { return this is IInputDevice || this is IOutputDevice; }
        }

        /// <summary>Copies the user-adjustable settings, if the device has any.</summary>
        public virtual void CopySettingsTo(Device target)
        {
        }

        /// <summary>A zero reading means nothing answers at the address.</summary>
        protected virtual DeviceState xCalcState()
        {
            return AnalogueValue0 == 0 ? DeviceState.Fault : DeviceState.Normal;
        }

        /// <summary>Raises OnStateChanged when the state worked out from the values changes.</summary>
        protected void xUpdateState()
        {
            mStateStale = false;
            DeviceState s = xCalcState();
            if (s != mState)
            {
                mState = s;
                DeviceEvent e = OnStateChanged;
                if (e != null)
                {
                    e(this);
                }
            }
        }

        public static string sGetStatusText(DeviceState state)
        {
            switch (state)
            {
                case DeviceState.Normal: return "Normal";
                case DeviceState.Warn: return "Pre-alarm";
                case DeviceState.DeviceAlarm: return "Alarm";
                case DeviceState.Fault: return "Fault";
                default: return "Not read";
            }
        }

        /// <summary>
        /// Builds the device class derived from baseType (or baseType itself) whose TYPEID is
        /// typeID.
        /// </summary>
        public static Device sCreate(Type baseType, int typeID, FAILACTION failAction)
        {
            foreach (Type t in xImplementors(baseType))
            {
                FieldInfo f = t.GetField("TYPEID");
                if (f != null && f.IsLiteral && Convert.ToInt32(f.GetRawConstantValue()) == typeID)
                {
                    return sCreateFromDeviceType(t, failAction);
                }
            }
            return xFail(baseType, typeID, failAction, null);
        }

        public static Device sCreateAddress(Type baseType, int typeID, byte address, FAILACTION failAction)
        {
            Device d = sCreate(baseType, typeID, failAction);
            if (d != null)
            {
                d.Address = address;
            }
            return d;
        }

        public static Device sCreateFromDeviceType(Type type, FAILACTION failAction)
        {
            try
            {
                return (Device)type.GetConstructor(Type.EmptyTypes).Invoke(null);
            }
            catch (Exception e)
            {
                return xFail(type, 0, failAction, e);
            }
        }

        private static Device xFail(Type type, int typeID, FAILACTION failAction, Exception inner)
        {
            switch (failAction)
            {
                case FAILACTION.RETURN_NULL:
                    return null;
                case FAILACTION.RETURN_UNKNOWN:
                    return new Unknown(0, typeID);
                case FAILACTION.CreateBase:
                    Device d = new Device();
                    d.mTypeID = typeID;
                    return d;
                default:
                    throw new NotSupportedException(string.Format("Device type {0} of {1} is not known.", typeID, type.Name), inner);
            }
        }

        /// <summary>Concrete types deriving from baseType in the assemblies that can hold devices.</summary>
        private static IEnumerable<Type> xImplementors(Type baseType)
        {
            Assembly own = typeof(Device).Assembly;
            string ownName = own.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    if (a != own && !a.GetReferencedAssemblies().Any(r => r.Name == ownName))
                    {
                        continue;
                    }
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                catch
                {
                    continue;
                }
                foreach (Type t in types)
                {
                    if (!t.IsAbstract && (t == baseType || t.IsSubclassOf(baseType)))
                    {
                        yield return t;
                    }
                }
            }
        }
    }

    /// <summary>A device whose type ID no device class knows.</summary>
    public class Unknown : Device
    {
        public Unknown(int address, int typeID)
        {
            Address = (byte)address;
            mTypeID = typeID;
        }

        public override string DeviceTypeName
        {
            get { return string.Format("Unknown ({0})", TypeID); }
        }
    }

    /// <summary>An address expected on the loop where no device answers.</summary>
    public class Missing : Device
    {
        public override string DeviceTypeName
        {
            get { return "Missing"; }
        }
    }

    public interface ISounderType
    {
    }

    public interface IScaelType
    {
    }

    public interface IRFHybridType
    {
    }

    public interface IInputDevice
    {
        int MaxInputs { get; }
    }

    public interface IOutputDevice
    {
        int MaxOutputs { get; }
    }
}
