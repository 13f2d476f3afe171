/*
 * Runs one serial-port transfer as a threaded task. xProcess reads the SerialConfig stored by
 * SetPort under the mPublicGate lock, opens a SerialPort with it and hands control to the
 * subclass's xTransfer. It then records success, cancellation or failure through mCtrl and closes
 * the port in every case. Subclasses build their protocol from the protected helpers, which send
 * and receive single bytes, fixed-size blocks, CRLF-terminated ASCII lines and awaited byte or
 * text patterns. Every receive helper rests on xRecvByte, which retries short 500 ms port reads
 * until its own deadline passes, while mTimeOutMS, mByteDelayMS and mSingleRecvByteDebugging are
 * shared settings that shape timing and debug output across all of them.
 */
using System;
using System.IO.Ports;
using Resources = Lorletor.Utils.Properties.Resources;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public abstract class SerialTransfer : ThreadedTask
    {
        /// <summary>
        /// Read timeout given to the port itself, so one ReadByte blocks at most this long; the
        /// receive helpers loop over these short reads to reach their longer deadlines and to
        /// consult mCtrl between attempts.
        /// </summary>
        private const int READ_WRITE_MS = 500;

        public readonly string Title;
        /// <summary>
        /// Set by SetPort and read by xProcess when the port is built; both sides take the
        /// mPublicGate lock around it.
        /// </summary>
        private SerialConfig mNetConfig = null;
        /// <summary>
        /// Non-null only from the port setup in xProcess until its finally block, so the send and
        /// receive helpers need to run while xProcess is active, in practice from xTransfer.
        /// </summary>
        private SerialPort mNet = null;
        /// <summary>
        /// When above zero, every sent byte is written on its own and each sent or received byte is
        /// followed by a sleep of this many milliseconds.
        /// </summary>
        private int mByteDelayMS = 0;
        /// <summary>
        /// Serves only as the lock object that guards mNetConfig between SetPort and xProcess.
        /// </summary>
        private string mPublicGate = "";
        /// <summary>
        /// Deadline for the parameterless receive helpers and the await helpers; replaced by the
        /// config's TimeOutMS each time xProcess sets up the port.
        /// </summary>
        private int mTimeOutMS = 5000;
        /// <summary>
        /// When true, xRecvByte and xRecvByteForce print each byte; the multi-byte receivers clear
        /// it while they run so a block is printed once as a whole, and restore it in finally.
        /// </summary>
        private bool mSingleRecvByteDebugging = true;

        /// <summary>
        /// Set the Communications port.
        /// </summary>
        /// <param name="commPort"></param>
        public void SetPort(string commPort)
        {
            // The subclass turns the bare port name into a full configuration, which the config
            // overload then stores.
            SetPort(xSpawnSerialConfig(commPort));
        }

        /// <summary>
        /// Protected so only subclasses can raise it; the message comes from the ChecksumError
        /// resource.
        /// </summary>
        protected class ExceptionCheckSum : Exception
        {
            public ExceptionCheckSum() : base(Resources.ChecksumError) { }
        }

        /// <summary>
        /// Thrown by xProcess in place of any exception from port setup or opening, so every open
        /// failure, including a missing configuration, is reported with this one resource message.
        /// </summary>
        protected class ExceptionCommOpenFail : Exception
        {
            public ExceptionCommOpenFail() : base(Resources.CommunicationPortOpenFail) { }
        }

        public SerialTransfer(string title) { Title = title; }

        /// <summary>
        /// Sets the acceptable port configurations so that they may be opened in order
        /// </summary>
        /// <param name="config">Accepted port configurations</param>
        public void SetPort(SerialConfig config)
        {
            // Locks against xProcess reading the configuration while it is replaced; a config set
            // after the port has been built takes effect on the next run.
            lock (mPublicGate)
            {
                mNetConfig = config;
            }
        }

        /// <summary>
        /// Overrides the Dispose method.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Process the download.
        /// </summary>
        protected override void xProcess()
        {
            try
            {
                // Resets the progress stages before any record is written for this run.
                mCtrl.ClearAllStages();

                mCtrl.RecordTry(Resources.InitiatingTransfer, "", Resources.InitiatingTransfer);
                try
                {
                    lock (mPublicGate)
                    {
                        // Raised here but replaced by ExceptionCommOpenFail in the catch below.
                        if (mNetConfig == null)
                            throw new Exception("SerialConfig not set.");

                        mNet = new SerialPort();
                        mNet.PortName = mNetConfig.Port;
                        mNet.BaudRate = mNetConfig.Baud;
                        mNet.DataBits = mNetConfig.DataBits;
                        mNet.StopBits = mNetConfig.StopBits;
                        mNet.Parity = mNetConfig.Parity;
                        mNet.Handshake = mNetConfig.HandShake;
                        // Writes use the configured timeout directly, while reads use the short
                        // READ_WRITE_MS slice and reach the configured timeout through the retry
                        // loops.
                        mNet.WriteTimeout = mNetConfig.TimeOutMS;
                        mNet.ReadTimeout = READ_WRITE_MS;
                        mNet.ReadBufferSize = 10000;
                        // Copied so the receive helpers use the configured deadline unless a
                        // subclass changes it through xTimeOutMS.
                        mTimeOutMS = mNetConfig.TimeOutMS;
                    }

                    mCtrl.RecordTry(Resources.ConnectingPort, mNet.PortName, Resources.ConnectingPort);
                    SerialCom.sOpen(mNet);
                    mCtrl.RecordDone(Resources.PortConnected, mNet.PortName, Resources.PortConnected);
                }
                catch
                {
                    // The caught exception is discarded, so its message does not reach the failure
                    // record.
                    throw new ExceptionCommOpenFail();
                }

                // Runs only once the port is open; any exception from it falls to the handlers
                // below.
                xTransfer();

                // Success!
                mCtrl.RecordDone(Resources.TransferSuccess, "", Resources.TransferSuccess);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort is recorded with the TransferCancelled text rather than an
                // exception message.
                mCtrl.RecordResultFailure(Resources.TransferCancelled);
                mCtrl.RecordDone(Resources.TransferFailed, Resources.TransferCancelled, Resources.TransferFailed);
            }
            catch (Exception ex)
            {
                // Any other failure, including ExceptionCommOpenFail, is recorded with its own
                // message.
                mCtrl.RecordResultFailure(ex.Message);
                mCtrl.RecordDone(Resources.TransferFailed, ex.Message, Resources.TransferFailed);
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so stages are completed and the
                // port is released in every case.
                mCtrl.CompleteAllStages();

                if (mNet != null)
                {
                    SerialCom.sCloseDispose(mNet);
                    // Cleared so later calls in this task see no stale port.
                    mNet = null;
                }

                mCtrl.CleanupDebug();
            }
        }

        //Methods for subclasses to interact
        protected abstract void xTransfer();
        /// <summary>
        /// Builds a configuration from a port name; called by SetPort(string).
        /// </summary>
        protected abstract SerialConfig xSpawnSerialConfig(string port);

        /// <summary>
        /// Waits for a specified value to be returned from the terminal.
        /// The process will wait indefinitely
        /// </summary>
        /// <param name="value">Target value</param>
        protected void xAwaitByteNoTimeOut(byte value)
        {
            // Each TimeoutException from xAwaitByte is swallowed and the wait starts again, so the
            // loop ends only when the byte arrives or something other than a timeout is thrown.
            while (true)
            {
                mCtrl.EnsureShouldContinue();
                try
                {
                    xAwaitByte(value);
                    break;
                }
                catch (TimeoutException)
                {

                }
            }
        }

        /// <summary>
        /// Deadline in milliseconds for xRecvByte(), xRecvByteForce() and the await helpers; a
        /// subclass may change it during xTransfer.
        /// </summary>
        protected int xTimeOutMS
        {
            set
            {
                mTimeOutMS = value;
            }
            get
            {
                return mTimeOutMS;
            }
        }

        protected int xByteDelayMS 
        { 
            get
            {
                return mByteDelayMS;
            }
            set
            {
                mByteDelayMS = value;
            }
        }

        /// <summary>
        /// Called after every byte read and, when the delay is set, after every single-byte write.
        /// </summary>
        protected void xApplyByteDelay()
        {
            if (mByteDelayMS > 0)
                mCtrl.Sleep(mByteDelayMS);
        }

        /// <summary>
        /// Receives a byte from the right port, or throws exception after time has passed.
        /// </summary>
        /// <param name="timeOutMS">Timeout in milliseconds</param>
        /// <returns>Received byte</returns>
        protected byte xRecvByte(int timeOutMS)
        {
            // Returns the first byte read before the deadline; once the deadline has passed, a
            // port TimeoutException is rethrown and any other read exception becomes a new
            // TimeoutException, so callers handle one failure type.
            byte retVal;
            // The deadline is fixed once; each read lasts up to READ_WRITE_MS, so with a 5000 ms
            // timeout and a silent line about ten reads are tried before the TimeoutException goes
            // out.
            DateTime timeOut = DateTime.Now.AddMilliseconds(timeOutMS);
            while (true)
            {
                mCtrl.EnsureShouldContinue();

                try
                {
                    retVal = (byte)mNet.ReadByte();
                    xApplyByteDelay();
                }
                catch (TimeoutException)
                {
                    // Don't try if past tim4e limit
                    if (DateTime.Now > timeOut)
                        throw;
                    // Try reading again...
                    continue;
                }
                catch (Exception)
                {
                    // Nothing received - OS end sees to fail silently?? is this hacky??
                    // Ignore the exception if not past time limit
                    if (DateTime.Now > timeOut)
                        throw new TimeoutException();
                    continue;
                }

                // Reached only after a byte was read.
                break;
            }

            // Debug print
            if (mSingleRecvByteDebugging)
                mCtrl.PrintDebugLine("Recv: " + Formatters.HexArray(new byte[] { retVal }));

            return retVal;
        }

        /// <summary>
        /// Same retry and deadline logic as xRecvByte but without the mCtrl.EnsureShouldContinue
        /// call, so its loop never consults mCtrl.
        /// </summary>
        protected byte xRecvByteForce(int timeOutMS)
        {
            byte retVal;
            DateTime timeOut = DateTime.Now.AddMilliseconds(timeOutMS);
            while (true)
            {
                try
                {
                    retVal = (byte)mNet.ReadByte();
                    xApplyByteDelay();
                }
                catch (TimeoutException)
                {
                    // Don't try if past tim4e limit
                    if (DateTime.Now > timeOut)
                        throw;
                    // Try reading again...
                    continue;
                }
                catch (Exception)
                {
                    // Nothing received - OS end sees to fail silently?? is this hacky??
                    // Ignore the exception if not past time limit
                    if (DateTime.Now > timeOut)
                        throw new TimeoutException();
                    continue;
                }

                break;
            }

            // Debug print
            if (mSingleRecvByteDebugging)
                mCtrl.PrintDebugLine("Recv: " + Formatters.HexArray(new byte[] { retVal }));

            return retVal;
        }

        /// <summary>
        /// Receives a byte from the right port, or throws exception after time has passed.
        /// </summary>
        /// <returns>Received byte</returns>
        protected byte xRecvByte()
        {
            // Uses mTimeOutMS, which is the config's TimeOutMS unless a subclass changed it.
            return xRecvByte(mTimeOutMS);
        }

        protected byte xRecvByteForce()
        {
            return xRecvByteForce(mTimeOutMS);
        }

        /// <summary>
        /// Receives byte from the port, i.e. waits indefinately until it has a single byte.
        /// </summary>
        /// <returns>Single byte received</returns>
        protected byte xRecvByteNoTimout()
        {
            byte retVal;
            // Each xRecvByte call waits up to mTimeOutMS and its timeouts restart the wait, so
            // this returns only with a byte or ends through an exception other than
            // TimeoutException.
            while (true)
            {
                mCtrl.EnsureShouldContinue();
                try
                {
                    retVal = xRecvByte();
                    break;
                }
                catch (TimeoutException)
                {

                }
            }
            return retVal;
        }


        /// <summary>
        /// Waits to receive a certain byte
        /// </summary>
        /// <param name="value">Value to wait to receive</param>
        protected void xAwaitByte(byte value)
        {
            // Bytes that differ from value are discarded; each xRecvByte call gets a fresh
            // mTimeOutMS, so this times out only when no byte at all arrives in that time, not
            // while wrong bytes keep coming.
            while (true)
            {
                byte b = xRecvByte();
                if (b == value)
                    break;

                mCtrl.EnsureShouldContinue();
            }
        }

        /// <summary>
        /// Receives an array of bytes from the port.
        /// </summary>
        /// <param name="size">Array size in bytes</param>
        /// <returns>Received byte array</returns>
        protected byte[] xRecvBytes(int size, int timeOutMS)
        {
            // Each byte still waits up to mTimeOutMS; timeOutMS is an overall deadline, checked
            // only after a byte times out, that decides whether to retry it.
            try
            {
                mSingleRecvByteDebugging = false;

                byte[] retVal = new byte[size];
                DateTime timeOut = DateTime.UtcNow.AddMilliseconds(timeOutMS);
                for (int i = 0; i < retVal.Length; i++)
                {
                    mCtrl.EnsureShouldContinue();
                    try
                    {
                        // A timed-out byte is retried at the same index because the catch
                        // decrements i before the loop increments it. With mTimeOutMS 5000 and
                        // timeOutMS 12000 on a silent line, timeouts come at about 5, 10 and 15
                        // seconds, and the third is rethrown.
                        retVal[i] = xRecvByte();
                    }
                    catch (TimeoutException)
                    {
                        // Don't try if past tim4e limit
                        if (DateTime.UtcNow > timeOut)
                            throw;
                        // Try reading the same byte from port again...
                        --i;
                    }
                }
                // The whole block is printed once as hex lines instead of byte by byte.
                mCtrl.PrintDebugLine(xPacketToText(false, retVal));

                return retVal;
            }
            finally
            {
                // Restored even when a read throws, so later single-byte reads print again.
                mSingleRecvByteDebugging = true;
            }
        }

        protected byte[] xRecvBytes(int size)
        {
            return xRecvBytes(size, false);
        }

        /// <summary>
        /// Each byte waits up to mTimeOutMS and one timeout ends the whole call; with
        /// showProgressOnStep, mCtrl.StartNextStep runs once per byte received.
        /// </summary>
        protected byte[] xRecvBytes(int size, bool showProgressOnStep)
        {
            try
            {
                mSingleRecvByteDebugging = false;

                byte[] retVal = new byte[size];
                for (int i = 0; i < retVal.Length; i++)
                {
                    mCtrl.EnsureShouldContinue();
                    retVal[i] = xRecvByte();
                    if (showProgressOnStep)
                        mCtrl.StartNextStep();
                }
                mCtrl.PrintDebugLine(xPacketToText(false, retVal));

                return retVal;
            }
            finally
            {
                mSingleRecvByteDebugging = true;
            }
        }

        /// <summary>
        /// Waits for each byte without any deadline; only an exception other than TimeoutException
        /// ends it early.
        /// </summary>
        protected byte[] xRecvBytesNoTimeOut(int size)
        {
            try
            {
                mSingleRecvByteDebugging = false;

                byte[] retVal = new byte[size];
                for (int i = 0; i < retVal.Length; i++)
                {
                    mCtrl.EnsureShouldContinue();
                    retVal[i] = xRecvByteNoTimout();
                }
                mCtrl.PrintDebugLine(xPacketToText(false, retVal));

                return retVal;
            }
            finally
            {
                mSingleRecvByteDebugging = true;
            }
        }

        protected string xRecvLineNoTimeout()
        {
            // Int32.MaxValue is the value xRecvLine checks for to read every byte through
            // xRecvByteNoTimout.
            return xRecvLine(Int32.MaxValue);
        }

        /// <summary>
        /// Receives a line of ascii text ending with CRLF.
        /// The CRLF is stripped from the returned string.
        /// </summary>
        /// <returns>Single Line of ascii text</returns>
        protected string xRecvLine(int timeOutMS)
        {
            //strip back CRLF
            byte[] delim = System.Text.Encoding.ASCII.GetBytes("\r\n");

            // Collects every byte including the terminator; the last two are cut off when the
            // string is built.
            List<byte> buf = new List<byte>();
            DateTime timeOut = DateTime.UtcNow.AddMilliseconds(timeOutMS);
            while (true)
            {
                mCtrl.EnsureShouldContinue();
                byte b;

                // Compared exactly, so only Int32.MaxValue disables the deadline; any other value,
                // however large, is a real timeout.
                if (timeOutMS == Int32.MaxValue)
                {
                    // No time out!
                    b = xRecvByteNoTimout();
                }
                else
                {
                    DateTime now = DateTime.UtcNow;
                    if (now > timeOut)
                        throw new TimeoutException();
                    // Each byte gets only the time left until the line deadline, so the whole
                    // line, not each byte, must arrive within timeOutMS.
                    b = xRecvByte((int)(timeOut - now).TotalMilliseconds);
                }
                buf.Add(b);

                // Compares the buffer's tail with CR LF from the end backwards, so a bare LF or a
                // CR not followed by LF does not end the line; O, K, CR, LF matches after the
                // fourth byte and returns OK.
                if (buf.Count >= delim.Length)
                {
                    bool match = true;
                    //check for end of line chars at buffer end
                    for (int i = 0; i < delim.Length; i++)
                        if (buf[buf.Count - 1 - i] != delim[delim.Length - 1 - i])
                        {
                            match = false;
                            break;
                        }

                    if (match)
                        break;
                }
            }

            // Drops the two delimiter bytes; a lone CR LF yields an empty string.
            string retVal = System.Text.Encoding.ASCII.GetString(buf.ToArray(), 0, buf.Count - delim.Length);
            mCtrl.PrintDebugLine("Recv Line: " + retVal);
            return retVal;
        }

        /// <summary>
        /// Waits until the serial terminal receives the specified byte sequence
        /// </summary>
        /// <param name="reqSeq">Byter sequence to wait for</param>
        protected void xAwaitByteSequence(byte[] reqSeq)
        {
            // state counts the bytes received; seq keeps the last reqSeq.Length of them, filled in
            // order first and then shifted left by one per byte.
            int state = 0;
            byte[] seq = new byte[reqSeq.Length];
            // One deadline covers the whole search, so each read gets only the remaining time.
            DateTime timeOut = DateTime.UtcNow.AddMilliseconds(xTimeOutMS);
            byte b;
            do
            {
                mCtrl.EnsureShouldContinue();
                b = xRecvByte((int)(timeOut - DateTime.UtcNow).TotalMilliseconds);
                // For reqSeq 4F 4B with 41 4F 4B received, seq is 41 4F after two bytes and does
                // not match; the third byte shifts it to 4F 4B, equal to reqSeq, which ends the
                // loop.
                if (state < seq.Length)
                    seq[state] = b;
                else
                {
                    for (int i = 0; i < seq.Length - 1; i++)
                        seq[i] = seq[i + 1];
                    seq[seq.Length - 1] = b;
                }
                ++state;
            }
            while (state < seq.Length || !Utils.Collections.AllEquals<byte>(reqSeq, seq));
        }

        /// <summary>
        /// Waits until the serial terminal recieves a newline with the specified content
        /// </summary>
        /// <param name="text">Newline content to wait for</param>
        protected void xAwaitLineContent(string text)
        {
            // One deadline covers every line read; once it has passed, the remaining time is
            // negative and xRecvLine throws TimeoutException before reading.
            DateTime timeOut = DateTime.UtcNow.AddMilliseconds(xTimeOutMS);
            string line;
            do
            {
                mCtrl.EnsureShouldContinue();
                // Lines that do not contain text, compared in lower case, are discarded; the text
                // may appear anywhere in the line.
                line = xRecvLine((int)(timeOut - DateTime.UtcNow).TotalMilliseconds);
            }
            while (!line.ToLower().Contains(text.ToLower()));
        }

        /// <summary>
        /// Clears data reception buffer
        /// </summary>
        protected void xClearRecvBuffer()
        {
            // Drops bytes already received but not yet read; needs the open port, so call it only
            // during xTransfer.
            mNet.DiscardInBuffer();
        }

        /// <summary>
        /// Sends a byte to the port.
        /// </summary>
        /// <param name="b">Byte to send</param>
        protected void xSendByte(byte b)
        {
            // Goes through the chunked path, so a single byte is also checked against mCtrl and
            // printed as a packet.
            xSendBytes(new byte[] { b });
        }

        protected void xSendByteForce(byte b)
        {
            xSendBytesForce(new byte[] { b });
        }

        protected void xSendBytes(byte[] buf)
        {
            xSendBytes(buf, false);
        }

        protected void xSendBytes(byte[] buf, bool showProgressOnStep)
        {
            xSendBytes(buf, 0, buf.Length, showProgressOnStep);
        }

        /// <summary>
        /// Sends a block of bytes to the port.
        /// </summary>
        /// <param name="buf">Byte array to send</param>
        protected void xSendBytes(byte[] buf, int offset, int count)
        {
            xSendBytes(buf, offset, count, false);
        }

        /// <summary>
        /// Writes in chunks of at most 10 bytes and checks mCtrl before each; count 25 gives chunks
        /// of 10, 10 and 5, passed to StartNextStep when showProgressOnStep is set. With a byte
        /// delay each chunk is written one byte at a time with a sleep after each.
        /// </summary>
        protected void xSendBytes(byte[] buf, int offset, int count, bool showProgressOnStep)
        {
            int idx = offset;
            int endIdx = offset + count;

            while (idx < endIdx)
            {
                mCtrl.EnsureShouldContinue();

                int chunkSize = System.Math.Min(10, endIdx - idx);

                if (mByteDelayMS == 0)
                {
                    mNet.Write(buf, idx, chunkSize);
                }
                else
                {
                    for (int i = 0; i < chunkSize; i++)
                    {
                        mNet.Write(buf, idx + i, 1);
                        xApplyByteDelay();
                    }
                }

                idx += chunkSize;

                if (showProgressOnStep)
                    mCtrl.StartNextStep(chunkSize);
            }

            // Only the sent range is copied, so offset and count decide what the debug line shows.
            var tmpBuf = new byte[count];
            Array.Copy(buf, offset, tmpBuf, 0, count);
            mCtrl.PrintDebugLine(xPacketToText(true, tmpBuf));
        }

        /// <summary>
        /// Writes the whole buffer without chunks, progress steps or the mCtrl.EnsureShouldContinue
        /// check.
        /// </summary>
        protected void xSendBytesForce(byte[] buf)
        {
            if (mByteDelayMS == 0)
                mNet.Write(buf, 0, buf.Length);
            else
            {
                for (int i = 0; i < buf.Length; i++)
                {
                    mNet.Write(buf, i, 1);
                    xApplyByteDelay();
                }
            }
            mCtrl.PrintDebugLine(xPacketToText(true, buf));
        }

        protected void xSendText(string text)
        {
            // Encoded as ASCII with no terminator; xSendBytes prints the hex dump, then the text
            // line follows.
            var buf = System.Text.Encoding.ASCII.GetBytes(text);
            xSendBytes(buf);
            mCtrl.PrintDebugLine("Send Text: " + text);
        }

        protected void xSendLine(string line)
        {
            // CR LF is appended, matching the delimiter xRecvLine looks for.
            var buf = System.Text.Encoding.ASCII.GetBytes(line + "\r\n");
            xSendBytes(buf);
            mCtrl.PrintDebugLine("Send Line: " + line);
        }

        /// <summary>
        /// Formats the bytes as hex in lines of up to 10, each with a Sent or Recv prefix and a
        /// tab; 23 bytes give lines of 10, 10 and 3 bytes.
        /// </summary>
        protected string xPacketToText(bool sent, byte[] bytes)
        {
            var retVal = new System.Text.StringBuilder();

            string postText = sent ? "Sent:\t" : "Recv:\t";

            var splits = new byte[10];
            for (int i = 0; i < bytes.Length;)
            {
                int splitLen = Math.Min(splits.Length, bytes.Length - i);
                // A shorter final chunk gets its own array so HexArray does not print stale bytes
                // left from the previous chunk.
                if (splitLen < splits.Length)
                    splits = new byte[splitLen];
                Array.Copy(bytes, i, splits, 0, splitLen);

                if (retVal.Length > 0)
                   retVal.AppendLine();
                retVal.Append(postText);
                retVal.Append(Formatters.HexArray(splits));

                // Advances by the chunk length, which equals splitLen because of the resize above.
                i += splits.Length;
            }

            return retVal.ToString();
        }
    }
}
