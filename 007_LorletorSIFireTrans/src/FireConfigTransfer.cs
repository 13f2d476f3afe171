/*
 * Moves a fire panel's configuration over a serial link in either direction: Retrieve reads it
 * from a panel into a new settings object, and Send writes a settings object to a panel. Both
 * sides walk the same fixed order of stages (version handshake, packet sizes, panel attributes,
 * zones, loops, devices, inputs, isolate lists, outputs), followed by context-offer blocks for
 * panel I/O, zone groups, zone base addresses, raw panel data and a CRC32 over the exchange. Most
 * payloads go through shared helpers that add a one-byte Mod8 checksum and retry up to
 * RETRYATTEMPTS times, and each accepted payload from the packet-size stage on is folded into a
 * running CRC32. TranPanel and TranLoop hold the packet sizes, counts and text encoding both ends
 * agree on, and counts sent early decide how many packets each later stage handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorletor.Utils;
using System.IO.Ports;
using Lorletor.Devices.Common;
using Lorletor.Panels.FireAll;
using Lorletor.Panels.Common;
using Lorletor.SI.Config;
using CRC32 = Lorletor.Utils.Checksums.CRC32;
using ChecksumInvalidException = Lorletor.Utils.Checksums.ChecksumInvalidException;
using AllocatedEntry = Lorletor.SI.Config.SISettings.AllocatedEntry;
using FireZone = Lorletor.SI.Config.SISettings.FireZone;
using FireLoop = Lorletor.SI.Config.SISettings.FireLoop;
using FireDevice = Lorletor.SI.Config.SISettings.FireDevice;
using FireInput = Lorletor.SI.Config.SISettings.FireInput;
using FireOutput = Lorletor.SI.Config.SISettings.FireOutput;
using FireOutputStage = Lorletor.SI.Config.SISettings.FireOutputStage;
using FireZoneGroup = Lorletor.SI.Config.SISettings.FireZoneGroup;
using FirePanelOutput = Lorletor.SI.Config.SISettings.FirePanelOutput;
using FirePanelInput = Lorletor.SI.Config.SISettings.FirePanelInput;
using FirePanelData = Lorletor.SI.Config.SISettings.FirePanelData;
using FireSite = Lorletor.SI.Config.SISettings.FireSite;

namespace Lorletor.SI.FireTrans
{
	/// <summary>
	/// Base for both transfer directions; holds the state a transfer builds up stage by stage:
	/// panel type, device type cache, running CRC32, TranPanel and per-loop counts.
	/// </summary>
	public abstract class FireConfigTransfer : SerialTransfer
	{
        /// <summary>
        /// Number of times a checksummed packet is received or sent before the transfer gives up
        /// with ChecksumInvalidException.
        /// </summary>
        public const int RETRYATTEMPTS = 10;

		/// <summary>
		/// Single-byte replies exchanged after packets and offers; xSendResult casts the member
		/// straight to a byte, so these numeric values are what goes on the wire.
		/// </summary>
		protected enum RESULTCODE : int
		{
			OK = 77,
			Fail = 93,
			BadData = 109,
			Resend = 125
		}

        /// <summary>
        /// Thrown when the panel answers a sent packet with BadData; unlike a checksum mismatch it
        /// is not retried.
        /// </summary>
        public class BadDataException : Exception
        { public BadDataException(): base(Lorletor.SI.FireTrans.Properties.Resources.BadPacketAborting) {} }

		/// <summary>
		/// Device type descriptions keyed by type ID, filled lazily by xGetDevice; a null result
		/// for an unknown ID is stored as well.
		/// </summary>
		private Dictionary<int, Device> mDeviceCache = new Dictionary<int, Device>();
		/// <summary>
		/// Sent to the panel at the end of the handshake as three bytes (major, minor, build), each
		/// part cast to a byte.
		/// </summary>
		protected readonly Version mPCVersion;

		/// <summary>
		/// Loaded once by xGetPanel; xGetDevice returns null until it is set, so it has to be
		/// loaded before any device type lookup.
		/// </summary>
		protected FirePanel mPanelType;

		/// <summary>
		/// Running CRC32 over accepted checksummed payloads; null until xResetCRC32, so the version
		/// handshake is not part of it.
		/// </summary>
		private CRC32 mCRC32;

		/// <summary>
		/// Counts, packet sizes and text encoding for the transfer in progress; each direction
		/// creates it at the start of xTransfer.
		/// </summary>
		protected TranPanel mTranPanel;
		/// <summary>
		/// Per-loop counts read from loop packets by Retrieve; their sums set how many device,
		/// input, isolate and output packets follow.
		/// </summary>
		protected List<TranLoop> mLoops = new List<TranLoop>();

		public FireConfigTransfer(Version pcVersion, string title)
			: base(title)
		{
			mPCVersion = pcVersion;
		}

		/// <summary>
		/// 38400 baud, 8 data bits, no parity, one stop bit, with TimeOutMS set to 5000.
		/// </summary>
		protected override SerialConfig xSpawnSerialConfig(string comPort)
		{
			return new SerialConfig()
			{
				Port = comPort,
				TimeOutMS = 5000,
				Baud = 38400,
				DataBits = 8,
				Parity = Parity.None,
				StopBits = StopBits.One
			};
		}

		/// <summary>
		/// The code goes out as one raw byte with no checksum.
		/// </summary>
		protected void xSendResult(RESULTCODE code)
		{ xSendByte((byte)code); }

		/// <summary>
		/// Counts the characters the encoding cannot represent by encoding and decoding the text
		/// and comparing position by position; a fully representable text gives 0.
		/// </summary>
		protected int xCountMissing(string text, Encoding e)
		{
			int r = 0;
			string sr = e.GetString(e.GetBytes(text));
			for (int i = 0; i < sr.Length; i++)
				if (sr[i] != text[i]) r++;

			return r;
		}

		/// <summary>
		/// Reads one reply byte and throws unless it is OK; the Send side relies on this throw to
		/// notice a refused offer.
		/// </summary>
		protected void xGetOK()
		{
			byte b = xRecvByte();
			if (b != (byte)RESULTCODE.OK)
				throw new Exception(Properties.Resources.DidNotACK);
		}

		/// <summary>
		/// Receives a checksummed packet and acknowledges it straight away.
		/// </summary>
		protected byte[] xRecvAndChecksum(int bytes)
		{ return xRecvAndChecksum(bytes, true); }

		protected void xSendACK()
		{ xSendResult(RESULTCODE.OK); }

		/// <summary>
		/// Reads the payload and the checksum byte after it and compares against Mod8 of the
		/// payload. On a match it sends OK when asked and appends the payload to the running CRC32;
		/// on a mismatch it sends Resend and reads the whole packet again. After the tenth bad copy
		/// it sends Fail instead of Resend and throws ChecksumInvalidException.
		/// mCtrl.EnsureShouldContinue runs before each attempt.
		/// </summary>
		protected byte[] xRecvAndChecksum(int bytes, bool autoSendACK)
		{
			for (int i = 1; i <= RETRYATTEMPTS; i++)
			{
				mCtrl.EnsureShouldContinue();
				
				byte[] result = xRecvBytes(bytes);
				byte calcChecksum = Checksums.Mod8(result);
				byte recvChecksum = xRecvByte();

				if (calcChecksum == recvChecksum)
				{
					if (autoSendACK) xSendResult(RESULTCODE.OK);

					// Only accepted copies reach the CRC, so resends do not change it.
					xApplyDataToCRC32(result);

					return result;
				}

				// No Resend after the last attempt, because Fail follows instead.
				if (i < RETRYATTEMPTS)
					xSendResult(RESULTCODE.Resend);
			}

			xSendResult(RESULTCODE.Fail);
			throw new ChecksumInvalidException();
		}

		/// <summary>
		/// Does nothing before the first xResetCRC32, which is why payloads exchanged during the
		/// handshake are left out.
		/// </summary>
		protected void xApplyDataToCRC32(byte[] data)
		{
			if (mCRC32 != null)
				mCRC32.AppendData(data);
		}

		/// <summary>
		/// CRC of everything appended since the last reset; mCRC32 must already have been created
		/// by xResetCRC32.
		/// </summary>
		protected uint xGenerateCRC32()
		{ return mCRC32.CRC; }

		/// <summary>
		/// Starts a fresh CRC; both directions call this at the packet-size stage so their CRCs
		/// cover the same payloads.
		/// </summary>
		protected void xResetCRC32()
		{ mCRC32 = new CRC32(); }

		/// <summary>
		/// Sends the payload and its Mod8 checksum, then reads one reply byte. OK appends the
		/// payload to the running CRC32 and returns; BadData throws BadDataException at once; any
		/// other byte, Resend included, sends the whole packet again. Ten attempts without OK end
		/// in ChecksumInvalidException.
		/// </summary>
		protected void xSendAndChecksum(byte[] data)
		{
			byte checksum = Checksums.Mod8(data);
			for (int i = 1; i <= RETRYATTEMPTS; i++)
			{
				mCtrl.EnsureShouldContinue();
				
				xSendBytes(data);
				xSendByte(checksum);

				byte b = xRecvByte();
				switch ((RESULTCODE)b)
				{
					case RESULTCODE.OK:
						xApplyDataToCRC32(data);
						return;
					case RESULTCODE.BadData:
						throw new BadDataException();
				}
			}

			throw new ChecksumInvalidException();
		}

		/// <summary>
		/// Reads a date from the seven-byte layout xSetDateTime writes: second at offset, minute at
		/// +1, hour +2, day +3, month +5 and year +6; the day-of-week byte at +4 is skipped. The
		/// year byte is passed to DateTime as it stands.
		/// </summary>
		protected DateTime xGetDateTime(byte[] data, int offset)
		{
			return new DateTime(
				Convert.ToInt32(data[offset + 6]),
				Convert.ToInt32(data[offset + 5]),
				Convert.ToInt32(data[offset + 3]),
				Convert.ToInt32(data[offset + 2]),
				Convert.ToInt32(data[offset + 1]),
				Convert.ToInt32(data[offset]));

		}

		/// <summary>
		/// Reads only the first three bytes of that layout as a time of day: seconds, minutes,
		/// hours. Bytes 0, 30, 7 give 07:30:00.
		/// </summary>
		protected TimeSpan xGetDateTime_Time(byte[] data, int offset)
		{ return new TimeSpan(Convert.ToInt32(data[offset + 2]), Convert.ToInt32(data[offset + 1]), Convert.ToInt32(data[offset])); }

		/// <summary>
		/// Writes second, minute, hour, day, day of week, month and the year minus 2000 at
		/// consecutive offsets; a year whose offset from 2000 does not fit in a byte makes
		/// Convert.ToByte throw.
		/// </summary>
		protected void xSetDateTime(byte[] data, int offset, DateTime dt)
		{
			data[offset + 6] = Convert.ToByte(dt.Year - 2000);
			data[offset + 5] = Convert.ToByte(dt.Month);
			// DayOfWeek gives 0 for Sunday through 6 for Saturday.
			data[offset + 4] = Convert.ToByte(dt.DayOfWeek);
			data[offset + 3] = Convert.ToByte(dt.Day);
			data[offset + 2] = Convert.ToByte(dt.Hour);
			data[offset + 1] = Convert.ToByte(dt.Minute);
			data[offset] = Convert.ToByte(dt.Second);
		}

		/// <summary>
		/// Length of the null-terminated string starting at offset, or the rest of the array when
		/// no zero byte follows. For bytes {4, 65, 66, 0, 67} and offset 1 it returns 2.
		/// </summary>
		protected int xLengthToNull(byte[] data, int offset)
		{
			for (int i = offset; i < data.Length; i++)
				if (data[i] == 0)
					return i - offset;
			return data.Length - offset;
		}

		/// <summary>
		/// Creates a device type description once per type ID for the loaded panel type; returns
		/// null when no panel type is loaded yet, and sCreate is told to return null rather than
		/// throw for an unknown ID.
		/// </summary>
		protected Device xGetDevice(int typeID)
		{
			if (mPanelType == null)
				return null;

			Device d;
			if (mDeviceCache.TryGetValue(typeID, out d))
				return d;

			mDeviceCache[typeID] = d = Device.sCreate(mPanelType.DeviceType, typeID, Device.FAILACTION.ReturnNull);

			return d;
		}

		/// <summary>
		/// Loads the panel type on the first call and returns the cached one afterwards, whatever
		/// typeID is passed; an unknown ID throws.
		/// </summary>
		protected FirePanel xGetPanel(int typeID)
		{
			if (mPanelType != null)
				return mPanelType;

			return mPanelType = Panel.sLoadPanel(typeof(FirePanel), typeID, Device.FAILACTION.ThrowException) as FirePanel;
		}

		/// <summary>
		/// Reads a full configuration from a panel into a new SISettings.FirePanel and reports it
		/// through RecordResultSuccess.
		/// </summary>
		public class Retrieve : FireConfigTransfer
		{
			/// <summary>
			/// Settings being filled; mTranPanel wraps this same object, so mTranPanel.Panel and
			/// this field refer to one instance.
			/// </summary>
			protected SISettings.FirePanel mRecvSettings;
			/// <summary>
			/// Eight cascade bytes per device, keyed by device ID, saved by xGetDevices and applied
			/// by xGetInputs once that device's inputs arrive.
			/// </summary>
			protected Dictionary<string, byte[]> mCascadeBytes = new Dictionary<string, byte[]>();

			public Retrieve(Version pcVersion, string title)
				: base(pcVersion, title) { }

			/// <summary>
			/// Stages run in the panel's send order and each depends on earlier ones: packet sizes
			/// set later packet lengths, the attribute packet sets encoding, panel type and zone
			/// and loop counts, loop packets set the device, input, isolate and output counts, and
			/// inputs must exist before isolate lists attach to them. Any exception sends BadData
			/// to the panel and is rethrown, so nothing is recorded as a success.
			/// </summary>
			protected override void xTransfer()
			{
				mRecvSettings = new SISettings.FirePanel();
				mTranPanel = new TranPanel(mRecvSettings);

				mRecvSettings.CreateAllNewIDs();

				// Emptied because panel outputs are added only as they arrive, each type replacing
				// any earlier one.
				mRecvSettings.Outputs.Clear();
				mCascadeBytes.Clear();

				try
				{
					Version panelFirmwareVersion = xGetVersion();
					xGetPacketSizes();
					xGetPanelAttributes();
					xGetZones();
					xGetLoops();
					xGetDevices();
					xGetInputs();
					xGetIsolateLists();
					// Panels below 3.3.51 carry pulse durations in the third byte of each output
					// stage instead of the T1T2 and evac flags.
					xGetOutputs(panelFirmwareVersion < new Version(3, 3, 51));
					xGetPanelIO();
					// Context blocks are read only when the panel set that flag in the packet-size
					// packet.
					if (mTranPanel.DownloadSupportsContextOffers)
						xGetContextualOffers();
				}
				catch
				{
					xSendResult(RESULTCODE.BadData);
					throw;
				}

				mRecvSettings.PostLoadProcessing();

				mCtrl.RecordResultSuccess(mRecvSettings);
			}

			/// <summary>
			/// Reads three version bytes and a checksum with no timeout, sliding the window one
			/// byte at a time until the checksum matches and the major part is below 10, so leading
			/// noise is skipped. It then ACKs and sends the PC version as a checksummed packet.
			/// Received bytes 3, 3, 51 give version 3.3.51.
			/// </summary>
			private Version xGetVersion()
			{
				mCtrl.RecordTry(Properties.Resources.AwaitingHandshake, true);
				mCtrl.StartFirstStage(1, 13);

				byte[] toSend = new byte[3];
				byte[] recv = xRecvBytesNoTimeOut(3);
				byte lsb = xRecvByteNoTimout();

				while (true)
				{
					mCtrl.EnsureShouldContinue();
					byte checksum = Checksums.Mod8(recv);
					if ((checksum == lsb) && (recv[0] < 10)) break;
					// Drops the oldest byte and moves the old checksum candidate into the window,
					// so {9, 3, 3} with candidate 51 becomes {3, 3, 51} and the next byte is the
					// new candidate.
					recv[0] = recv[1]; recv[1] = recv[2]; recv[2] = lsb;
					lsb = xRecvByteNoTimout();
				}

				xSendResult(RESULTCODE.OK);

				Version recvVersion = new Version(recv[0], recv[1], recv[2]);

				toSend[0] = (byte)mPCVersion.Major;
				toSend[1] = (byte)mPCVersion.Minor;
				toSend[2] = (byte)mPCVersion.Build;

				xSendAndChecksum(toSend);

				return recvVersion;
			}

			/// <summary>
			/// Sixteen-byte packet of seven ushorts in the order zone, device, output, input, loop,
			/// panel, isolate, read with BitConverter; bit 0 of byte 14 says whether contextual
			/// offers follow. The CRC is reset first so the whole-exchange CRC starts with this
			/// packet.
			/// </summary>
			private void xGetPacketSizes()
			{
				xResetCRC32();

				mCtrl.RecordTry(Properties.Resources.RetrPacketSizes);
				mCtrl.StartNextStage(1);
				byte[] data = xRecvAndChecksum(16);

				mTranPanel.ZonePacketSize = BitConverter.ToUInt16(data, 0);
				mTranPanel.DevicePacketSize = BitConverter.ToUInt16(data, 2);
				mTranPanel.OutputPacketSize = BitConverter.ToUInt16(data, 4);
				mTranPanel.InputPacketSize = BitConverter.ToUInt16(data, 6);
				mTranPanel.LoopPacketSize = BitConverter.ToUInt16(data, 8);
				mTranPanel.PanelPacketSize = BitConverter.ToUInt16(data, 10);
				mTranPanel.IsolatePacketSize = BitConverter.ToUInt16(data, 12);
				mTranPanel.DownloadSupportsContextOffers = (data[14] & 1) > 0;

				mCtrl.StartNextStep();
			}

			/// <summary>
			/// Attribute packet whose length came from the previous stage. Byte 0 is the address,
			/// bytes 1 to 32 the null-terminated name, 33 and 34 the zone and loop counts, 35 and
			/// 42 the day and night start times; fields further on are read only when the packet is
			/// long enough.
			/// </summary>
			private void xGetPanelAttributes()
			{
				mCtrl.RecordTry(Properties.Resources.RetrPanelAttr);
				mCtrl.StartNextStage(1);
				byte[] data = xRecvAndChecksum(mTranPanel.PanelPacketSize);

				mRecvSettings.Address = Convert.ToInt16(data[0]);
				// The code page is set before the name is decoded; shorter packets fall back to
				// the system default encoding.
				if (data.Length >= 60)
				{ mTranPanel.CodePage = BitConverter.ToInt16(data, 59); }
				else
				{ mTranPanel.Encoding = Encoding.Default; }
                mRecvSettings.Text = mTranPanel.Encoding.GetString(data, 1, xLengthToNull(data, 1)).Trim();
				// These counts decide how many zone and loop packets the next two stages read.
				mTranPanel.ZoneCount = Convert.ToByte(data[33]);
				mTranPanel.LoopCount = Convert.ToByte(data[34]);
				mRecvSettings.DayStart = xGetDateTime_Time(data, 35);
				mRecvSettings.NightStart = xGetDateTime_Time(data, 42);

				if (data.Length >= 51)
				{
					// Loading the panel type here is what lets xGetDevice resolve device types in
					// the device stage.
					mRecvSettings.TypeID = Convert.ToInt16(data[50]);
					mPanelType = xGetPanel(mRecvSettings.TypeID);
				}

				if (data.Length >= 68)
				{
                    // 24-bit value, least significant byte first: bytes 0x01, 0x02, 0x03 give
                    // 0x030201.
                    mRecvSettings.RFSerial = (data[63] << 16) + (data[62] << 8) + data[61];
					mRecvSettings.RFSystemID = Convert.ToInt16(data[64]);
					mRecvSettings.RFSystemFreq = Convert.ToInt16(data[65]);
					mRecvSettings.RFOffsetCalibrationFreq = Convert.ToInt16(data[66]);
					mRecvSettings.RFOffsetCalibrationRSSI = Convert.ToInt16(data[67]);
				}
			}

			/// <summary>
			/// One packet per zone: number in byte 0, name from byte 1. A zone already present with
			/// that number is renamed rather than added again.
			/// </summary>
			private void xGetZones()
			{
				mCtrl.RecordTry(Properties.Resources.RetrZones);
				mCtrl.StartNextStage(mTranPanel.ZoneCount);

				for (byte i = 0; i < mTranPanel.ZoneCount; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.ZonePacketSize);
					int zoneNumber = Convert.ToInt32(data[0]);

					FireZone fz = mTranPanel.Panel.FindZone(zoneNumber);

					if (fz == null)
					{
						fz = new FireZone();
						fz.CreateAllNewIDs();
						fz.Number = zoneNumber;
						mRecvSettings.Zones.Add(fz);
					}
                    
					fz.Text = mTranPanel.Encoding.GetString(data, 1, xLengthToNull(data, 1)).Trim();

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One packet per loop: number, address count and three 16-bit counts. The TranLoop
			/// keeps the counts for later stages while the FireLoop joins the settings.
			/// </summary>
			private void xGetLoops()
			{
				mCtrl.RecordTry(Properties.Resources.RetrLoops);
				mCtrl.StartNextStage(mTranPanel.LoopCount);

				for (byte i = 0; i < mTranPanel.LoopCount; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.LoopPacketSize);

					FireLoop l = new FireLoop();
					TranLoop o = new TranLoop(l);
					l.CreateAllNewIDs();

					l.Number = Convert.ToInt32(data[0]);
					o.AddressCount = data[1];
					o.InputCount = BitConverter.ToUInt16(data, 2);
					o.IsolateCount = BitConverter.ToUInt16(data, 4);
					o.OutputCount = BitConverter.ToUInt16(data, 6);

					mRecvSettings.Loops.Add(l);
					mLoops.Add(o);

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One packet per address across all loops. Each packet names its loop in byte 2, and a
			/// packet for an unknown loop is still read, keeping the stream aligned, then skipped.
			/// Byte 0 is the address, byte 1 the zero-based zone, byte 3 the type, byte 4 sounder
			/// settings and bytes 5 onward the name.
			/// </summary>
			private void xGetDevices()
			{
				int totalAddresses = 0;
				foreach (TranLoop o in mLoops)
					totalAddresses += o.AddressCount;

				mCtrl.RecordTry(Properties.Resources.RetrDevices);
				mCtrl.StartNextStage(totalAddresses);

				for (int i = 0; i < totalAddresses; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.DevicePacketSize);

					FireLoop l = mRecvSettings.FindLoop(Convert.ToInt32(data[2]));
					if (l != null)
					{
						byte typeID = data[3];
						// Wire types 28 to 31 map to 32 to 35, so 29 becomes 33; Send lowers them
						// again for panels other than type 10.
						if (typeID >= 28 && typeID <= 31) typeID += 4;
						Device dType = xGetDevice(typeID);
						// The zone is sent zero-based and stored one-based, so wire 0 becomes zone
						// 1.
						FireDevice f = l.AddDevice(data[0], Convert.ToByte(data[1] + 1), mTranPanel.Encoding.GetString(data, 5, xLengthToNull(data, 5)).Trim(), dType, typeID) as FireDevice;
						if (f.Sounder != null && dType is ISounderType)
						{
							// Volume is the low nibble and tone the high one, so 0x53 gives volume
							// 3 and tone 5.
							f.Sounder.Volume = data[4] & 0x0f;
							f.Sounder.Tone = (data[4] & 0xf0) >> 4;
						}

						if (mTranPanel.DevicePacketSize >= 38)
							f.ZoneAddress = data[37];

						// The RF serial is taken only when bit 0 of byte 38 is set.
						if (mTranPanel.DevicePacketSize >= 39 && (data[38] & 0x01) != 0 && mTranPanel.DevicePacketSize >= 42)
							f.RFSerial = (data[41] << 16) + (data[40] << 8) + (data[39]);

						// Zero means no source address, so the existing value is left.
						if (mTranPanel.DevicePacketSize >= 43 && data[42] != 0)
							f.SourceAddress = data[42];

						// Bytes 43 to 50 hold the cascade delay and seven zones; they are kept by
						// device ID because the inputs they belong to arrive in the next stage.
						if (mTranPanel.DevicePacketSize >= 51)
						{
							f.CreateAllMissingIDs();
							mCascadeBytes[f.ID] = data.Skip(43).Take(8).ToArray();
						}
					}

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One four-byte packet per input: loop, address, input number and a flag byte whose
			/// low nibble is the trigger, bit 4 day/night and bit 5 non-latching, so 0x2C gives
			/// trigger 12 with non-latching set. Inputs for unknown devices are read and dropped.
			/// </summary>
			private void xGetInputs()
			{
				int totalInputs = 0;
				foreach (TranLoop o in mLoops)
					totalInputs += o.InputCount;

				mCtrl.RecordTry(Properties.Resources.RetrInputs);
				mCtrl.StartNextStage(totalInputs);


				for (int i = 0; i < totalInputs; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.InputPacketSize);

					FireInput fs = new FireInput();
					fs.CreateAllNewIDs();

					int loopNumber = data[0];
					int addressNumber = data[1];

					fs.Number = Convert.ToInt32(data[2]);
					fs.Trigger = Convert.ToInt32(data[3] & 0x0f);
					fs.DayNight = (data[3] & 0x10) > 0;
					fs.NonLatching = (data[3] & 0x20) > 0;

					FireDevice f = mRecvSettings.FindDevice(loopNumber, addressNumber);

					if (f != null)
                    {
                        // Count how many inputs with this number, and remove them all...
                        while (null != f.FindInput(fs.Number))
                            f.Inputs.Remove(f.FindInput(fs.Number));

                        // The device ends with one input per number, the one received last.
                        f.Inputs.Add(fs);
                    }

					byte[] cascadeBytes;
					// Cascade data goes only to inputs that have a Cascade object: the delay
					// always, the seven zones only for trigger 12.
					if (f != null && mCascadeBytes.TryGetValue(f.ID, out cascadeBytes))
						if (fs.Cascade != null && cascadeBytes.Length >= 8)
						{
							fs.Cascade.DelaySecs = Convert.ToInt32(cascadeBytes[0]);

							if (fs.Trigger == 12)
								for (int j = 1; j < 8; j++)
									fs.Allocated.Add(new AllocatedEntry() { Zone = Convert.ToInt32(cascadeBytes[j]) });
						}

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One packet per isolate list: loop, address, input number and eight entry bytes at 3
			/// to 10, where 0 means empty. Trigger 5 stores the bytes as addresses and every other
			/// trigger as zones; trigger 12 inputs are skipped because their zones came from the
			/// cascade bytes.
			/// </summary>
			private void xGetIsolateLists()
			{
				int totalIsolates = 0;
				foreach (TranLoop o in mLoops)
					totalIsolates += o.IsolateCount;

				mCtrl.RecordTry(Properties.Resources.RetrIsolateLists);
				mCtrl.StartNextStage(totalIsolates);

				for (int i = 0; i < totalIsolates; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.IsolatePacketSize);

					int loopNum = data[0];
					int addr = data[1];
					int input = data[2];

					FireDevice f = mRecvSettings.FindDevice(loopNum, addr);
					if (f != null)
					{
						FireInput fi = f.FindInput(input);
						if (fi != null && fi.Trigger != 12)
						{
							// Replaces whatever the input held before with this list.
							fi.Allocated.Clear();

							for (int j = 0; j < 8; j++)
							{
								if (data[j + 3] > 0)
								{
									AllocatedEntry ae = new AllocatedEntry();

									switch (fi.Trigger)
									{
										case 5:
											ae.Address = Convert.ToInt32(data[j + 3]); break;
										default:
											ae.Zone = Convert.ToInt32(data[j + 3]); break;
									}

									fi.Allocated.Add(ae);
								}
							}
						}
					}

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One packet per output. Byte 3's top two bits hold the stage count minus one, capped
			/// at three. Each stage uses three bytes from 3 + 3 × stage (flags, trigger and delay
			/// nibbles, then pulse durations or the output-wide T1T2 and evac bits) and sixteen
			/// allocation bytes from 12 + 16 × stage, so 60 bytes fit three stages: 3 to 11 and 12
			/// to 59. Stage 0's flag byte is byte 3, shared with the count bits.
			/// </summary>
			private void xGetOutputs(bool stageHasPulseDurations)
			{
				int totalOutputs = 0;
				foreach (TranLoop o in mLoops)
					totalOutputs += o.OutputCount;

				mCtrl.RecordTry(Properties.Resources.RetrOutputs);
				mCtrl.StartNextStage(totalOutputs);

				for (int i = 0; i < totalOutputs; i++)
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = xRecvAndChecksum(mTranPanel.OutputPacketSize);

					FireOutput fs = new FireOutput();
					fs.CreateAllNewIDs();

					int loopNumber = data[0];
					int addressNumber = data[1];

					fs.Number = Convert.ToInt32(data[2]);
					// 0x80 gives 2 + 1 = 3 stages; 0xC0 gives 4, clamped to 3.
					fs.StageCount = Math.Min((data[3] >> 6) + 1, 3);

					for (int j = 0; j < fs.StageCount; j++)
					{
						FireOutputStage fos = new FireOutputStage();
						fos.Number = j + 1;
						// Continuous when bit 0 is set or bit 1 is clear; Send sets exactly one of
						// the two.
						fos.Continuous = (((data[j * 3 + 3] & 1) > 0) || (((data[j * 3 + 3] & 2)) == 0));
						fos.DoubleKnock = (data[j * 3 + 3] & 4) > 0;
						fos.DependencyTypeC = (data[j * 3 + 3] & 16) > 0;
						fos.MCPOverride = (data[j * 3 + 3] & 32) > 0;

						fos.Trigger = Convert.ToInt32(data[j * 3 + 4] & 0x0f);
						fos.Delay = Convert.ToByte((data[j * 3 + 4] & 0xf0) >> 4);

						if (stageHasPulseDurations)
						{
							fos.PulsingOffDuration = data[j * 3 + 5] & 0x0f;
							fos.PulsingOnDuration = (data[j * 3 + 5] & 0xf0) >> 4;

							// The pulse layout carries no T1T2 or evac bits, so the output gets
							// fixed values.
							if (j == 0)
							{
								fs.T1T2Dependent = true;
								fs.ExcludeFromEvac = false;
							}
						}
						else if (j == 0)
						{
							fs.T1T2Dependent = (data[j * 3 + 5] & 1) > 0;
							fs.ExcludeFromEvac = (data[j * 3 + 5] & 2) > 0;
						}

						for (int k = 0; k < 16; k++)
						{
							// Stage 1's allocations are bytes 28 to 43; 0 and 255 are empty slots.
							byte value = data[j * 16 + k + 12];
							if (value == 0 || value == 255)
								continue;

							AllocatedEntry ae = new AllocatedEntry();
							// Trigger 4 allocates addresses, 1 and 9 zones, 2 panels; other
							// triggers add an entry with no field set.
							switch (fos.Trigger)
							{
								case 4:
									ae.Address = Convert.ToInt32(value); break;
								case 1:
								case 9:
									ae.Zone = Convert.ToInt32(value); break;
								case 2:
									ae.Panel = Convert.ToInt32(value); break;
							}
							fos.Allocated.Add(ae);
						}
                        
						fs.Stages.Add(fos);
					}

					FireDevice f = mRecvSettings.FindDevice(loopNumber, addressNumber);

					if (f != null)
                    {
                        // Keeps one output per number, as for inputs.
                        while (null != f.FindOutput(fs.Number))
                            f.Outputs.Remove(f.FindOutput(fs.Number));
                        f.Outputs.Add(fs);
                    }

					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// A two-byte packet with the panel output and input counts, then that many fixed-size
			/// packets of each kind, outputs first.
			/// </summary>
			private void xGetPanelIO()
			{
				mCtrl.RecordTry(Properties.Resources.RetrPanelIOs);
				mCtrl.StartNextStage(1);
				byte[] ioBytes = xRecvAndChecksum(2);

				mTranPanel.OutputCount = ioBytes[0];
				mTranPanel.InputCount = ioBytes[1];
				
				xGetPanelOutputs();
				xGetPanelInputs();
			}

			private void xGetPanelOutputs()
			{
				mCtrl.RecordTry(Properties.Resources.RetrPanelOutputs);
				mCtrl.StartNextStage(mTranPanel.OutputCount);

				for(int i = 0; i < mTranPanel.OutputCount; i++)
				{
					mCtrl.EnsureShouldContinue();
					xGetPanelOutput(xRecvAndChecksum(19));
					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// PacketAccepter form used when panel outputs arrive in a context offer; the payload
			/// size comes from the offer header.
			/// </summary>
			private void xGetPanelOutput(byte contextID, byte packetID, byte size)
			{
				xGetPanelOutput(xRecvAndChecksum(size));
			}

			/// <summary>
			/// Type in byte 0, flags in byte 1 with the same bits as a device output stage, trigger
			/// and delay nibbles in byte 2, and eight two-byte slots from byte 3. A 255 in byte 18
			/// marks a default output that is skipped. Trigger 1 slots hold a zone in their first
			/// byte; other triggers hold address and loop.
			/// </summary>
			private void xGetPanelOutput(byte[] data)
			{
					if (data[18] != 255)
					{
						FirePanelOutput fp = new FirePanelOutput();
						fp.CreateAllNewIDs();

						fp.Type = Convert.ToInt32(data[0]);
						fp.Continuous = (data[1] & 0x01) > 0;
						fp.DoubleKnock = (data[1] & 0x04) > 0;
						fp.DependencyTypeC = (data[1] & 0x10) > 0;
						fp.MCPOverride = (data[1] & 0x20) > 0;

						fp.Trigger = data[2] & 0x0f;
						fp.Delay = (data[2] & 0xf0) >> 4;

						for (int j = 0; j < 8; j++)
						{
							AllocatedEntry fae = new AllocatedEntry();
							if (fp.Trigger == 1)
								fae.Zone = Convert.ToInt32(data[j * 2 + 3]);
							else
							{
								fae.Address = Convert.ToInt32(data[j * 2 + 3]);
								fae.Loop = Convert.ToInt32(data[j * 2 + 4]);
							}

							// Slots with both address and zone zero are empty.
							if (fae.Address != 0 || fae.Zone != 0)
								fp.Allocated.Add(fae);
						}

						// Copying into a list means Outputs is not changed while the FindOutputs
						// result is enumerated; the result is one output per type.
						foreach (FirePanelOutput fpItem in new List<FirePanelOutput>(mRecvSettings.FindOutputs(fp.Type)))
							mRecvSettings.Outputs.Remove(fpItem);

						// Known output types that lack a capability are clamped: trigger forced to
						// 1, type C dependency cleared. Types with no info pass unchanged.
						FirePanel.PanelOutputInfo pio = FirePanel.sGetInfo(fp.Type);

						if (pio != null)
						{
							if (!pio.SupportsDKGlobal && fp.Trigger != 1)
								fp.Trigger = 1;

							if (!pio.SupportsDependencyTypeC && fp.DependencyTypeC)
								fp.DependencyTypeC = false;
						}

						mRecvSettings.Outputs.Add(fp);
					}
					else
						mCtrl.PrintDebugLine("Ignoring default output");
			}

			private void xGetZoneGroup(byte contextID, byte packetID, byte size)
			{ xGetZoneGroup(xRecvAndChecksum(size)); }

			/// <summary>
			/// Group number followed by panel and zone pairs, so the length must be odd: 7 bytes
			/// give three pairs. RF panels ignore the content, but the overload has already read
			/// the packet, so the stream stays aligned. Pairs are appended to an existing group
			/// with that number or to a new one.
			/// </summary>
			private void xGetZoneGroup(byte[] data)
			{
				if(xGetPanel(mRecvSettings.TypeID) is RF_Panel) return;

				if (data.Length < 1 || (data.Length - 1) % 2 > 0)
					throw new Exception(Properties.Resources.InvalidZoneGroupPacketSize);

				int groupNumber = data[0];
				FireZoneGroup fzg = mRecvSettings.ZoneGroups.FindGroup(groupNumber);
				if (fzg == null)
				{
					fzg = new FireZoneGroup();
					fzg.CreateAllNewIDs();
					fzg.Number = groupNumber;
					mRecvSettings.ZoneGroups.Groups.Add(fzg);
				}

				for (int i = 1; i < data.Length; i += 2)
				{
					AllocatedEntry ae = new AllocatedEntry();
					ae.Panel = data[i];
					ae.Zone = data[i + 1];
					fzg.Allocated.Add(ae);
				}
			}

			private void xGetZoneBaseAddress(byte contextID, byte packetID, byte size)
			{ xGetZoneBaseAddress(xRecvAndChecksum(size)); }

			/// <summary>
			/// Panel address and a 16-bit base, low byte first, so 0x10, 0x01 gives 272. Entries
			/// for other panels on the site are ignored.
			/// </summary>
			private void xGetZoneBaseAddress(byte[] data)
			{
				if (data.Length < 3)
					throw new Exception(Properties.Resources.InvalidZoneBase);

				int panelAddress = data[0];
				int zoneBase = data[1] + (data[2] << 8);

				if (panelAddress == mRecvSettings.Address)
					mRecvSettings.ZoneBaseAddress = zoneBase;
			}

			private void xGetPanelData(byte contextID, byte packetID, byte size)
			{ xGetPanelData(contextID, packetID, xRecvAndChecksum(size)); }

			/// <summary>
			/// Keeps the raw payload with its context and packet IDs so xSendPanelData can send it
			/// back unchanged.
			/// </summary>
			private void xGetPanelData(byte contextID, byte packetID, byte[] data)
			{
				FirePanelData fpd = new FirePanelData();
				fpd.CreateAllNewIDs();
				fpd.ContextID = contextID;
				fpd.PacketID = packetID;
				fpd.Data = new SettingsStructList<byte>(data);

				mRecvSettings.Data.Add(fpd);
			}
            
			/// <summary>
			/// Same loop as panel outputs, with 18-byte packets: type, trigger and eight two-byte
			/// slots from byte 2.
			/// </summary>
			private void xGetPanelInputs()
			{
                mCtrl.RecordTry(Properties.Resources.RetrPanelInputs);
                mCtrl.StartNextStage(mTranPanel.InputCount);

                for (int i = 0; i < mTranPanel.InputCount; i++)
                {
                    mCtrl.EnsureShouldContinue();
                    xGetPanelInput(xRecvAndChecksum(18));
                    mCtrl.StartNextStep();

				}
			}

			private void xGetPanelInput(byte contextID, byte packetID, byte size)
			{
				xGetPanelInput(xRecvAndChecksum(size));
			}

			private void xGetPanelInput(byte[] data)
			{
					FirePanelInput fp = new FirePanelInput();
					fp.CreateAllNewIDs();

					fp.Type = data[0];
					fp.Trigger = data[1];

					for (int j = 0; j < 8; j++)
					{
						AllocatedEntry fae = new AllocatedEntry();
						// As on send, trigger 5 gives address/loop pairs and any other trigger
						// zones.
						if (fp.Trigger == 5)
						{
							fae.Address = Convert.ToInt32(data[j * 2 + 2]);
							fae.Loop = Convert.ToInt32(data[j * 2 + 3]);
						}
						else
							fae.Zone = Convert.ToInt32(data[j * 2 + 2]);

						// 0 and 255 are empty slots in the 8 pairs.
						if (fae.Address + fae.Zone != 0 && fae.Address + fae.Zone != 255)
							fp.Allocated.Add(fae);
					}

					// One panel input per type; the copy keeps Inputs unchanged while the search
					// result is enumerated.
					foreach (FirePanelInput fpItem in new List<FirePanelInput>(mRecvSettings.FindInputs(fp.Type)))
						mRecvSettings.Inputs.Remove(fpItem);

					mRecvSettings.Inputs.Add(fp);
			}

			/// <summary>
			/// Reads context blocks until a context byte of 255, ignoring the byte after each
			/// context byte. A known context is ACKed and its packets follow, each as ID and size;
			/// a known ID is ACKed and its handler reads the checksummed payload, while an unknown
			/// one gets Fail and nothing is read for it. Packet ID 255 ends the block and the byte
			/// after it is discarded, matching the two 255 bytes xSendPanelEnd sends; the last read
			/// takes the second byte of the closing pair.
			/// </summary>
			private void xGetContextualOffers()
			{
				Dictionary<byte, Dictionary<byte, PacketAccepter>> packetAccepters = new Dictionary<byte, Dictionary<byte, PacketAccepter>>();
				packetAccepters[1] = new Dictionary<byte, PacketAccepter>();
				packetAccepters[1][1] = new PacketAccepter(this.xGetPanelOutput);
                packetAccepters[2] = new Dictionary<byte, PacketAccepter>();
                packetAccepters[2][1] = new PacketAccepter(this.xGetPanelInput);
				packetAccepters[4] = new Dictionary<byte, PacketAccepter>();
				packetAccepters[4][1] = new PacketAccepter(this.xGetFullCDRChecksum);
				packetAccepters[5] = new Dictionary<byte, PacketAccepter>();
				packetAccepters[5][1] = new PacketAccepter(this.xGetZoneGroup);
				packetAccepters[6] = new Dictionary<byte, PacketAccepter>();
				packetAccepters[6][1] = new PacketAccepter(this.xGetZoneBaseAddress);
				// Contexts 7 to 9 accept every packet ID: j runs 1 to 255 and the loop ends when
				// the byte wraps to 0.
				for (byte i = 7; i <= 9; i++)
				{
					packetAccepters[i] = new Dictionary<byte, PacketAccepter>();
					for (byte j = 1; j > 0; j++)
						packetAccepters[i][j] = new PacketAccepter(this.xGetPanelData);
				}

				byte contextID = 0;
				while ((contextID = xRecvByte()) != 255)
				{
					mCtrl.EnsureShouldContinue();
					
					// Only zone groups drive the progress display here, with a fixed 250 steps.
					if (contextID == 5)
					{
						mCtrl.RecordTry(Properties.Resources.RetrZoneGroups);
						mCtrl.StartNextStage(250);
					}
					xRecvByte();

					if (packetAccepters.ContainsKey(contextID))
					{
						xSendResult(RESULTCODE.OK);

						byte packetID = 0;
						while ((packetID = xRecvByte()) != 255)
						{
							mCtrl.EnsureShouldContinue();
							
							byte packetSize = xRecvByte();

							if (packetAccepters[contextID].ContainsKey(packetID))
							{
								xSendResult(RESULTCODE.OK);
								packetAccepters[contextID][packetID](contextID, packetID, packetSize);

								if (contextID == 5)
									mCtrl.StartNextStep();
							}
							else
								xSendResult(RESULTCODE.Fail);
						}

						xRecvByte();
					}
					else
						xSendResult(RESULTCODE.Fail);
				}

				xRecvByte();
			}

			/// <summary>
			/// Compares the panel's CRC32 with the local one. The local value is read first because
			/// receiving the CRC packet appends its bytes to the running CRC. A mismatch throws,
			/// and xTransfer then sends BadData.
			/// </summary>
			private void xGetFullCDRChecksum(byte contextID, byte packetID, byte size)
			{
				uint calcCRC = mCRC32.CRC;
				uint recvCRC = BitConverter.ToUInt32(xRecvAndChecksum(size), 0);

				if (recvCRC != calcCRC)
					throw new ChecksumInvalidException();
			}

			protected delegate void PacketAccepter(byte contextID, byte packetID, byte size);
		}

		/// <summary>
		/// Writes a configuration to a panel through the same stages as Retrieve, in the same
		/// order, announcing the sizes and counts the panel needs to read each stage.
		/// </summary>
		public class Send : FireConfigTransfer
		{
			/// <summary>
			/// Site the panel belongs to; gives the panel count and the zone base address of every
			/// panel.
			/// </summary>
			private readonly FireSite mSiteSettings;
			private readonly SISettings.FirePanel mSendSettings;
			private readonly List<TranLoop> mTranLoops = new List<TranLoop>();
			/// <summary>
			/// Repeater mode pads the panel to four loops and skips the reset to defaults for
			/// firmware below 3.3.51.
			/// </summary>
			private readonly bool mRepeaterMode;
			private readonly bool mSendPanelData;

			public Send(Version pcVersion, string title, FireSite siteSettings, SISettings.FirePanel sendSettings, bool repeaterMode, bool sendPanelData)
				: base(pcVersion, title)
			{
				mSiteSettings = siteSettings;
				mSendSettings = sendSettings;
				mRepeaterMode = repeaterMode;
				mSendPanelData = sendPanelData;

				// With two loops this adds loops 3 and 4. The padding goes into the object Clone
				// returns, and only mSendSettings is pointed at it.
				if (repeaterMode && mSendSettings.Loops.Count < 4)
				{
					mSendSettings = mSendSettings.Clone() as SISettings.FirePanel;
					while (mSendSettings.Loops.Count < 4)
					{
						var l = new FireLoop();
						l.CreateAllNewIDs();
						l.Number = mSendSettings.Loops.Count + 1;
						mSendSettings.Loops.Add(l);
					}
				}
			}

			/// <summary>
			/// Loads the panel type first so xGetDevice works, then computes counts for the panel
			/// and each loop, since the loop packets announce them. Later stages are gated by the
			/// panel's version: panel outputs, UL blocks, CRC and end marker from 1.70, panel
			/// inputs from 1.76, zone groups, zone base addresses and panel data from 3.3.51. Any
			/// exception sends BadData and is rethrown.
			/// </summary>
			protected override void xTransfer()
			{
				mPanelType = xGetPanel(mSendSettings.TypeID);

				mTranPanel = new TranPanel(mSendSettings);
				mTranPanel.CalculateCounts();

				foreach (FireLoop l in mTranPanel.Panel.EnumerateFireLoops(true))
				{
					var o = new TranLoop(l);
					o.CalculateCounts(xGetDevice);
					mTranLoops.Add(o);
				}

				try
				{
					// Chooses the encoding before the attribute packet, which carries its code
					// page.
					mTranPanel.AutoSetCodePage();
					Version panelFirmwareVersion = xSendVersion();
					xSendPacketSizes();
					xSendPanelAttributes();
					xSendZones();
					xSendLoops();
					xSendDevices();
					xSendInputs();
					xSendIsolateLists();
					xSendOutputs(panelFirmwareVersion < new Version(3, 3, 51));
					if (panelFirmwareVersion >= new Version(1, 70))
					{
						xSendPanelOutputs();
						if (panelFirmwareVersion >= new Version(1, 76)) { xSendPanelInputs(); }

						xSendPanelULRelays();
						xSendPanelULNacs();
						xSendPanelULCadences();
						if (panelFirmwareVersion >= new Version(3, 3, 51))
						{
							// Zone groups are not sent to panels of type 10.
							if (this.mTranPanel.Panel.TypeID != 10)
								xSendZoneGroups();
							xSendZoneBaseAddresses();
							if (mSendPanelData) { xSendPanelData(); }
						}
						xSendFullCDRChecksum();
						xSendPanelEnd();
					}
				}
				catch
				{
					xSendResult(RESULTCODE.BadData);
					throw;
				}

				mCtrl.RecordResultSuccess(mSendSettings);
			}

			/// <summary>
			/// Waits without timeout for an OK byte from the panel, answers OK and reads three
			/// version bytes and a checksum. The version is accepted when the checksum matches and
			/// the major part is below 10 and not the OK code; otherwise it waits for OK again.
			/// Firmware below 3.3.51 first has the settings reset to defaults unless in repeater
			/// mode, then the panel is ACKed and sent the PC version.
			/// </summary>
			private Version xSendVersion()
			{
				mCtrl.RecordTry(Properties.Resources.AwaitingHandshake, true);
				mCtrl.StartFirstStage(1, 20);

				byte b = xRecvByteNoTimout();
				byte[] recv = new byte[3];
				int recvIdx = 3;
				byte checksum;

				while (true)
				{
					mCtrl.EnsureShouldContinue();
					
					if (b != (byte)RESULTCODE.OK)
					{
						b = xRecvByteNoTimout();
						continue;
					}

					xSendResult(RESULTCODE.OK);

                    if (recvIdx == 3)
                    {
                        recv = xRecvBytesNoTimeOut(3);
                    }
                    else if (recvIdx == 2)
                    {
                        recv[1] = xRecvByteNoTimout();
                        recv[2] = xRecvByteNoTimout();
                    }
                    else
                    {
                        recv[2] = xRecvByteNoTimout();
                    }
					

					byte lsb = xRecvByteNoTimout();

                    checksum = Checksums.Mod8(recv);

                    if ( checksum == lsb  
                        && recv[0] < 10
                        && recv[0] != ((byte)RESULTCODE.OK))
                    {
                        break;
                    }
                    else
                    {
                        // start over in case we got off sync somehow
                        recvIdx = 3;
                    }
					
				}

				Version recvVersion = new Version(recv[0], recv[1], recv[2]);

				if (recvVersion < new Version(3, 3, 51))
				{
					try
					{
						if (!mRepeaterMode)
						{
							// If any of these throws, the panel gets BadData and a 250 ms pause
							// before the exception is rethrown.
							mSendSettings.EnsureZoneBaseAddressIsDefault();
							mSendSettings.EnsureZoneGroupsAreInDefaultMode(false);
							mSendSettings.EnsureT1T2DependentIsDefault();
						}
					}
					catch
					{
						xSendResult(RESULTCODE.BadData);
						mCtrl.Sleep(250);
						throw;
					}
				}
				xSendACK();

				xSendAndChecksum(new byte[] { (byte)mPCVersion.Major, (byte)mPCVersion.Minor, (byte)mPCVersion.Build });

				return recvVersion;
			}

			/// <summary>
			/// Fixes the packet sizes and sends them in the 16-byte layout Retrieve reads, with
			/// byte 14 left zero. The CRC is reset first so both ends begin the whole-exchange CRC
			/// with this packet.
			/// </summary>
			private void xSendPacketSizes()
			{
				this.xResetCRC32();
				byte[] data = new byte[16];

				mTranPanel.ZonePacketSize = 33;
				// At 51 bytes Retrieve reads zone address, RF serial, source address and cascade
				// bytes.
				mTranPanel.DevicePacketSize = 51;
				mTranPanel.OutputPacketSize = 60;
				mTranPanel.InputPacketSize = 4;
				mTranPanel.LoopPacketSize = 8;
				// At 68 bytes Retrieve reads the code page, panel type and RF fields.
				mTranPanel.PanelPacketSize = 68;
				mTranPanel.IsolatePacketSize = 11;

				mCtrl.RecordTry(Properties.Resources.SendPacketSizes);
				mCtrl.StartNextStage(1);
				BitConverter.GetBytes(mTranPanel.ZonePacketSize).CopyTo(data, 0);
				BitConverter.GetBytes(mTranPanel.DevicePacketSize).CopyTo(data, 2);
				BitConverter.GetBytes(mTranPanel.OutputPacketSize).CopyTo(data, 4);
				BitConverter.GetBytes(mTranPanel.InputPacketSize).CopyTo(data, 6);
				BitConverter.GetBytes(mTranPanel.LoopPacketSize).CopyTo(data, 8);
				BitConverter.GetBytes(mTranPanel.PanelPacketSize).CopyTo(data, 10);
				BitConverter.GetBytes(mTranPanel.IsolatePacketSize).CopyTo(data, 12);
				this.xSendAndChecksum(data);
			}

			/// <summary>
			/// Fills the attribute packet at the offsets Retrieve reads, plus the site's panel
			/// count at 49, the current date and time at 51 and a daylight-saving flag at 58.
			/// </summary>
			private void xSendPanelAttributes()
			{
				mCtrl.RecordTry(Properties.Resources.SendPanelAttr);
				mCtrl.StartNextStage(1);
				byte[] data = new byte[mTranPanel.PanelPacketSize];

				data[0] = Convert.ToByte(mTranPanel.Panel.Address);
				// Encoded with the code page AutoSetCodePage chose; unused bytes stay zero, ending
				// the string for the receiver.
				mTranPanel.Encoding.GetBytes(mTranPanel.Panel.Text).CopyTo(data, 1);
				data[33] = Convert.ToByte(mTranPanel.ZoneCount);
				data[34] = Convert.ToByte(mTranPanel.LoopCount);
				// Only the time part is read back; today's date fills the rest of the layout.
				xSetDateTime(data, 35, DateTime.Today + mTranPanel.Panel.DayStart);
				xSetDateTime(data, 42, DateTime.Today + mTranPanel.Panel.NightStart);
				data[49] = Convert.ToByte(mSiteSettings.Panels.Count);
				data[50] = Convert.ToByte(mTranPanel.Panel.TypeID);
				xSetDateTime(data, 51, DateTime.Now);
				data[58] = Convert.ToByte(DateTime.Now.IsDaylightSavingTime() ? 1 : 0);

				BitConverter.GetBytes(Convert.ToInt16(mTranPanel.CodePage)).CopyTo(data, 59);

                // Least significant byte first, mirroring the receiver's 24-bit read.
                data[61] = Convert.ToByte(mTranPanel.Panel.RFSerial & 0xff);
                data[62] = Convert.ToByte((mTranPanel.Panel.RFSerial & 0xff00) >> 8);
                data[63] = Convert.ToByte((mTranPanel.Panel.RFSerial & 0xff0000) >> 16);

				data[64] = Convert.ToByte(mTranPanel.Panel.RFSystemID);
				data[65] = Convert.ToByte(mTranPanel.Panel.RFSystemFreq);
				data[66] = Convert.ToByte(mTranPanel.Panel.RFOffsetCalibrationFreq);
				data[67] = Convert.ToByte(mTranPanel.Panel.RFOffsetCalibrationRSSI);

				this.xSendAndChecksum(data);
			}

			private void xSendZones()
			{
				mCtrl.RecordTry(Properties.Resources.SendZones);
				mCtrl.StartNextStage(mTranPanel.ZoneCount);

				foreach (FireZone fz in mTranPanel.Panel.EnumerateFireZones(true))
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = new byte[mTranPanel.ZonePacketSize];
					data[0] = Convert.ToByte(fz.Number);

					mTranPanel.Encoding.GetBytes(fz.Text).CopyTo(data, 1);

					xSendAndChecksum(data);
					mCtrl.StartNextStep();
				}
			}

			private void xSendLoops()
			{
				mCtrl.RecordTry(Properties.Resources.SendLoops);
				mCtrl.StartNextStage(mTranPanel.LoopCount);

				// Sent in loop-number order, with the three counts as 16-bit values from byte 2.
				foreach (var o in mTranLoops.OrderBy(r => r.Loop.Number))
				{
					mCtrl.EnsureShouldContinue();
					byte[] data = new byte[mTranPanel.LoopPacketSize];
					data[0] = Convert.ToByte(o.Loop.Number);
					data[1] = Convert.ToByte(o.AddressCount);
                    
					BitConverter.GetBytes(Convert.ToInt16(o.InputCount)).CopyTo(data, 2);
					BitConverter.GetBytes(Convert.ToInt16(o.IsolateCount)).CopyTo(data, 4);
					BitConverter.GetBytes(Convert.ToInt16(o.OutputCount)).CopyTo(data, 6);

					xSendAndChecksum(data);
					mCtrl.StartNextStep();
				}
			}

			/// <summary>
			/// One packet per device in the layout Retrieve reads; the total announced beforehand
			/// comes from TranLoop.AddressCount.
			/// </summary>
			private void xSendDevices()
			{
				int totalAddresses = 0;
				foreach (TranLoop o in mTranLoops)
					totalAddresses += o.AddressCount;

				mCtrl.RecordTry(Properties.Resources.SendDevices);
				mCtrl.StartNextStage(totalAddresses);

				foreach (FireLoop l in this.mTranPanel.Panel.EnumerateFireLoops(true))
				{
					foreach (FireDevice fd in l.EnumerateFireDevices(true))
					{
						mCtrl.EnsureShouldContinue();
						byte[] data = new byte[mTranPanel.DevicePacketSize];

						data[0] = Convert.ToByte(fd.Address);
						// Zones are stored one-based and sent zero-based, so zone 1 goes out as 0;
						// zone 0 makes Convert.ToByte throw.
						data[1] = Convert.ToByte(fd.ZoneNumber - 1);
						data[2] = Convert.ToByte(l.Number);
						data[3] = Convert.ToByte(fd.TypeID);
						// Reverses the receive mapping, 33 becoming 29, except on panel type 10.
						if (mTranPanel.Panel.TypeID != 10 && data[3] >= 32 && data[3] <= 35) data[3] -= 4;

						if (fd.Sounder != null)
						{
							data[4] = Convert.ToByte(fd.Sounder.Volume & 0x0f);
							data[4] |= Convert.ToByte((fd.Sounder.Tone & 0x0f) << 4);
						}

						mTranPanel.Encoding.GetBytes(fd.Text).CopyTo(data, 5);

						data[37] = Convert.ToByte(fd.ZoneAddress);
						data[38] |= 0x01;	// We are always going to specify the remote address from now on
						data[39] = Convert.ToByte(fd.RFSerial & 0xff);
						data[40] = Convert.ToByte((fd.RFSerial & 0xff00) >> 8);
						data[41] = Convert.ToByte((fd.RFSerial & 0xff0000) >> 16);

						data[42] = Convert.ToByte(fd.SourceAddress);

						// Only the first input's cascade is sent, and only for trigger 12: delay
						// in byte 43 and up to seven zones in 44 to 50.
						if (fd.Inputs != null && fd.Inputs.Count > 0)
						{
							var input = fd.Inputs.First();
							var cascade = input.Cascade;
							if (cascade != null && input.Allocated != null && input.Trigger == 12)
							{
								data[43] = Convert.ToByte(cascade.DelaySecs & 0xff);
								for (int i = 0; i < 7 && i < input.Allocated.Count; i++)
									data[44 + i] = Convert.ToByte(input.Allocated[i].Zone);
							}
						}

						xSendAndChecksum(data);
						mCtrl.StartNextStep();
					}
				}
			}

			/// <summary>
			/// Inputs go out only for device types with UploadCauseAndEffect, the filter
			/// TranLoop.CalculateCounts uses, so the packet count matches the announced total; each
			/// device's inputs go in number order.
			/// </summary>
			private void xSendInputs()
			{
				int totalInputs = 0;
				foreach (TranLoop o in mTranLoops)
					totalInputs += o.InputCount;

				mCtrl.RecordTry(Properties.Resources.SendInputs);
				mCtrl.StartNextStage(totalInputs);

				foreach (FireLoop l in mTranPanel.Panel.EnumerateFireLoops(true))
				{
					foreach (FireDevice fd in l.EnumerateFireDevices(true))
					{
						Device dType = xGetDevice(fd.TypeID);
						if (dType.UploadCauseAndEffect)
						{
							foreach (FireInput fi in fd.Inputs.OrderBy(r => r.Number))
							{
								mCtrl.EnsureShouldContinue();
								byte[] data = new byte[mTranPanel.InputPacketSize];
								data[0] = Convert.ToByte(l.Number);
								data[1] = Convert.ToByte(fd.Address);
								data[2] = Convert.ToByte(fi.Number);
								data[3] = Convert.ToByte(fi.Trigger);
								if (fi.DayNight) data[3] |= 0x10;
								if (fi.NonLatching) data[3] |= 0x20;

								xSendAndChecksum(data);
								mCtrl.StartNextStep();
							}
						}
					}
				}
			}

			/// <summary>
			/// One packet per input that is not trigger 12 and has allocations, the same rule as
			/// IsolateCount; up to eight entries fill bytes 3 to 10.
			/// </summary>
			private void xSendIsolateLists()
			{
				int totalIsolates = 0;
				foreach (TranLoop o in mTranLoops)
					totalIsolates += o.IsolateCount;

				mCtrl.RecordTry(Properties.Resources.SendIsolateLists);
				mCtrl.StartNextStage(totalIsolates);

				foreach (FireLoop l in mTranPanel.Panel.EnumerateFireLoops(true))
				{
					foreach (FireDevice fd in l.EnumerateFireDevices(true))
					{
						Device dType = xGetDevice(fd.TypeID);
						if (dType.UploadCauseAndEffect)
						{
							foreach (FireInput fi in fd.Inputs.OrderBy(r => r.Number))
							{
								mCtrl.EnsureShouldContinue();

								if (fi.Trigger != 12 && fi.Allocated.Count > 0)
								{
									byte[] data = new byte[mTranPanel.IsolatePacketSize];
									data[0] = Convert.ToByte(l.Number);
									data[1] = Convert.ToByte(fd.Address);
									data[2] = Convert.ToByte(fi.Number);

									int i = 3;
									foreach (AllocatedEntry fae in fi.Allocated)
									{
										if (i >= data.Length) break;
										// Each entry byte is the sum of its four fields, so an
										// entry with only Zone 7 set sends 7; Retrieve reads it
										// back as an address for trigger 5 and a zone otherwise.
										data[i++] = Convert.ToByte(fae.Address + fae.Loop + fae.Panel + fae.Zone);
									}
									xSendAndChecksum(data);
									mCtrl.StartNextStep();
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// One packet per output in the 60-byte layout Retrieve reads: stage count bits in byte
			/// 3, three bytes per stage from 3 + 3 × stage and up to 16 allocation bytes per stage
			/// from 12 + 16 × stage. At most three stages are sent.
			/// </summary>
			private void xSendOutputs(bool stageHasPulseDurations)
			{
				int totalOutputs = 0;
				foreach (TranLoop o in mTranLoops)
					totalOutputs += o.OutputCount;

				mCtrl.RecordTry(Properties.Resources.SendOutputs);
				mCtrl.StartNextStage(totalOutputs);

				foreach (FireLoop l in mTranPanel.Panel.EnumerateFireLoops(true))
				{
					foreach (FireDevice fd in l.EnumerateFireDevices(true))
					{
						Device dType = xGetDevice(fd.TypeID);
						if (dType.UploadCauseAndEffect)
						{
							foreach (FireOutput fo in fd.Outputs.OrderBy(r => r.Number))
							{
								mCtrl.EnsureShouldContinue();
								byte[] data = new byte[mTranPanel.OutputPacketSize];
								data[0] = Convert.ToByte(l.Number);
								data[1] = Convert.ToByte(fd.Address);
								data[2] = Convert.ToByte(fo.Number);

								int stageCount = Math.Min(3, fo.StageCount);
								// Two stages give (2 − 1) << 6 = 0x40.
								data[3] |= Convert.ToByte(((stageCount - 1) << 6));

								for (int stageID = 0; stageID < stageCount; stageID++)
								{
									FireOutputStage fos = fo.Stages[stageID];

									if (fos.Continuous) data[stageID * 3 + 3] |= 0x01;
									if (!fos.Continuous) data[stageID * 3 + 3] |= 0x02;
									// Trigger 9 always sets the double-knock bit, whatever
									// DoubleKnock holds.
									if (fos.DoubleKnock || fos.Trigger == 9) data[stageID * 3 + 3] |= 0x04;
									if (fos.Delay > 0) data[stageID * 3 + 3] |= 0x08;
									if (fos.DependencyTypeC) data[stageID * 3 + 3] |= 0x10;
									if (fos.MCPOverride) data[stageID * 3 + 3] |= 0x20;

									data[stageID * 3 + 4] = Convert.ToByte((Convert.ToByte(fos.Trigger) & 0x0f));
									data[stageID * 3 + 4] |= Convert.ToByte((fos.Delay << 4) & 0xf0);

									if (stageHasPulseDurations)
									{
										data[stageID * 3 + 5] = Convert.ToByte(fos.PulsingOffDuration & 0x0f);
										data[stageID * 3 + 5] |= Convert.ToByte((fos.PulsingOnDuration << 4) & 0xf0);
									}
									else
									{
										// The output-wide flags are written into every stage's
										// third byte; Retrieve reads them from the first stage
										// only.
										if (fo.T1T2Dependent) data[stageID * 3 + 5] |= 0x01;
										if (fo.ExcludeFromEvac) data[stageID * 3 + 5] |= 0x02;
									}

									int m = Math.Min(fos.Allocated.Count, 16);
									for (int i = 0; i < m; i++)
										data[stageID * 16 + i + 12] = Convert.ToByte(fos.Allocated[i].CalcSum());
								}

								xSendAndChecksum(data);
								mCtrl.StartNextStep();
							}
						}
					}
				}
			}

			/// <summary>
			/// Sends non-UL panel outputs as 60-byte messages in context 1, ordered by type, then
			/// closes the context; nothing is offered when the panel has no outputs.
			/// </summary>
			private void xSendPanelOutputs()
			{
				mCtrl.RecordTry(Properties.Resources.SendPanelOutputs);
				mCtrl.StartNextStage(mTranPanel.OutputCount);

				if (mTranPanel.Panel.Outputs.Count > 0)
				{
					xOfferContext(1, true);

					foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs.OrderBy(r => r.Type))
					{
						mCtrl.EnsureShouldContinue();
						if (!fp.IsUL) // Suppress Sending UL output information to panel
						{
							byte[] data = new byte[60];
							data[0] = Convert.ToByte(fp.Type);
							data[1] = Convert.ToByte((fp.Continuous ? 0x01 : 0x00) | (!fp.Continuous ? 0x02 : 0x00) | (fp.DoubleKnock ? 0x04 : 0x00) | (fp.Delay > 0 ? 0x08 : 0x00) | (fp.DependencyTypeC ? 0x10 : 0x00) | (fp.MCPOverride ? 0x20 : 0x00));
							data[2] = Convert.ToByte(Convert.ToByte(fp.Trigger & 0x0f) | Convert.ToByte((fp.Delay << 4) & 0xf0));

							int m = Math.Min(8, fp.Allocated.Count);
							for (int j = 0; j < m; j++)
							{
								if (fp.Trigger == 1)
									data[j * 2 + 3] = Convert.ToByte(fp.Allocated[j].Zone);
								else
								{
									data[j * 2 + 3] = Convert.ToByte(fp.Allocated[j].Address);
									data[j * 2 + 4] = Convert.ToByte(fp.Allocated[j].Loop);
								}
							}

							xOfferAndSendMsg(1, data, true);
							mCtrl.StartNextStep();
						}
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Panel inputs go out in context 2 as 18-byte messages ordered by type: type, trigger
			/// and up to eight slots, address and loop for trigger 5 and zone otherwise.
			/// </summary>
			private void xSendPanelInputs()
			{
				mCtrl.RecordTry(Properties.Resources.SendPanelInputs);
				mCtrl.StartNextStage(mTranPanel.InputCount);

				if (mTranPanel.Panel.Inputs.Count > 0)
				{
					xOfferContext(2, true);

					foreach (FirePanelInput fp in mTranPanel.Panel.Inputs.OrderBy(r => r.Type))
					{
						mCtrl.EnsureShouldContinue();
						byte[] data = new byte[18];
						data[0] = Convert.ToByte(fp.Type);
						data[1] = Convert.ToByte(fp.Trigger);

						int m = Math.Min(8, fp.Allocated.Count);
						for (int j = 0; j < m; j++)
						{
							if (fp.Trigger == 5)
							{
								data[j * 2 + 2] = Convert.ToByte(fp.Allocated[j].Address);
								data[j * 2 + 3] = Convert.ToByte(fp.Allocated[j].Loop);
							}
							else
								data[j * 2 + 2] = Convert.ToByte(fp.Allocated[j].Zone);
						}

						xOfferAndSendMsg(1, data, true);
						mCtrl.StartNextStep();
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Each group goes out as its number followed by up to 32 panel and zone pairs, so
			/// three entries make a 7-byte message; nothing is offered when there are no groups.
			/// </summary>
			private void xSendZoneGroups()
			{
				mCtrl.RecordTry(Properties.Resources.SendZoneGroups);
				mCtrl.StartNextStage(mTranPanel.Panel.ZoneGroups.Groups.Count);

				if (mTranPanel.Panel.ZoneGroups.Groups.Count > 0 && xOfferContext(5, true))
				{
					foreach (FireZoneGroup fzg in mTranPanel.Panel.ZoneGroups.Groups.OrderBy(r => r.Number))
					{
						mCtrl.EnsureShouldContinue();

						int m = Math.Min(32, fzg.Allocated.Count);
						byte[] data = new byte[1 + m * 2];
						data[0] = Convert.ToByte(fzg.Number);
						for (int j = 0; j < m; j++)
						{
							AllocatedEntry fae = fzg.Allocated[j];
							data[j * 2 + 1] = Convert.ToByte(fae.Panel);
							data[j * 2 + 2] = Convert.ToByte(fae.Zone);
						}

						xOfferAndSendMsg(1, data, true);
						mCtrl.StartNextStep();
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// One three-byte message per panel on the site, so every panel receives every base
			/// address and keeps only its own; base 272 goes out as 0x10, 0x01.
			/// </summary>
			private void xSendZoneBaseAddresses()
			{
				mCtrl.RecordTry(Properties.Resources.SendZoneBaseAddr);
				mCtrl.StartNextStage(mSiteSettings.Panels.Count);

				if (xOfferContext(6, true))
				{
					byte[] data;
					foreach (SISettings.FirePanel fp in mSiteSettings.EnumerateFirePanels(true))
					{
						mCtrl.EnsureShouldContinue();
						data = new byte[3];
						data[0] = Convert.ToByte(fp.Address);
						data[1] = Convert.ToByte(fp.ZoneBaseAddress & 0xff);
						data[2] = Convert.ToByte((fp.ZoneBaseAddress >> 8) & 0xff);

						xOfferAndSendMsg(1, data, true);
						mCtrl.StartNextStep();
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Sends stored panel data in list order, offering a context whenever the context ID
			/// changes and closing the previous one first, so consecutive items with the same
			/// context share one offer.
			/// </summary>
			private void xSendPanelData()
			{
				mCtrl.RecordTry(Properties.Resources.SendPanelData);
				mCtrl.StartNextStage(mTranPanel.Panel.Data.Count);

				byte lastContext = 0;
				foreach (FirePanelData fpd in mTranPanel.Panel.Data)
				{
					mCtrl.EnsureShouldContinue();
					if (lastContext != fpd.ContextID)
					{
						if (lastContext != 0)
						{
							xSendPanelEnd();
							lastContext = 0;
						}
						if (!xOfferContext(Convert.ToByte(fpd.ContextID), true))
						{
							mCtrl.StartNextStep();
							continue;
						}
					}

					xOfferAndSendMsg(Convert.ToByte(fpd.PacketID), fpd.Data.ToArray(), true);
					mCtrl.StartNextStep();
					lastContext = Convert.ToByte(fpd.ContextID);
				}

				if (lastContext != 0)
					xSendPanelEnd();
			}

			/// <summary>
			/// Each UL relay output becomes a 12-byte message 1 in context 170, with bit ULNumber −
			/// 1 set in byte 0 for silence, 1 for fire, 5 for supervisory and 10 for trouble;
			/// ULNumber 3 sets 0x04. The block is skipped when no output has this type.
			/// </summary>
			private void xSendPanelULRelays()
			{
				int iULOutputCount = 0;
				foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					if (fp.Type == 0xFFFF01) { iULOutputCount++; }

				mCtrl.RecordTry(Properties.Resources.SendPanelULRelays);
				mCtrl.StartNextStage(iULOutputCount);

				if (iULOutputCount > 0)
				{
					xOfferContext(170, true);

					foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					{
						mCtrl.EnsureShouldContinue();

						if (fp.Type == 0xFFFF01)
						{
							byte[] data = new byte[12];
							if (fp.ULSilence) { data[0] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULFire) { data[1] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULSupervisory) { data[5] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULTrouble) { data[10] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }

							xOfferAndSendMsg(1, data, true);
							mCtrl.StartNextStep();
						}
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Same scheme for UL NAC outputs as 14-byte message 2, using bytes 0, 1, 3 and 5 for
			/// silence, fire, auxiliary and supervisory.
			/// </summary>
			private void xSendPanelULNacs()
			{
				int iULOutputCount = 0;
				foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					if (fp.Type == 0xFFFF00) { iULOutputCount++; }

				mCtrl.RecordTry(Properties.Resources.SendPanelULNACs);
				mCtrl.StartNextStage(iULOutputCount);

				if (iULOutputCount > 0)
				{
					xOfferContext(170, true);

					foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					{
						mCtrl.EnsureShouldContinue();

						if (fp.Type == 0xFFFF00)
						{
							byte[] data = new byte[14];
							if (fp.ULSilence) { data[0] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULFire) { data[1] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULAux) { data[3] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }
							if (fp.ULSupervisory) { data[5] += Convert.ToByte(Math.Pow(2, (fp.ULNumber - 1))); }

							xOfferAndSendMsg(2, data, true);
							mCtrl.StartNextStep();
						}
					}

					xSendPanelEnd();
				}
			}

			/// <summary>
			/// One 4-byte message 3 holding each UL NAC output's cadence in the slot for its
			/// ULNumber, sent in its own context 170 block.
			/// </summary>
			private void xSendPanelULCadences()
			{
				int iULOutputCount = 0;
				foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					if (fp.Type == 0xFFFF00) { iULOutputCount++; }

				mCtrl.RecordTry(Properties.Resources.SendPanelULCadences);
				mCtrl.StartNextStage(1);

				if (iULOutputCount > 0)
				{
					xOfferContext(170, true);

					byte[] data = new byte[4];
					foreach (FirePanelOutput fp in mTranPanel.Panel.Outputs)
					{
						// The cadence array holds 4 slots, one for each ULNumber from 1 to 4.
						if (fp.Type == 0xFFFF00 && fp.ULNumber <= data.Length)
						{
							data[fp.ULNumber - 1] = Convert.ToByte(fp.ULCadence);
						}
					}

					xOfferAndSendMsg(3, data, true);
					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Offered as optional, so a panel that does not answer OK is skipped. The CRC is taken
			/// before sending, so its own bytes are not part of it, which is what Retrieve compares
			/// against.
			/// </summary>
			private void xSendFullCDRChecksum()
			{
				if (xOfferContext(4, false))
				{
					xOfferAndSendMsg(1, BitConverter.GetBytes(xGenerateCRC32()), false);
					xSendPanelEnd();
				}
			}

			/// <summary>
			/// Sends the context and a 255 filler byte. A required offer throws through xGetOK when
			/// refused; an optional one returns false on any exception from xGetOK.
			/// </summary>
			private bool xOfferContext(byte context, bool req)
			{
				xSendBytes(new byte[] { context, 255 });

				if (req)
				{
					xGetOK();
					return true;
				}
				else
				{
					try
					{
						xGetOK();
						return true;
					}
					catch
					{
						return false;
					}
				}
			}

			/// <summary>
			/// Sends the message ID and length, waits for OK, then sends the payload with checksum
			/// and retries; when optional, a refusal skips the payload. Convert.ToByte throws for
			/// lengths above 255.
			/// </summary>
			private void xOfferAndSendMsg(byte msgType, byte[] msg, bool req)
			{
				xSendBytes(new byte[] { msgType, Convert.ToByte(msg.Length) });

				if (req)
				{
					xGetOK();
				}
				else
				{
					try { xGetOK(); }
					catch { return; }
				}

				xSendAndChecksum(msg);
			}

			/// <summary>
			/// The first 255 ends the current context's packets and the second is the byte the
			/// receiver reads after it; sent after the last context it ends the offers altogether.
			/// The 50 ms pause follows before the next offer.
			/// </summary>
			private void xSendPanelEnd()
			{
				xSendBytes(new byte[] { 255, 255 });
				mCtrl.Sleep(50);
			}
		}

		/// <summary>
		/// Transfer parameters both directions agree on: text encoding, packet sizes, and zone,
		/// loop and panel I/O counts.
		/// </summary>
		public class TranPanel
		{
			public readonly SISettings.FirePanel Panel;

			/// <summary>
			/// Setting the code page replaces Encoding; reading gives 0 when no encoding is set.
			/// </summary>
			public int CodePage
			{
				get
				{ return (Encoding != null) ? Encoding.CodePage : 0; }
				set
				{ Encoding = Encoding.GetEncoding(value); }
			}

			public Encoding Encoding = Encoding.Default;
			public ushort ZonePacketSize;
			public ushort DevicePacketSize;
			public ushort OutputPacketSize;
			public ushort InputPacketSize;
			public ushort LoopPacketSize;
			public ushort PanelPacketSize;
			public ushort IsolatePacketSize;

			public ushort ZoneCount;
			public ushort LoopCount;
			public ushort InputCount;
			public ushort OutputCount;

			public bool DownloadSupportsContextOffers;


			public TranPanel(SISettings.FirePanel panel)
			{ Panel = panel; }

			/// <summary>
			/// Tries six Windows code pages in order and takes the first that represents the panel
			/// name and every zone and device name without loss. When none does, it picks the one
			/// with the fewest lost characters; 1252 losing 3 and 1251 losing 1 gives 1251.
			/// </summary>
			public void AutoSetCodePage()
			{
				Dictionary<ushort, int> missing = new Dictionary<ushort, int>();

				foreach (int cpInt in new int[] { 1252, 1250, 1251, 1253, 1256, 1258 })
				{
					ushort cp = (ushort)cpInt;
					Encoding e = Encoding.GetEncoding(cp);

					int totalMissing = 0;
					totalMissing += xCountMissing(Panel.Text, e);

					foreach (FireZone fz in Panel.EnumerateFireZones(false))
						totalMissing += xCountMissing(fz.Text, e);

					foreach (FireLoop l in Panel.EnumerateFireLoops(false))
						foreach (FireDevice fd in l.EnumerateFireDevices(false))
							totalMissing += xCountMissing(fd.Text, e);

					if (totalMissing == 0)
					{
						Encoding = e;
						return;
					}

					missing[cp] = totalMissing;
				}

				int bestScore = int.MaxValue;
				ushort bestCP = 0;
				foreach (KeyValuePair<ushort, int> kvp in missing)
					if (kvp.Value < bestScore)
					{
						bestScore = kvp.Value;
						bestCP = kvp.Key;
					}

				CodePage = bestCP;
			}

			/// <summary>
			/// Counts for the Send side: zones, loops, panel inputs, and panel outputs other than
			/// UL ones, matching what xSendPanelOutputs sends.
			/// </summary>
			public void CalculateCounts()
			{
				this.ZoneCount = Convert.ToUInt16(Panel.Zones.Count);
				this.LoopCount = Convert.ToUInt16(Panel.Loops.Count);
				this.InputCount = 0;
				this.OutputCount = 0;

				if (Panel.Inputs != null) { InputCount += Convert.ToUInt16(Panel.Inputs.Count); }

				if (Panel.Outputs != null)
					foreach (FirePanelOutput fp in Panel.Outputs)
						if (!fp.IsUL) // Suppress UL output lines
							this.OutputCount++;
			}

			protected int xCountMissing(string text, Encoding e)
			{
				int r = 0;
				string sr = e.GetString(e.GetBytes(text));
				for (int i = 0; i < sr.Length; i++)
					if (sr[i] != text[i]) r++;

				return r;
			}
		}

		/// <summary>
		/// Per-loop counts announced in the loop packet, which set how many device, input, isolate
		/// and output packets follow.
		/// </summary>
		public class TranLoop
		{
			public readonly SISettings.FireLoop Loop;
			public int AddressCount;
			public int InputCount;
			public int IsolateCount;
			public int OutputCount;

			public TranLoop(SISettings.FireLoop loop)
			{ Loop = loop; }

			/// <summary>
			/// Resolves a device type from a type ID; Send passes xGetDevice.
			/// </summary>
			public delegate Device GetDevice(int typeID);

			/// <summary>
			/// Counts every device as an address, but inputs, isolate lists and outputs only for
			/// device types with UploadCauseAndEffect, the same filters the send stages apply. An
			/// input counts as an isolate list when it has allocations and its trigger is not 12.
			/// </summary>
			public void CalculateCounts(GetDevice getDevice)
			{
				AddressCount = Loop.Devices.Count;
				InputCount = 0;
				IsolateCount = 0;
				OutputCount = 0;

				foreach (FireDevice device in Loop.EnumerateFireDevices(false))
				{
					Device deviceType = getDevice(device.TypeID);
					if (deviceType.UploadCauseAndEffect)
					{
						if (device.Inputs != null)
						{
							InputCount += device.Inputs.Count;
							foreach (FireInput input in device.Inputs)
								if (input.Allocated.Count > 0 && input.Trigger != 12)
									IsolateCount++;
						}
						if (device.Outputs != null)
							OutputCount += device.Outputs.Count;
					}
				}
			}
		}
	}
}
