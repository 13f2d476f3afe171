/*
 * Drives an LP800 loop interface over a serial port with a single-byte command protocol. Connect
 * opens the port, handshakes, and lets the selected LP800Mode finish setup. The addressing
 * commands fill mDevices through readAddressingData, and ReadAnalogueValues then updates those
 * devices. Every command locks rs232 and detaches rs232_DataReceived while it runs, then
 * reattaches it in finally. Handshaking decides whether an ACK exchange wraps each command.
 */
using System;
using System.IO.Ports;
using Lorletor.Devices.Common;
using System.Collections.Generic;
using Lorletor.Devices;
using Lorletor.LP800.Properties;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace Lorletor
{
    public class LP800Base : LoopConnector, LoopConnector.ISupportAddressing, LoopConnector.ISupportTestLED
    {
        /// <summary>
        /// Flags, so Before | After (3) handshakes on both sides of a command, and 0 skips both.
        /// </summary>
        [Flags]
        public enum HandShakingLevel
        {
            Before = 0x1,
            After = 0x2,
        }

        /// <summary>
        /// Logs GeneralError through ld while it is being constructed, so each throw of this
        /// exception or its subclasses writes one log entry. ld must not be null.
        /// </summary>
        public class LoopDeviceException : Exception
        {
            public LoopDeviceException(LP800Base ld)
            {
                ld.LogEvent(Messages.GeneralError);
            }
        }

        public class UnexpectedReplyException : LoopDeviceException
        {
            public UnexpectedReplyException(LP800Base ld)
                : base(ld)
            {
            }
        }

        public class DidNotAcknowledgeException : UnexpectedReplyException
        {
            public DidNotAcknowledgeException(LP800Base ld)
                : base(ld)
            {
            }
        }

        #region Mode Classes
        /// <summary>
        /// Strategy for hardware variants: how many analogue bytes each device reports, which
        /// device class to create, and any extra setup after the connect handshake.
        /// </summary>
        public abstract class LP800Mode
        {
            public abstract int DataBytes { get; }
            public abstract Type DeviceClass { get; }
            public abstract bool LightingMode { get; }

            public abstract void ConnectPost(LP800Base lp);

            /// <summary>
            /// Subclasses outside LP800Base cannot call its protected ReadByte. This nested helper
            /// forwards to it, sending b and returning the one-byte reply.
            /// </summary>
            protected byte ReadByte(LP800Base lp, byte b)
            {
                return lp.ReadByte(b);
            }
        }

        /// <summary>
        /// Stays LP800_Orig until ReadSettings or an accepted Configure replaces it.
        /// </summary>
        private LP800Mode Mode = new LP800_Orig();
        #endregion

        /// <summary>
        /// Public so LP800D can check replies. The same value also appears as a stray trailing byte
        /// handled in readAddressingData.
        /// </summary>
        public const byte GENERAL_ACK = 0x0A;
        public const byte GENERAL_NACK = 0x64;
        private const byte GENERAL_SEND_ANALOG_VALUES = 0x46;
        private const byte GENERAL_RESETDUALADDRFLAG = 0x62;
        private const byte GENERAL_REQ_SOFTADDR = 0x4C;
        private const byte GENERAL_SEND_SOFTADDR = 0x50;
        private const byte GENERAL_REQ_DELETEADDRS = 0x41;
        private const byte GENERAL_REQ_ADDRESSES = 0x56;
        private const byte GENERAL_SEND_ADDRESSES = 0x57;
        private const byte GENERAL_REQ_ADDRESSESRANGE = 0x60;
        private const byte GENERAL_SEND_ADDRESSESRANGE = 0x61;
        private const byte GENERAL_TESTLED_ON = 0x58;
        private const byte GENERAL_TESTLED_OFF = 0x59;
        private const byte EVENT_DUAL_ADDRESS = 0x90;

        /// <summary>
        /// Read by every command method to decide whether to call handshake before and/or after the
        /// command.
        /// </summary>
        public HandShakingLevel Handshaking = HandShakingLevel.Before;

        protected SerialPort rs232;
        private int BytesToRead
        {
            get { return rs232.BytesToRead; }
        }

        public string PortName;

        public override bool Configured
        {
            get { return (PortName != null); }
        }

        public override bool Connected
        {
            get { return (rs232 != null) && rs232.IsOpen; }
        }

        public override string ConnectTarget
        {
            get { return PortName; }
        }

        /// <summary>
        /// About 81.8 ms per device. With 10 devices xPostRetrieveDelay sleeps (int)818.18 = 818
        /// ms.
        /// </summary>
        private const double REFRESH_TIME_PER_DEVICE = 3600.0 / 44.0;

        public override Type DeviceClass
        {
            get
            {
                return Mode.DeviceClass;
            }
        }

        public static string ConnectorName
        {
            get { return Messages.ConnectorName; }
        }

        public int DataBytes
        {
            get { return Mode.DataBytes; }
        }

        /// <summary>
        /// Reflects over the public types of this assembly. IsSubclassOf is false for LP800Base
        /// itself, so only derived types are listed.
        /// </summary>
        public static List<Type> SupportedLoops
        {
            get
            {
                List<Type> l = new List<Type>();
                Assembly a = Assembly.GetExecutingAssembly();
                foreach (Type t in a.GetExportedTypes())
                {
                    if (t.IsSubclassOf(typeof(LP800Base)))
                    {
                        l.Add(t);
                    }
                }
                return l;
            }
        }

        public override Image Logo16
        {
            get { return Lorletor.LP800.Properties.Messages.LP800_small; }
        }

        public override Image Logo32
        {
            get { return Lorletor.LP800.Properties.Messages.LP800_small; }
        }

        /// <summary>
        /// The order is fixed. Any previous port is disposed first, then the new port (9600 8N1, 12
        /// s read timeout) must answer the ACK handshake before the mode's ConnectPost runs. On any
        /// failure the half-open port is disposed and the exception is rethrown, leaving Connected
        /// false.
        /// </summary>
        public override void Connect(object mainWindow)
        {
            MainWindow = mainWindow;
            Disconnect();
            // ensure that there is a disconnection done before connecting - this may be fudge.
            try
            {
                rs232 = new SerialPort(PortName, 9600, Parity.None, 8, StopBits.One);
                rs232.ReadTimeout = 12000;
                rs232.Open();
                handshake();
                Mode.ConnectPost(this);
            }
            catch
            {
                if (rs232 != null)
                {
                    rs232.Dispose();
                    rs232 = null;
                }
                throw;
            }
        }

        public override object MainWindow { get; set; }

        public override void Disconnect()
        {
            if (rs232 != null)
            {
                rs232.Dispose();
                rs232 = null;
                xClearData();
            }
        }

        /// <summary>
        /// Throws unless mainWindow is a Form, because the dialog needs an owner. A Cancel result
        /// leaves PortName, Mode and the settings unchanged and returns false.
        /// </summary>
        public override bool Configure(object mainWindow)
        {
            MainWindow = mainWindow;
            Form f = MainWindow as Form;
            if (f == null)
            {
                throw new Exception("MainWindow not set.");
            }
            using (Lorletor.LP800.Configure dlg = new Lorletor.LP800.Configure(this.PortName, this.Mode))
            {
                if (dlg.ShowDialog(f) == DialogResult.OK)
                {
                    this.PortName = dlg.Port;
                    // Mode must be assigned before IsLightingMode is read below, or the saved
                    // LoopType would describe the old mode.
                    this.Mode = dlg.Mode;
                    Settings.Default.CommPort = dlg.Port;
                    Settings.Default.v32Hardware = (dlg.Mode is LP800D);
                    Settings.Default.LoopType = (this.IsLightingMode) ? "Lighting" : "Fire";
                    try
                    {
                        // A failed save is swallowed. The new port and mode still apply for this
                        // session, and the method still returns true.
                        Settings.Default.Save();
                    }
                    catch
                    {
                        // if the settings file has locally changed people will have no opportunity to rectify things.
                    }
                    return true;
                }
            }
            return false;
        }

        public override bool IsLightingMode
        {
            get
            {
                return (Mode is LightingLP800);
            }
        }

        /// <summary>
        /// Reverses what Configure saves. A missing or unreadable v32Hardware setting counts as
        /// true, a failed HandShakingLevel read falls back to Before, and any LoopType other than
        /// "Lighting" (null included) selects Fire.
        /// </summary>
        public override void ReadSettings()
        {
            PortName = Settings.Default.CommPort;
            string LoopType = Settings.Default.LoopType;
            bool v32 = true;
            try
            {
                Handshaking = (HandShakingLevel)Settings.Default.HandShakingLevel;
            }
            catch
            {
                Handshaking = HandShakingLevel.Before;
            }
            try
            {
                v32 = Settings.Default.v32Hardware;
            }
            catch
            {
                v32 = true;
            }
            if (v32)
            {
                if (LoopType == "Lighting")
                {
                    Mode = new LightingLP800();
                }
                else
                {
                    Mode = new FireLP800();
                }
            }
            else
            {
                Mode = new LP800_Orig();
            }
        }

        /// <summary>
        /// Takes whatever is buffered at this moment, which may be nothing. Each byte is logged as
        /// received.
        /// </summary>
        protected byte[] ReadAllData()
        {
            byte[] allData = new byte[rs232.BytesToRead];
            int count = rs232.Read(allData, 0, allData.Length);
            foreach (byte b in allData)
            {
                LogComm(CommDirection.RX, b);
            }
            return allData;
        }

        protected void SendMessage(byte message)
        {
            byte[] writeBuffer = new byte[1];
            writeBuffer[0] = message;

            rs232.Write(writeBuffer, 0, writeBuffer.Length);
            LogComm(CommDirection.TX, message);
        }

        /// <summary>
        /// Blocks until a byte arrives or the 12 s ReadTimeout set in Connect expires, in which
        /// case SerialPort throws.
        /// </summary>
        protected byte ReadByte()
        {
            byte result = (byte)rs232.ReadByte();
            LogComm(CommDirection.RX, result);
            return result;
        }

        protected byte ReadByte(byte m_command)
        {
            SendMessage(m_command);
            return ReadByte();
        }

        protected byte[] ReadNBytes(int count)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = ReadByte();
            }
            return result;
        }
        /// <summary>
        /// Waits a fixed second and then returns only what arrived by then, so slower replies are
        /// cut short.
        /// </summary>
        protected byte[] ReadBytes(byte m_command)
        {
            SendMessage(m_command);
            Thread.Sleep(1000);
            return ReadAllData();
        }
        /// <summary>
        /// Sends ACK and requires ACK back. Any other byte throws DidNotAcknowledgeException, which
        /// also logs GeneralError.
        /// </summary>
        protected void handshake()
        {
            if (ReadByte(GENERAL_ACK) != GENERAL_ACK)
            {
                throw new DidNotAcknowledgeException(this);
            }
        }

        /// <summary>
        /// Called after a command's polling loop has seen data. The first byte may be an ACK, which
        /// is acknowledged and skipped. Otherwise the device list arrives, or NACK means no list.
        /// Any other code throws.
        /// </summary>
        private void readAddressingData()
        {
            lock (rs232)
            {
                byte b;
                b = ReadByte();
                SendMessage(GENERAL_ACK);
                // ACK is sent whatever the first byte was. Only an ACK first byte causes a second
                // read for the real reply code.
                if (b == GENERAL_ACK)
                {
                    b = ReadByte();
                }
                switch (b)
                {
                    case GENERAL_SEND_SOFTADDR:
                    case GENERAL_SEND_ADDRESSES:
                    case GENERAL_SEND_ADDRESSESRANGE:
                        // add the devices
                        mDualAddresses.Clear();
                        bool readExtra = false;
                        do
                        {
                            byte subAddr = (byte)(mDevices.Count + 1);
                            // Every record is one count byte followed by 4 data bytes. Byte 0 is
                            // replaced by the running sub-address, starting at 1 (after a reread,
                            // after the devices already read). The loop stops
                            // once mDevices reaches the count just read.
                            int DevCount = ReadByte();
                            try
                            {
                                // Example: with count byte 2, the first record becomes sub-address
                                // 1. Then 1 < 2, so a new count byte is read and the second record
                                // becomes sub-address 2. With 2 >= 2 the loop ends with no further
                                // count byte read.
                                while (mDevices.Count < DevCount)
                                {
                                    byte[] dat = this.ReadNBytes(4);
                                    dat[0] = subAddr;
                                    // table 6 of hardware manual specifies this device mapping (it is seriously strange)
                                    if ((dat[1] >= 0x1C) && (dat[1] <= 0x1F))
                                    {
                                        dat[1] += 0x04;
                                    }
                                    int DevType = dat[1];
                                    Device d = Device.sCreateAddress(this.DeviceClass, DevType, subAddr, Device.FAILACTION.SENSOR);
                                    // Each device gets this connector and forwards its state
                                    // changes to DeviceStateChanged before joining mDevices.
                                    d.LoopConnection = this;
                                    d.OnStateChanged += this.DeviceStateChanged;
                                    mDevices.Add(d);
                                    LogEvent(string.Format(Messages.SoftAddressFoundDevice, this.mDevices.Count, DevCount, d.DeviceTypeName));
                                    if (mDevices.Count >= DevCount) break;
                                    DevCount = ReadByte();
                                    subAddr++; // increment the extended Address
                                }
                                readExtra = false;
                            }
                            catch
                            {
                                // there is an annoyance where theres a #10 at the end of the read of devices - if so we just do a reread.
                                if ((DevCount == GENERAL_ACK) && (!readExtra))
                                {
                                    readExtra = true;
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        } while (readExtra);
                        break;
                    default:
                        throw new UnexpectedReplyException(this);
                    case GENERAL_NACK: break;
                }
            }
            // Set even when the reply was NACK, so PreAddressExisting becomes allowed after any
            // successful addressing read.
            this.PreAddressExistingEnabled = true; // by reading addresses we must have found some if they are still there, we can do a preaddressing read using existing for faster results.
        }

        /// <summary>
        /// Builds a connector of type t by reflection. t must derive from LP800Base, or
        /// InvalidOperationException is thrown. It must also have a public (string, CommEvent,
        /// TextEvent, HandShakingLevel) constructor, or NotImplementedException is thrown.
        /// </summary>
        public static Lorletor.Devices.Common.LoopConnector Connect(Type t, string port, CommEvent c, TextEvent e, HandShakingLevel hs)
        {
            if (!t.IsSubclassOf(typeof(LP800Base)))
            {
                throw new InvalidOperationException();
            }

            System.Reflection.ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(string), typeof(CommEvent), typeof(TextEvent), typeof(HandShakingLevel) });

            if (ci == null)
            {
                throw new NotImplementedException();
            }
            return ci.Invoke(new object[] { port, c, e, hs }) as LP800Base;
        }

        public void SoftAddress()
        {
            lock (rs232)
            {
                // The DataReceived handler reads and discards all buffered bytes. Left attached,
                // it would consume the replies this method reads synchronously. Detaching it also
                // keeps the polling loop's BytesToRead check meaningful.
                rs232.DataReceived -= rs232_DataReceived;
                // The list is cleared before the exchange. If the command fails part way, mDevices
                // holds only the devices read so far.
                mDevices.Clear();
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte(GENERAL_REQ_SOFTADDR) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    // The request is resent every 5 seconds until at least one reply byte is
                    // buffered.
                    do
                    {
                        SendMessage(GENERAL_SEND_SOFTADDR);
                        Thread.Sleep(5000);
                    } while (BytesToRead == 0);
                    this.readAddressingData();
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                    // Waits in proportion to the device count before returning, so callers only
                    // continue once analogue values can be expected.
                    this.xPostRetrieveDelay();
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        /// <summary>
        /// Skips the GENERAL_REQ_ADDRESSES request and the post-retrieve delay that PreAddress
        /// uses. It needs a prior addressing read, which is recorded in PreAddressExistingEnabled.
        /// </summary>
        public override void PreAddressExisting()
        {
            lock (rs232)
            {
                if (!this.PreAddressExistingEnabled)
                {
                    throw new Exception(Messages.SearchRequired);
                }
                rs232.DataReceived -= rs232_DataReceived;
                mDevices.Clear();
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    do
                    {
                        SendMessage(GENERAL_SEND_ADDRESSES);
                        Thread.Sleep(1000);
                    } while (BytesToRead == 0);
                    this.readAddressingData();
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }

        }

        /// <summary>
        /// Two acknowledged bytes come first, the range request and then range itself. Only then is
        /// the list polled for every 2 seconds.
        /// </summary>
        public void PreAddress(byte range)
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                mDevices.Clear();
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte(GENERAL_REQ_ADDRESSESRANGE) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    if (ReadByte(range) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    do
                    {
                        SendMessage(GENERAL_SEND_ADDRESSESRANGE);
                        Thread.Sleep(2000);
                    } while (BytesToRead == 0);
                    this.readAddressingData();
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                    this.xPostRetrieveDelay();
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        public void PreAddress()
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                mDevices.Clear();
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte(GENERAL_REQ_ADDRESSES) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    do
                    {
                        SendMessage(GENERAL_SEND_ADDRESSES);
                        Thread.Sleep(2000);
                    } while (BytesToRead == 0);
                    this.readAddressingData();
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                    this.xPostRetrieveDelay();
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        /// <summary>
        /// Reply ACK means no data. GENERAL_SEND_ANALOG_VALUES is acknowledged and followed by one
        /// record per known device, so this must run after an addressing read has filled mDevices.
        /// </summary>
        public override void ReadAnalogueValues()
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }

                    do
                    {
                        SendMessage(GENERAL_SEND_ANALOG_VALUES);
                        Thread.Sleep(1000);
                    }
                    while (rs232.BytesToRead == 0);

                    byte b = ReadByte();
                    if (b != GENERAL_SEND_ANALOG_VALUES && b != GENERAL_ACK)
                    {
                        throw new UnexpectedReplyException(this);
                    }
                    if (b == GENERAL_SEND_ANALOG_VALUES)
                    {
                        SendMessage(GENERAL_ACK);
                        // Each record is an address byte plus DataBytes bytes. With DataBytes 2
                        // and 3 devices, 9 bytes are read.
                        byte[] buffer = ReadNBytes(mDevices.Count * (1 + DataBytes));
                        // In a fire record at i = 3, buffer[3] is the address, buffer[4] goes to
                        // AnalogueValue0, and buffer[5] is the dual-address flag. Lighting records
                        // have AnalogueValue0, AnalogueValue1 and the flag at i + 3.
                        for (int i = 0; i < buffer.Length; i += 1 + DataBytes)
                        {
                            byte address = buffer[i];
                            foreach (Device d in mDevices)
                            {
                                if (d.Address == address)
                                {
                                    for (int j = 0; j < DataBytes - 1; j++)
                                    {
                                        // The device class must expose settable AnalogueValue0 up
                                        // to AnalogueValue{DataBytes-2} properties that accept a
                                        // byte, or this reflection call fails.
                                        d.GetType().GetProperty(String.Format("AnalogueValue{0}", j)).GetSetMethod().Invoke(d, new object[] { buffer[i + 1 + j] });
                                    }
                                    // A nonzero flag is reported only once per address until
                                    // readAddressingData clears mDualAddresses.
                                    if (
                                        (buffer[i + DataBytes] != 0) &&
                                        (!mDualAddresses.Contains(address))
                                    )
                                    {
                                        mDualAddresses.Add(address);
                                        if (this.HasOnDualAddressFound)
                                        {
                                            DualAddressFound(d);
                                        }
                                        else
                                        {
                                            Console.WriteLine("Dual address received: Address {0} Type {1}", d.Address, d.TypeID);
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        /// <summary>
        /// address is cast to a byte, so values above 255 wrap (257 is sent as 1). The command byte
        /// and the address must each be acknowledged.
        /// </summary>
        public void TestLED(int address, bool onOff)
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                try
                {
                    LogEvent(string.Format(Messages.SetTestLedBegin, address));
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte((onOff ? GENERAL_TESTLED_ON : GENERAL_TESTLED_OFF)) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    if (ReadByte((byte)address) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                    LogEvent(Messages.SetTestLedComplete);
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        public void RemoveAddresses()
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte(GENERAL_REQ_DELETEADDRS) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                    // Fixed 2 second pause after the delete command before the port is handed
                    // back.
                    Thread.Sleep(2000);
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        protected override void xSendResetDualAddressFlag()
        {
            lock (rs232)
            {
                rs232.DataReceived -= rs232_DataReceived;
                try
                {
                    if ((Handshaking & HandShakingLevel.Before) != 0)
                    {
                        handshake();
                    }
                    if (ReadByte(GENERAL_RESETDUALADDRFLAG) != GENERAL_ACK)
                    {
                        throw new DidNotAcknowledgeException(this);
                    }
                    if ((Handshaking & HandShakingLevel.After) != 0)
                    {
                        handshake();
                    }
                }
                finally
                {
                    rs232.DataReceived += rs232_DataReceived;
                }
            }
        }

        #region ISupportAddressing Members
        /// <summary>
        /// Explicit interface members that expose the base class's Devices and DeviceCount
        /// unchanged.
        /// </summary>
        List<Device> LoopConnector.ISupportTestLED.Devices
        {
            get { return this.Devices; }
        }

        int LoopConnector.ISupportTestLED.DeviceCount
        {
            get { return this.DeviceCount; }
        }

        /// <summary>
        /// Runs only between commands, since each command detaches it. Any bytes that arrive then
        /// are drained and written to the console as hex, e.g. " 0x0a".
        /// </summary>
        private void rs232_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort s = sender as SerialPort;
            byte[] b;
            // Locks the same SerialPort object the commands lock, so draining never overlaps a
            // command's exchange.
            lock (sender)
            {
                b = new byte[s.BytesToRead];
                s.Read(b, 0, b.Length);
            }
            Console.Write("Unexpected serial data");
            foreach (byte id in b)
            {
                Console.Write(" 0x{0:x2}", id);
            }
            Console.WriteLine();
        }

        protected void xPostRetrieveDelay()
        {
            LogEvent(Messages.AwaitingAVs);
            Thread.Sleep((int)(REFRESH_TIME_PER_DEVICE * DeviceCount));
        }
        #endregion
    }
}
