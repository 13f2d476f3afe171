/*
 * Holds serial-port code for two users: an XModem-CRC receiver task that downloads a file into
 * memory, and an abstract base class for protocol classes. The base class opens a port from a
 * settings object, sends and receives bytes within an overall deadline, logs the traffic and stops
 * when its ThreadCom reports cancellation. XModemRecv opens and closes its own port through
 * SerialCom's static sOpen and sCloseDispose, which pair a finalizer suppression with its
 * re-registration. SerialCom keeps one port in mNet, which xConnect must open before the send and
 * receive helpers are used, and Dispose releases both the port and the log.
 */
using System;
using System.IO.Ports;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
	public class XModemRecv : LongRunningTask, IAmCancellable
	{
		private string port;
		private byte[] res = new byte[0];
		public byte[] Content { get { return res; } }

		public XModemRecv(string _port)
		{
			port = _port;
		}

		public override string JobName
		{
			get { return Resources.XModemRecv; }
		}

		public override void Begin()
		{
			// The port is created outside try so that finally always releases it through
			// sCloseDispose, even when opening fails.
			SerialPort sp = new SerialPort(port, 38400, Parity.None, 8, StopBits.One);
			try
			{
				sp.WriteTimeout = 2000;
				sp.ReadTimeout = 2000;
				SerialCom.sOpen(sp);
				// 0x43, the character C, requests CRC mode from the sender.
				sp.Write(new byte[] { 0x43 }, 0, 1);
				int blockCounter = 1;
				byte seqByte = 0x01;
				// Frame layout: header, block number, its complement, 128 data bytes, CRC high
				// byte, CRC low byte.
				byte[] inBuf = new byte[133];
				int errors = 0;
				//continue till tranfer complete
				while ((inBuf[0] = Convert.ToByte(sp.ReadByte())) != 0x04 && !cancelled)
				{
					for (int k = 1; k < 133; k++)
					{
						byte b = Convert.ToByte(sp.ReadByte());
						inBuf[k] = b;
					}
					//check received data for checksum
					UInt16 receivedCRC = Convert.ToUInt16(inBuf[131] << 8 | inBuf[132]);
					UInt16 CRCCalc = 0;
					// This is CRC-16 with polynomial 0x1021 and start value 0 over the 128 data
					// bytes, compared with the big-endian CRC at bytes 131 and 132.
					for (int k = 3; k < 131; k++)
					{
						// Exchange upper and lower byte
						CRCCalc = (ushort)((CRCCalc >> 8) | (CRCCalc << 8));
						// add byte to sum of others
						CRCCalc ^= inBuf[k];
						// high byte of sum is XORed with sum itself shifted by 4 bits to the right
						CRCCalc ^= (UInt16)((CRCCalc & 0xFF) >> 4);
						// shift to left by sum of 12
						CRCCalc ^= (UInt16)((CRCCalc << 8) << 4);
						// shift to left by 5 bits
						CRCCalc ^= (UInt16)(((CRCCalc & 0xFF) << 4) << 1);
					}
					//error checking
					if (receivedCRC != CRCCalc || inBuf[1] != (byte)(0xFF - inBuf[2]))
					{
						// NAK asks for a resend. Since errors resets only on a stored frame, the
						// eleventh bad frame in a row aborts.
						sp.Write(new byte[] { 0x15 }, 0, 1);
						errors++;
						if (errors > 10)
							throw new Exception(Resources.LogDownloadCorrupted);
					}
					else
					{
						//if error free
						if (inBuf[1] == seqByte) //sequence number match
						{
							errors = 0;
							// Example: for the second stored frame res becomes 256 bytes and the
							// data is copied to offset 128.
							Array.Resize(ref res, blockCounter * 128);
							Array.Copy(inBuf, 3, res, (blockCounter - 1) * 128, 128);
							UpdateStage(string.Format(Resources.LogRetrProgress, res.Length, blockCounter));
						}
						else
						{
							// A skipped frame cannot be recovered, so ten NAKs are sent and the
							// download is abandoned. A smaller number is a repeated frame.
							if (inBuf[1] > blockCounter)
							{
								// Multiple Acknowledgements
								for (int k = 0; k < 10; k++)
								{
									sp.Write(new byte[] { 0x15 }, 0, 1);
								}
								throw new Exception(Resources.LogDownloadCorrupted);
							}
						}

						// The ACK is sent even when the frame was not stored, as in the
						// smaller-number case above; the counters advance only for a stored frame.
						sp.Write(new byte[] { 0x06 }, 0, 1);
						if (inBuf[1] == seqByte)
						{
							blockCounter++;
							seqByte++;
						}
					}
				}
				// Acknowledges the 0x04 end byte. This also runs after a cancel.
				sp.Write(new byte[] { 0x06 }, 0, 1);
			}
			finally
			{
				SerialCom.sCloseDispose(sp);
			}
		}

		public void Cancel()
		{
			cancelled = true;
		}
	}

	/// <summary>
	/// Settings read by SerialCom.xConnect. Parity and HandShake stay at their enum defaults, None.
	/// TimeOutMS is the overall receive deadline, not the per-read timeout.
	/// </summary>
	public class SerialConfig
	{
		public string Port = "COM1";
		public int Baud = 38400;
		public Parity Parity;
		public StopBits StopBits = StopBits.One;
		public int DataBits = 8;
		public Handshake HandShake;
		public int TimeOutMS = 5000;
	}

	public abstract class SerialCom : IDisposable
	{
		/// <summary>
		/// Thrown by xEnsureShouldContinue when the ThreadCom reports cancellation, carrying the
		/// localized Cancelled text.
		/// </summary>
		public class Exception_Cancelled : Exception_ThreadShouldEnd
		{
			public Exception_Cancelled()
				: base(Resources.Cancelled)
			{
			}
		}

		SerialConfig mConfig = new SerialConfig();
		ThreadCom mCom;
		SerialPort mNet;
		int mTimeOutMS;
		System.IO.StreamWriter mLog;
		public SerialCom() { }
		public SerialCom(ThreadCom com) { mCom = com; }
		public bool IsConnected { get { return mNet != null && mNet.IsOpen; } }
		public SerialConfig Config { get { return mConfig; } set { mConfig = value; } }
		public ThreadCom Com { get { return mCom; } set { mCom = value; } }
		public System.IO.StreamWriter Log { get { return mLog; } set { mLog = value; } }
		/// <summary>
		/// Releases the port, then flushes and closes the log and clears it, so a second call finds
		/// nothing left to close.
		/// </summary>
		public virtual void Dispose()
		{
			xDisconnect();
			if (mLog != null)
			{
				mLog.Flush();
				mLog.Close();
				mLog = null;
			}
		}
		public static void sOpen(SerialPort port)
		{
			if (port == null)
				throw new InvalidOperationException("SerialPort is null.");
			port.Open();
			System.GC.SuppressFinalize(port.BaseStream);//.net 3.5 - fixes exception bug (comport unauthorized)
		}
		public static void sCloseDispose(SerialPort port)
		{
			if (port == null)
				return;
			try
			{
				try
				{
					// Undoes the SuppressFinalize from sOpen before closing. Every failure in
					// close or dispose is swallowed, so this never throws.
					System.GC.ReRegisterForFinalize(port.BaseStream);
				}
				catch { }
				port.Close();
				port.Dispose();
			}
			catch { }
		}
		public void SetCom(ThreadCom com) { mCom = com; }
		#region -- helpers --
		/// <summary>
		/// Polls every millisecond so that a cancellation raises Exception_Cancelled partway
		/// through the wait.
		/// </summary>
		protected void xSleep(int ms)
		{
			var start = DateTime.UtcNow;
			while ((DateTime.UtcNow - start).TotalMilliseconds < ms)
			{
				xEnsureShouldContinue();
				System.Threading.Thread.Sleep(1);
			}
		}
		protected void xEnsureShouldContinue()
		{
			if (xShouldEnd)
				throw new Exception_Cancelled();
		}
		/// <summary>
		/// With no ThreadCom set this is always false, so the helpers never cancel.
		/// </summary>
		protected bool xShouldEnd { get { return mCom != null && mCom.IsCancelled; } }
		protected bool xShouldContinue { get { return !xShouldEnd; } }
		#endregion

		#region -- network wrappers --
		/// <summary>
		/// Any open port is released first. A failure to open is swallowed and leaves mNet null, so
		/// callers must check IsConnected before using the other helpers.
		/// </summary>
		protected void xConnect()
		{
			xDisconnect();
			mNet = new SerialPort();
			mNet.PortName = mConfig.Port;
			mNet.BaudRate = mConfig.Baud;
			mNet.DataBits = mConfig.DataBits;
			// The chained assignment also writes One back into the config, replacing whatever stop
			// bits it held.
			mNet.StopBits = mConfig.StopBits = StopBits.One;
			mNet.Parity = mConfig.Parity;
			mNet.Handshake = mConfig.HandShake;
			mNet.WriteTimeout = 1000;
			// Each read blocks at most one second so that xRecvByte can check for cancellation
			// between attempts, while the full TimeOutMS applies through its deadline. Example:
			// TimeOutMS 5000 gives 1000 ms reads, retried until five seconds have passed.
			mNet.ReadTimeout = Math.Min(1000, mConfig.TimeOutMS);
			mTimeOutMS = mConfig.TimeOutMS;
			try
			{
				sOpen(mNet);
			}
			catch
			{
				mNet.Close();
				mNet.Dispose();
				mNet = null;
			}
		}
		protected void xDisconnect()
		{
			if (mNet != null)
			{
				sCloseDispose(mNet);
				mNet = null;
			}
		}
		/// <summary>
		/// Retries reads until a byte arrives or giveUp has passed, checking for cancellation
		/// before each attempt. Other read exceptions are retried like timeouts and become a
		/// TimeoutException once the deadline is past.
		/// </summary>
		private byte xRecvByte(System.DateTime giveUp)
		{
			byte res;
			while (true)
			{
				xEnsureShouldContinue();
				try
				{
					res = (byte)mNet.ReadByte();
				}
				catch (TimeoutException)
				{
					if (DateTime.UtcNow > giveUp)
						throw;
					continue;
				}
				catch (Exception)
				{
					//timeout appears as a non-timeout exception (7f) on serial link, surprisingly
					if (DateTime.UtcNow > giveUp)
						throw new TimeoutException();
					continue;
				}
				break;
			}
			if (mLog != null)
				mLog.WriteLine("Recv: " + Formatters.HexArray(new[] { res }));
			return res;
		}
		protected byte xRecvByte()
		{
			return xRecvByte(DateTime.UtcNow.AddMilliseconds(mTimeOutMS));
		}
		protected byte[] xRecvBytes(int size)
		{
			var buf = new byte[(int)size];
			// One deadline covers the whole buffer, so all of the bytes must arrive within
			// mTimeOutMS, not each byte separately.
			var giveUp = DateTime.UtcNow.AddMilliseconds(mTimeOutMS);
			for (int i = 0, to = buf.Length; i < to; i++)
			{
				xEnsureShouldContinue();
				buf[i] = xRecvByte(giveUp);
			}
			return buf;
		}
		protected void xSendBytes(byte[] buf)
		{
			if (mLog != null)
			{
				// Sends are timestamped and flushed at once. Received bytes are written without a
				// flush until xFlushLogIfReq or Dispose runs.
				mLog.WriteLine(DateTime.Now.ToString("hh:mm:ss") + ": " + xPacketToText(true, buf));
				mLog.Flush();
			}
			mNet.Write(buf, 0, buf.Length);
		}
		protected string xPacketToText(bool sent, byte[] bytes)
		{
			string res;
			if (sent)
				res = "Sent:\t";
			else
				res = "Recv:\t";
			res += Formatters.HexArray(bytes);
			return res;
		}
		protected void xFlushLogIfReq() { if (mLog != null) mLog.Flush(); }
		#endregion
	}
}
