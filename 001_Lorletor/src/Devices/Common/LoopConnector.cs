using System;
using System.Collections.Generic;
using System.Drawing;

namespace Lorletor.Devices.Common
{
    /// <summary>
    /// A driver for a piece of loop test hardware. The program finds the concrete connectors by
    /// reflection; each one needs a public parameterless constructor and a static ConnectorName.
    /// </summary>
    public abstract class LoopConnector
    {
        public enum CommDirection
        {
            RX,
            TX,
        }

        public delegate void CommEvent(CommDirection dir, byte data);
        public delegate void TextEvent(string text);

        public interface ISupportAddressing
        {
            void SoftAddress();
            void PreAddress();
            void PreAddress(byte range);
            void RemoveAddresses();
        }

        public interface ISupportTestLED
        {
            List<Device> Devices { get; }
            int DeviceCount { get; }
            void TestLED(int address, bool on);
        }

        /// <summary>Every byte sent or received.</summary>
        public event CommEvent CommLogger;
        /// <summary>Progress and error messages.</summary>
        public event TextEvent EventLogger;
        public event Device.DeviceEvent OnDeviceStateChanged;
        public event Device.DeviceEvent OnDualAddressFound;

        protected List<Device> mDevices = new List<Device>();
        /// <summary>Addresses already reported as dual addressed.</summary>
        protected List<byte> mDualAddresses = new List<byte>();

        public abstract bool Configured { get; }
        public abstract bool Connected { get; }
        public abstract string ConnectTarget { get; }
        public abstract Type DeviceClass { get; }
        public abstract Image Logo16 { get; }
        public abstract Image Logo32 { get; }
        public abstract object MainWindow { get; set; }
        public abstract bool IsLightingMode { get; }

        public abstract void Connect(object mainWindow);
        public abstract void Disconnect();
        public abstract bool Configure(object mainWindow);
        public abstract void ReadSettings();
        public abstract void PreAddressExisting();
        public abstract void ReadAnalogueValues();
        protected abstract void xSendResetDualAddressFlag();

        /// <summary>The devices found by the last addressing read.</summary>
        public List<Device> Devices
        {
            get { return mDevices; }
        }

        public int DeviceCount
        {
            get { return mDevices.Count; }
        }

        /// <summary>Set once addresses have been read, so they can be read again without addressing.</summary>
        public bool PreAddressExistingEnabled { get; protected set; }

        public bool DualAddress(byte address)
        {
            return mDualAddresses.Contains(address);
        }

        /// <summary>
        /// Forgets the dual addresses reported so far and tells the hardware to clear its flags, so
        /// each one is reported again if it is still there.
        /// </summary>
        public void ResetDualAddressFlag()
        {
            mDualAddresses.Clear();
            xSendResetDualAddressFlag();
        }

        protected bool HasOnDualAddressFound
        {
            get { return OnDualAddressFound != null; }
        }

        protected void DualAddressFound(Device d)
        {
            Device.DeviceEvent e = OnDualAddressFound;
            if (e != null)
            {
                e(d);
            }
        }

        protected void DeviceStateChanged(Device d)
        {
            Device.DeviceEvent e = OnDeviceStateChanged;
            if (e != null)
            {
                e(d);
            }
        }

        protected void LogEvent(string text)
        {
            TextEvent e = EventLogger;
            if (e != null)
            {
                e(text);
            }
        }

        protected void LogComm(CommDirection dir, byte data)
        {
            CommEvent e = CommLogger;
            if (e != null)
            {
                e(dir, data);
            }
        }

        protected void xClearData()
        {
            mDevices.Clear();
            mDualAddresses.Clear();
            PreAddressExistingEnabled = false;
        }
    }
}
