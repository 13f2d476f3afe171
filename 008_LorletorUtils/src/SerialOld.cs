/*
 * Receives a file over a serial port with the XModem-CRC protocol, running as a cancellable long
 * task that gathers the payload in memory. Begin opens the port at 38400 baud with 8 data bits, no
 * parity and one stop bit, and asks the sender for CRC mode. It then reads fixed 133-byte frames
 * until an end-of-transmission byte arrives, checking each frame's CRC-16 and its block-number
 * complement. Good in-order frames are appended to Content and acknowledged, and bad frames get a
 * NAK so the sender repeats them. Cancel only sets a flag that the read loop checks between
 * frames.
 */
using System;
using System.IO.Ports;
using Lorletor.Utils;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public class SerialOld
    {
        #region receiver
        public class XModemRecvOld : LongRunningTaskOld, IAmCancellable
        {
            private string port;
            /// <summary>
            /// Starts empty and grows by 128 bytes per stored frame, so Content always holds whole
            /// blocks, including any padding the sender put in the last one.
            /// </summary>
            private byte[] res = new byte[0];
            public byte[] Content { get { return res; } }

            public XModemRecvOld(string _port)
            {
                port = _port;
            }

            public override string JobName
            {
                get { return Resources.XModemRecv; }
            }

            public override void Begin()
            {
                // Both timeouts are 2000 ms. A silent sender makes ReadByte throw
                // TimeoutException, which ends Begin with that exception, and the using block
                // closes the port either way.
                using (SerialPort sp = new SerialPort(port, 38400, Parity.None, 8, StopBits.One))
                {
                    sp.WriteTimeout = 2000;
                    sp.ReadTimeout = 2000;
                    sp.Open();
                    // 0x43, the character C, asks an XModem sender for 128-byte frames with a
                    // two-byte CRC instead of a one-byte checksum.
                    sp.Write(new byte[] { 0x43 }, 0, 1);
                    // blockCounter is an int used only for buffer offsets. seqByte is the one-byte
                    // frame number expected next and wraps from 0xFF to 0x00, as the number on the
                    // wire does.
                    int blockCounter = 1;
                    byte seqByte = 0x01;
                    // Frame layout: header byte, block number, its complement, 128 data bytes, CRC
                    // high byte, CRC low byte.
                    byte[] inBuf = new byte[133];
                    int errors = 0;
                    //continue till tranfer complete
                    while ((inBuf[0] = Convert.ToByte(sp.ReadByte())) != 0x04 && !cancelled)
                    {
                        // The header byte is not checked. Any first byte other than 0x04 is taken
                        // as the start of a full 133-byte frame.
                        for (int k = 1; k < 133; k++)
                        {
                            byte b = Convert.ToByte(sp.ReadByte());
                            inBuf[k] = b;
                        }
                        //check received data for checksum
                        UInt16 receivedCRC = Convert.ToUInt16(inBuf[131] << 8 | inBuf[132]);
                        UInt16 CRCCalc = 0;
                        // This is CRC-16 with polynomial 0x1021 and start value 0, computed a byte
                        // at a time over the 128 data bytes only. It is compared with the
                        // big-endian value in the last two bytes.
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
                            // 0x15 is NAK. The counter resets only when a frame is stored, so the
                            // eleventh bad frame in a row makes Begin throw.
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
                                // Example: for the third stored frame res grows to 384 bytes and
                                // the data lands at offset 256.
                                Array.Resize(ref res, blockCounter * 128);
                                Array.Copy(inBuf, 3, res, (blockCounter - 1) * 128, 128);
                                UpdateStage(string.Format(Resources.LogRetrProgress, res.Length, blockCounter));
                            }
                            else
                            {
                                // A number ahead of the expected one means a frame was skipped, so
                                // the transfer is abandoned after ten NAKs. A number behind it is
                                // a repeat and is only acknowledged.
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
                            // The ACK also runs for a frame whose number is out of order but not
                            // ahead, even though that frame is not stored.
                            sp.Write(new byte[] { 0x06 }, 0, 1);
                            if (inBuf[1] == seqByte)
                            {
                                blockCounter++;
                                seqByte++;
                            }
                        }
                    }
                    // Acknowledges the 0x04 end byte. This also runs when the loop ended because
                    // of cancellation.
                    sp.Write(new byte[] { 0x06 }, 0, 1);
                }
            }

            /// <summary>
            /// Takes effect only once the next frame's first byte has been read, so against a
            /// stalled sender Begin still ends through the read timeout.
            /// </summary>
            public void Cancel()
            {
                cancelled = true;
            }
        }
        #endregion
    }
}
