/*
 * Moves an EasiCheck panel's configuration over a serial port in either direction, using tagged
 * packets. The shared base class fixes the serial line settings and defines the tag and flag
 * values. Retrieve waits for a 0xFF byte and then reads packets until EndData or a null packet. It
 * routes each packet by tag to a parser that fills a new ECPanel, creating loops and zones as
 * devices refer to them. Send waits for a StartSend packet and counts its packets. It then sends
 * general settings, every device loop by loop, each test schedule in its own packet, and finally
 * an EndData packet, advancing progress one stage per step.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Lorletor.SI.Config;

namespace Lorletor.SI.EasiCheckTrans
{
  public abstract class ECConfigTransfer : ECTransfer
  {
    /// <summary>
    /// Volts per cell: Retrieve derives a SCAEL device's Voltage as cell count times this, so 4
    /// cells give 24.
    /// </summary>
    public const int CELL_VOLTAGE = 6;

    /// <summary>
    /// Packet tag values shared by both directions; an EndData packet ends the data stream.
    /// </summary>
    public enum TAG
    {
      EndData = 0,
      StartSend = 32,
      ConfigGenSettings = 33,
      ConfigSCAELDevice = 34,
      ConfigTestSchedule = 35,
      Reserved1 = 36,
      ConfigSlaveDevice = 37,
      Count
    }

    public enum DEVICEFLAGS
    {
      /// <summary>
      /// Bit inside the upper six flag bits of a slave packet's byte 4, whose lower two bits hold
      /// the top of the current value.
      /// </summary>
      IgnoreCurrent = 0x08
    }

    protected delegate void ProcessPacket(byte[] packet);

    public ECConfigTransfer(String title)
      : base(title)
    { }

    /// <summary>
    /// Both directions use 38400 baud, 8 data bits, no parity, two stop bits, no handshake and a 5
    /// second timeout.
    /// </summary>
    protected override Lorletor.Utils.SerialConfig xSpawnSerialConfig(string comPort)
    {
      Lorletor.Utils.SerialConfig retVal = new Lorletor.Utils.SerialConfig();

      retVal.Port = comPort;
      retVal.TimeOutMS = 5000;
      retVal.Baud = 38400;
      retVal.DataBits = 8;
      retVal.Parity = Parity.None;
      retVal.StopBits = StopBits.Two;
      retVal.HandShake = Handshake.None;

      return retVal;
    }
    #region Retrieve from Panel
    public class Retrieve : ECConfigTransfer
    {
      /// <summary>
      /// Maps a packet tag to its parser; tags with no entry, such as StartSend or Reserved1, are
      /// read and ignored.
      /// </summary>
      private Dictionary<int, ProcessPacket> mTagHandlers;

      protected SISettings.ECPanel mRecvSettings;

      public Retrieve(String title)
        : base(title)
      {
        mTagHandlers = new Dictionary<int, ProcessPacket>();
        mTagHandlers[(int)TAG.ConfigGenSettings] = xProcessGeneralSettings;
        mTagHandlers[(int)TAG.ConfigSCAELDevice] = xProcessScaelSettings;
        mTagHandlers[(int)TAG.ConfigSlaveDevice] = xProcessSlaveSettings;
        mTagHandlers[(int)TAG.ConfigTestSchedule] = xProcessTestSchedule;
        
        mCtrl.ShowSteps(false);
      }

      protected override void xTransfer()
      {
        // A fresh panel is built on every transfer so nothing carries over from an earlier run.
        mRecvSettings = new SISettings.ECPanel();
        mRecvSettings.CreateAllNewIDs();

        xHandshake();

        Packet packet;
        bool first = true;

        // Only the first call gets first set to true; the loop ends on a null packet or an EndData
        // tag.
        while ((packet = xReceivePacket(true, true, first)) != null)
        {
          mCtrl.EnsureShouldContinue();
          first = false;

          if (packet.Tag == (int)TAG.EndData)
            break;

          ProcessPacket processPacket;
          // Packets under two bytes are skipped, so every parser can read at least the loop and
          // address bytes.
          if (packet.Data.Length >= 2 &&
              mTagHandlers.TryGetValue(packet.Tag, out processPacket) && processPacket != null)
            processPacket(packet.Data);
        }

        // Zones are normalized only after all packets are in, since devices may add zones in any
        // order.
        mRecvSettings.NormalizeZones();
        mCtrl.RecordResultSuccess(mRecvSettings);
      }

      private void xHandshake()
      {
        mCtrl.RecordTry(Properties.Resources.AwaitingHandshake, true);
        // Blocks with no timeout until the panel sends a 0xFF byte to start the transfer.
        xAwaitByteNoTimeOut(0xFF);
        mCtrl.RecordTry(Properties.Resources.ReceivingData, true);
      }

      private void xProcessGeneralSettings(byte[] packet)
      {
        // Bytes 1 and 2 give the sender's total packet count, which becomes the number of progress
        // stages.
        if (packet.Length > 2)
        {
          mCtrl.StartFirstStage(1, xMakeShort(packet[1], packet[2]));
          mRecvSettings.Address = 0;
        }
        // The panel text begins at byte 12.
        if (packet.Length > 13)
          mRecvSettings.Text = xDecodeString(packet, 12);
        if (packet.Length > 45)
        {
          // Any exception from this assignment is swallowed, so InputMode keeps its previous value
          // and parsing goes on.
          try { mRecvSettings.InputMode = packet[45]; }
          catch { }
        }
        // A packet of 54 bytes or more carries type and RF data; a shorter one falls back to
        // TypeID 4.
        if (packet.Length > 53)
        {
          mRecvSettings.TypeID = packet[46];

          // 24-bit serial sent least significant byte first: bytes 0x01, 0x02, 0x03 give 0x030201.
          mRecvSettings.RFSerial = (packet[49] << 16) + (packet[48] << 8) + packet[47];
          mRecvSettings.RFSystemFreq = packet[50];
          mRecvSettings.RFSystemID = packet[51];
          mRecvSettings.RFOffsetCalibrationRSSI = packet[52];
          mRecvSettings.RFOffsetCalibrationFreq = packet[53];
        }
        else
          mRecvSettings.TypeID = 4;

        // The panel definition for TypeID supplies MaxLoops, and every loop from 1 to MaxLoops
        // that is missing is created empty, so the result lists loops even when they have no
        // devices.
        Lorletor.Panels.Common.Panel panel = Panels.Common.Panel.sLoadPanel(typeof(Panels.EasiCheckAll.EasiCheckPanel), mRecvSettings.TypeID, Devices.Common.Device.FAILACTION.DEFAULT);
        for (int loopNum = 1; loopNum <= panel.MaxLoops; loopNum++)
        {
          if (mRecvSettings.FindLoop(loopNum) != null)
            continue;
          SISettings.ECLoop loop = new SISettings.ECLoop();
          loop.CreateAllNewIDs();
          loop.Number = loopNum;

          mRecvSettings.Loops.Add(loop);
        }

        mCtrl.RecordDone(String.Format(Properties.Resources.ReceivedText, Properties.Resources.GeneralSettings), false);
        mCtrl.StartNextStage(1);
      }

      private void xProcessScaelSettings(byte[] packet)
      {
        SISettings.ECDevice device = null;
        SISettings.ECLoop loop = null;

        // A device needs at least 39 bytes; a shorter packet adds nothing but still advances
        // progress below.
        if (packet.Length > 38)
        {
          // Parse out the device settings
          device = new SISettings.ECDevice();
          device.CreateAllNewIDs();
          device.IsScael = true;

          loop = mRecvSettings.FindLoop(packet[0]);
          if (loop == null)
          {
            loop = new SISettings.ECLoop();
            loop.CreateAllNewIDs();
            loop.Number = packet[0];

            mRecvSettings.Loops.Add(loop);
          }

          device.Address = packet[1];
          device.ZoneNumber = packet[2];

          // Byte 3 holds the cell type in bits 0 to 2 and the cell count in the high nibble: 0x43
          // gives type 3 and 4 cells, so Voltage is 24.
          device.CellTypeID = packet[3] & 0x7;
          device.Cells = (packet[3] >> 4) & 0xf;
          device.Voltage = ((packet[3] >> 4) & 0xf) * CELL_VOLTAGE;
          // Power travels in units of 10, so a byte of 25 gives 250.
          device.Power = packet[4] * 10;
          device.Text = xDecodeString(packet, 5);
          device.TypeID = packet[38];
        }

        // Any packet longer than 41 bytes also passed the 38-byte check, so device is set here.
        if (packet.Length > 41)
          device.RFSerial = (packet[41] << 16) + (packet[40] << 8) + packet[39];

        if (device != null)
        {
          xAddDevice(loop, device);
          mCtrl.RecordDone(String.Format(Properties.Resources.ReceivedText, Properties.Resources.ScaelDevice), String.Format(Properties.Resources.AddressNumber, device.Address), false);
        }

        mCtrl.StartNextStage(1);
      }

      private void xProcessSlaveSettings(byte[] packet)
      {
        SISettings.ECDevice device = null;
        SISettings.ECLoop loop = null;

        if (packet.Length > 38)
        {
          // Parse out the device settings
          device = new SISettings.ECDevice();
          device.CreateAllNewIDs();
          device.IsScael = false;

          loop = mRecvSettings.FindLoop(packet[0]);
          if (loop == null)
          {
            loop = new SISettings.ECLoop();
            loop.CreateAllNewIDs();
            loop.Number = packet[0];

            mRecvSettings.Loops.Add(loop);
          }

          device.Address    = packet[1];
          // Zone 0 is raised to 1, so a slave always lands in a real zone.
          device.ZoneNumber = Math.Max(packet[2], (byte)1);
          device.TypeID     = packet[38];

          // Current is 10 bits: byte 3 plus bits 0 and 1 of byte 4. Bytes 0x2C and 0x09 give 0x12C
          // = 300, and the 0x08 flag sets IgnoreCurrent.
          device.Current = packet[3] + ((packet[4] & 0x3) << 8);
          device.Text    = xDecodeString(packet, 5);


          int flags = packet[4] & 0xfc;
          device.IgnoreCurrent = (flags & (int)DEVICEFLAGS.IgnoreCurrent) > 0;
        }

        if (device != null)
        {
          xAddDevice(loop, device);
          mCtrl.RecordDone(String.Format(Properties.Resources.ReceivedText, Properties.Resources.SlaveDevice), String.Format(Properties.Resources.AddressNumber, device.Address), false);
        }

        mCtrl.StartNextStage(1);
      }

      private void xProcessTestSchedule(byte[] packet)
      {
        if (packet.Length > 0)
        {
          // Byte 0 is the test count and each test is 9 bytes from offset+1. The loop stops when
          // the count runs out or the next record would run past the end. With one test in a
          // 10-byte packet, offset 0 passes (9 < 10) and the count then reaches zero.
          int numTests = packet[0] & 0xff;

          for (int offset = 0;
               numTests > 0 && offset + 9 < packet.Length; // TestCount, then per test: Zone, Year, Month, Day, Hour, Minute, IntervalLSB, IntervalMSB, Duration
               offset += 9, numTests--)
          {
            mCtrl.EnsureShouldContinue();
            SISettings.ECTest test = new SISettings.ECTest();
            test.CreateAllNewIDs();

            test.ZoneNumber    = packet[offset + 1] & 0x7f;
            // Year is stored as an offset from 2000, month uses the low nibble, day the low six
            // bits, and seconds are always zero.
            test.Time          = new DateTime(2000 + (packet[offset + 2] & 0xff), packet[offset + 3] & 0xf, packet[offset + 4] & 0x3f, packet[offset + 5] & 0xff, packet[offset + 6] & 0xff, 0);
            // Interval is 13 bits, with its top in the low 5 bits of byte 8, and the mode is in
            // that byte's top 3 bits. Bytes 0x10 and 0x41 give interval 0x110 = 272 and mode 2.
            test.Interval      = xMakeShort(packet[offset + 7], (byte)(packet[offset + 8] & 0x1f));
            test.IntervalMode  = (packet[offset + 8] >> 5) & 0x7;
            test.Duration      = packet[offset + 9] & 0xff;

            // The test list is created only when the first test arrives.
            if (mRecvSettings.ECTests == null)
              mRecvSettings.ECTests = new Lorletor.Utils.SettingsList<SISettings.ECTest>();
            mRecvSettings.ECTests.Add(test);

            mCtrl.RecordDone(String.Format(Properties.Resources.ReceivedText, Properties.Resources.TestSchedule), String.Format(Properties.Resources.TestNumber, mRecvSettings.ECTests.Count), false);
            mCtrl.StartNextStage(1);
          }
        }
      }

      private void xAddDevice(SISettings.ECLoop loop, SISettings.ECDevice device)
      {
        // Type IDs 64 to 70 are remapped to 1 to 7; other values stay as they are.
        if (device.TypeID >= 64 && device.TypeID <= 70)
          device.TypeID -= 63;
        loop.Devices.Add(device);

        // Each loop gets a zone entry the first time one of its devices names that zone number.
        SISettings.ECLoopZone zone = loop.FindZone(device.ZoneNumber);
        if (zone == null)
        {
          zone = new SISettings.ECLoopZone();
          zone.CreateAllNewIDs();
          zone.Number = device.ZoneNumber;

          loop.Zones.Add(zone);
        }
      }
    }
    #endregion
    #region Send to Panel
    /// <summary>
    /// Pairs the panel to send with the panel total, which is written as one byte of the general
    /// settings packet.
    /// </summary>
    public class SendSettings
    {
      public SISettings.ECPanel Panel;
      public int TotalPanels;

      public SendSettings(SISettings.ECPanel panel, int totalPanels)
      {
        Panel = panel;
        TotalPanels = totalPanels;
      }
    }

    public class Send : ECConfigTransfer
    {
      protected SendSettings mSendSettings;

      public Send(SendSettings settings, String title)
        : base(title)
      {
        mSendSettings = settings;
        mCtrl.ShowSteps(false);
      }

      protected override void xTransfer()
      {
        if (mSendSettings == null || mSendSettings.Panel == null)
          throw new Exception(Properties.Resources.NoSettings);

        xHandshake();

        // Packets are counted before anything is sent, because the general settings packet carries
        // the total and the receiver uses it for its stage count.
        int packets = 1; // general
        foreach (SISettings.ECLoop loop in mSendSettings.Panel.EnumerateECLoops(false))
          packets += loop.Devices.Count;
        if (mSendSettings.Panel.ECTests != null)
          packets += mSendSettings.Panel.ECTests.Count;

        xSendGeneralSettings(packets);
        foreach (SISettings.ECLoop loop in mSendSettings.Panel.EnumerateECLoops(true))
        {
          foreach (SISettings.ECDevice device in loop.EnumerateECDevices(true))
          {
            mCtrl.EnsureShouldContinue();
            xSendDevice(loop.Number, device);
          }
        }
        if (mSendSettings.Panel.ECTests != null)
        {
          int testNo = 1;
          foreach (SISettings.ECTest test in mSendSettings.Panel.ECTests)
          {
            mCtrl.EnsureShouldContinue();
            xSendTestSchedule(testNo++, test);
          }
        }

        xSendComplete();
        mCtrl.RecordResultSuccess(mSendSettings.Panel);
      }

      /// <summary>
      /// Discards every packet until one arrives tagged StartSend.
      /// </summary>
      private void xHandshake()
      {
        mCtrl.RecordTry(Properties.Resources.AwaitingHandshake, true);

        Packet response;
        do
        {
          mCtrl.EnsureShouldContinue();
          response = xReceivePacket(false, false, false);
        } while (response.Tag != (int)TAG.StartSend);

        mCtrl.RecordTry(Properties.Resources.SendingData, true);
      }

      private void xSendGeneralSettings(int packets)
      {
        mCtrl.StartFirstStage(1, packets);

        Packet packet = new Packet();
        packet.AckReq = true;
        packet.Tag = (int)TAG.ConfigGenSettings;

        List<byte> data = new List<byte>(54);

        // Sends the current local time, with the year as an offset from 2000, as it is for test
        // times.
        DateTime now = DateTime.Now;
        data.Add(0x00);
        xWriteShort(data, packets);
        data.Add(0x00);
        data.Add((byte)mSendSettings.TotalPanels);
        data.Add((byte)(now.Year - 2000));
        data.Add((byte)now.Month);
        data.Add((byte)now.Day);
        data.Add((byte)now.Hour);
        data.Add((byte)now.Minute);
        data.Add((byte)now.Second);
        data.Add((byte)mSendSettings.Panel.Address);

        xEncodeString(data, 32, mSendSettings.Panel.Text);
        data.Add((byte)mSendSettings.Panel.InputMode);
        data.Add((byte)mSendSettings.Panel.TypeID);

        // RF serial is written least significant byte first, matching Retrieve's reassembly; bits
        // above 23 are dropped.
        data.Add((byte)((mSendSettings.Panel.RFSerial & 0x00ff) >> 0));
        data.Add((byte)((mSendSettings.Panel.RFSerial & 0xff00) >> 8));
        data.Add((byte)((mSendSettings.Panel.RFSerial & 0xff0000) >> 16));
        data.Add((byte)mSendSettings.Panel.RFSystemFreq);
        data.Add((byte)mSendSettings.Panel.RFSystemID);
        data.Add((byte)mSendSettings.Panel.RFOffsetCalibrationRSSI);
        data.Add((byte)mSendSettings.Panel.RFOffsetCalibrationFreq);

        packet.Data = data.ToArray();
        
        xSendPacket(packet);

        mCtrl.RecordDone(String.Format(Properties.Resources.SentText, Properties.Resources.GeneralSettings), false);
        mCtrl.StartNextStage(1);
      }

      private void xSendDevice(int loop, SISettings.ECDevice device)
      {
        if (device.IsScael)
          xSendDeviceScael(loop, device);
        else
          xSendDeviceSlave(loop, device);
      }

      private void xSendDeviceScael(int loop, SISettings.ECDevice device)
      {
        Packet packet = new Packet();
        packet.AckReq = true;
        packet.Tag = (int)TAG.ConfigSCAELDevice;

        List<byte> data = new List<byte>(42);

        data.Add((byte)loop);
        data.Add((byte)device.Address);
        data.Add((byte)device.ZoneNumber);
        // The inverse of Retrieve's byte 3 decoding; Voltage is not sent because the receiver
        // rebuilds it from the cell count.
        data.Add((byte)((device.CellTypeID & 0x7) | ((device.Cells & 0xf) << 4)));
        // Power is sent in units of 10, so 250 goes as 25 and any remainder is lost.
        data.Add((byte)((device.Power / 10) & 0xff));
        xEncodeString(data, 32, device.Text);
        data.Add((byte)device.TypeID);

        data.Add((byte)((device.RFSerial & 0x00ff) >> 0));
        data.Add((byte)((device.RFSerial & 0xff00) >> 8));
        data.Add((byte)((device.RFSerial & 0xff0000) >> 16));

        packet.Data = data.ToArray();

        xSendPacket(packet);

        mCtrl.RecordDone(String.Format(Properties.Resources.SentText, Properties.Resources.ScaelDevice), String.Format(Properties.Resources.AddressNumber, device.Address), false);
        mCtrl.StartNextStage(1);
      }

      private void xSendDeviceSlave(int loop, SISettings.ECDevice device)
      {
        Packet packet = new Packet();
        packet.AckReq = true;
        packet.Tag = (int)TAG.ConfigSlaveDevice;

        // The flag byte only ever carries IgnoreCurrent, masked below into the bits above the
        // current.
        byte flags = 0x00;
        if (device.IgnoreCurrent)
          flags |= (int)DEVICEFLAGS.IgnoreCurrent;

        List<byte> data = new List<byte>(38);

        data.Add((byte)loop);
        data.Add((byte)device.Address);
        data.Add((byte)device.ZoneNumber);
        data.Add((byte)(device.Current & 0xff));
        // Current bits 8 and 9 go in the low two bits with the flags above them, so current 300
        // with IgnoreCurrent becomes 0x2C, 0x09.
        data.Add((byte)((device.Current & 0x300) >> 8 | (flags & 0xfc)));
        xEncodeString(data, 32, device.Text);
        data.Add((byte)device.TypeID);

        packet.Data = data.ToArray();

        xSendPacket(packet);

        mCtrl.RecordDone(String.Format(Properties.Resources.SentText, Properties.Resources.SlaveDevice), String.Format(Properties.Resources.AddressNumber, device.Address), false);
        mCtrl.StartNextStage(1);
      }

      private void xSendTestSchedule(int testNo, SISettings.ECTest test)
      {
        Packet packet = new Packet();
        packet.AckReq = true;
        packet.Tag = (int)TAG.ConfigTestSchedule;

        List<byte> data = new List<byte>(42);

        // Each test goes in its own packet with a count of 1, and testNo is used only for the
        // progress text.
        data.Add((byte)1); // number of tests sent
        data.Add((byte)(test.ZoneNumber & 0x7f));
        data.Add((byte)(test.Time.Year - 2000));
        data.Add((byte)(test.Time.Month & 0xf));
        data.Add((byte)(test.Time.Day));
        data.Add((byte)(test.Time.Hour));
        data.Add((byte)(test.Time.Minute));
        data.Add((byte)(test.Interval & 0xff));
        // Packs the top 5 interval bits under the 3 mode bits, so interval 272 with mode 2 becomes
        // 0x10, 0x41.
        data.Add((byte)((test.Interval >> 8) & 0x1f | (test.IntervalMode & 0x7) << 5));
        data.Add((byte)(test.Duration & 0xff));

        packet.Data = data.ToArray();

        xSendPacket(packet);

        mCtrl.RecordDone(String.Format(Properties.Resources.SentText, Properties.Resources.TestSchedule), String.Format(Properties.Resources.TestNumber, testNo), false);
        mCtrl.StartNextStage(1);
      }

      /// <summary>
      /// An empty EndData packet is what stops Retrieve's receive loop.
      /// </summary>
      private void xSendComplete()
      {
        Packet packet = new Packet();
        packet.AckReq = true;
        packet.Tag = (int)TAG.EndData;
        packet.Data = new byte[0];

        xSendPacket(packet);

        mCtrl.RecordDone(String.Format(Properties.Resources.SentText, Properties.Resources.DataEnd), false);
        mCtrl.StartNextStage(1);
      }
    }
    #endregion
  }
}
