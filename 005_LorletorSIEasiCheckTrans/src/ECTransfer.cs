/*
 * Implements a framed serial packet protocol on top of SerialTransfer. Each frame carries a tag, a
 * payload, a rolling packet number and a subtractive checksum, with runs of 0xff compressed. An
 * acknowledgement can be requested. xSendPacket encodes frames through xEncodeByteIntoPacket and
 * xEncodeByteIntoPacketFinish and computes the checksum with xCalcChecksum; when AckReq is set it
 * waits in xReceiveAck for a matching checksum and resends up to MAX_RESENDS times. xReceivePacket
 * decodes frames, acknowledges them, verifies the checksum and drops repeats of mLastPacket. The
 * remaining helpers pack little-endian shorts and length-prefixed ASCII strings into payloads.
 */
namespace Lorletor.SI.EasiCheckTrans
{
    using Lorletor.SI.EasiCheckTrans.Properties;
    using Lorletor.Utils;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public abstract class ECTransfer : SerialTransfer
    {
        /// <summary>
        /// A frame opens with 0xff and then 0xfc (ack wanted) or 0xfe (no ack), and closes with
        /// 0xff 0xfd. An acknowledgement is 0xff 0xfb followed by the checksum byte.
        /// </summary>
        public const byte CODE_PACKET_ACK = 0xfb;
        public const byte CODE_PACKET_END = 0xfd;
        public const byte CODE_PACKET_ESCAPE = 0xff;
        public const byte CODE_PACKET_START_ACK = 0xfc;
        public const byte CODE_PACKET_START_NOACK = 0xfe;
        public const byte CODE_START = 0xff;
        /// <summary>
        /// Caps the decoded bytes collected per received frame, counting the tag, packet number and
        /// checksum; bytes beyond the cap are dropped without notice.
        /// </summary>
        public const int MAX_PACKET_SIZE = 0xff;
        public const int MAX_RESENDS = 10;
        /// <summary>
        /// The last packet returned by xReceivePacket, compared against new frames so a repeated
        /// frame can be discarded.
        /// </summary>
        private Packet mLastPacket;
        /// <summary>
        /// Sequence byte written into each frame; it advances only after a successful send and is
        /// truncated to its low 8 bits when written.
        /// </summary>
        private int mNextPacketNo = 1;

        public ECTransfer(string title) : base(title)
        {
        }

        /// <summary>
        /// Loops until a frame passes the start-code, checksum and duplicate checks; each rejected
        /// frame is recorded through mCtrl.RecordDone and skipped. skipStart means the caller has
        /// already consumed the leading 0xff, and allowTimeOut chooses between the timed and
        /// untimed byte reads.
        /// </summary>
        protected Packet xReceivePacket(bool allowTimeOut, bool ignoreDuplicates, bool skipStart)
        {
            Packet packet;
            while (true)
            {
                this.mCtrl.EnsureShouldContinue();
                packet = new Packet();
                if (!skipStart)
                {
                    if (allowTimeOut)
                    {
                        base.xAwaitByte(CODE_START);
                    }
                    else
                    {
                        base.xAwaitByteNoTimeOut(CODE_START);
                    }
                }
                // The byte after 0xff decides whether an ack is required; any other value abandons
                // this attempt.
                switch (allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout())
                {
                    case CODE_PACKET_START_ACK:
                        packet.AckReq = true;
                        break;

                    case CODE_PACKET_START_NOACK:
                        packet.AckReq = false;
                        break;

                    default:
                        packet = null;
                        break;
                }
                if (packet == null)
                {
                    this.mCtrl.RecordDone(Resources.UknownPacketFormat, false);
                    continue;
                }
                List<byte> data = new List<byte>();
                bool reading = true;
                while (reading)
                {
                    this.mCtrl.EnsureShouldContinue();
                    byte received = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                    // Inside a frame 0xff is a prefix. 0xff 0xff n expands to n bytes of 0xff, and
                    // 0xff 0xfd ends the frame. 0xff 0xfc or 0xff 0xfe restart the packet,
                    // discarding what was collected, and any other pair is kept as both bytes.
                    if (received == CODE_PACKET_ESCAPE)
                    {
                        byte escaped = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                        if (escaped == CODE_PACKET_ESCAPE)
                        {
                            byte escapeCount = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                            for (int i = 0; (i < escapeCount) && (data.Count < MAX_PACKET_SIZE); i++)
                            {
                                data.Add(0xff);
                            }
                            continue;
                        }
                        if (escaped != CODE_PACKET_END)
                        {
                            if (escaped == CODE_PACKET_START_ACK)
                            {
                                packet.AckReq = true;
                                data.Clear();
                                continue;
                            }
                            if (escaped == CODE_PACKET_START_NOACK)
                            {
                                packet.AckReq = false;
                                data.Clear();
                                continue;
                            }
                            if (data.Count < MAX_PACKET_SIZE)
                            {
                                data.Add(CODE_PACKET_ESCAPE);
                            }
                            if (data.Count < MAX_PACKET_SIZE)
                            {
                                data.Add(escaped);
                            }
                            continue;
                        }
                        reading = false;
                        continue;
                    }
                    if (data.Count < MAX_PACKET_SIZE)
                    {
                        data.Add(received);
                    }
                }
                // The first decoded byte is the tag; the rest holds the payload, then the sender's
                // packet number, then the checksum as the last byte.
                if (data.Count > 0)
                {
                    packet.Tag = data[0];
                    data.RemoveAt(0);
                    packet.Data = data.ToArray();
                }
                else
                {
                    packet.Tag = 0;
                    packet.Data = new byte[0];
                }
                // The checksum covers the tag and every Data byte except the last, so the packet
                // number is included. For example, tag 0x10, payload 01 02 and number 01 give
                // 0xff-0x10-1-2-1 = 0xeb, which must equal the final byte.
                byte checkSum = this.xCalcChecksum(packet.Data, packet.Tag, null, packet.Data.Length - 1);
                // The ack carries the locally computed checksum and goes out before the
                // comparison, so the sender judges the frame by comparing that value with its own.
                if (packet.AckReq)
                {
                    this.xSendAck(checkSum);
                }
                if ((packet.Data.Length == 0) || (checkSum != packet.Data[packet.Data.Length - 1]))
                {
                    this.mCtrl.RecordDone(Resources.CheckSumFailure, false);
                    continue;
                }
                // Equality includes the packet number byte, so a resend of the same frame is
                // dropped while a new packet with an identical payload is kept.
                if (ignoreDuplicates && ((this.mLastPacket != null) && this.mLastPacket.Equals(packet)))
                {
                    this.mCtrl.RecordDone(Resources.DuplicatePacketFound, false);
                    continue;
                }
                break;
            }
            this.mLastPacket = packet;
            return packet;
        }

        protected void xSendAck(byte checkSum)
        {
            byte[] ack = new byte[3];
            ack[0] = CODE_PACKET_ESCAPE;
            ack[1] = CODE_PACKET_ACK;
            ack[2] = checkSum;
            base.xSendBytes(ack);
        }

        /// <summary>
        /// Encodes the whole frame once and then transmits it. Without AckReq a single transmission
        /// counts as success. With AckReq it waits for an ack with a matching checksum, treats any
        /// exception from xReceiveAck as a failed try, and throws after MAX_RESENDS unmatched
        /// tries.
        /// </summary>
        protected void xSendPacket(Packet packet)
        {
            byte escapeCount = 0;
            List<byte> encoded = new List<byte>(2 + packet.Data.Length);
            encoded.Add(CODE_START);
            if (packet.AckReq)
            {
                encoded.Add(CODE_PACKET_START_ACK);
            }
            else
            {
                encoded.Add(CODE_PACKET_START_NOACK);
            }
            encoded.Add(packet.Tag);
            foreach (byte dataByte in packet.Data)
            {
                this.xEncodeByteIntoPacket(encoded, dataByte, ref escapeCount);
            }
            byte next = (byte) (this.mNextPacketNo & 0xff);
            this.xEncodeByteIntoPacket(encoded, next, ref escapeCount);
            // The packet number is passed separately because it is not in packet.Data; the result
            // equals what the receiver computes over the tag, payload and number.
            byte checkSum = this.xCalcChecksum(packet.Data, packet.Tag, next);
            this.xEncodeByteIntoPacket(encoded, checkSum, ref escapeCount);
            // Flushes a run of 0xff bytes still pending at the end so it is written before the end
            // marker.
            this.xEncodeByteIntoPacketFinish(encoded, ref escapeCount);
            encoded.Add(CODE_PACKET_ESCAPE);
            encoded.Add(CODE_PACKET_END);
            bool sent = false;
            for (int i = 0; (i < MAX_RESENDS) && !sent; i++)
            {
                this.mCtrl.EnsureShouldContinue();
                if (i > 0)
                {
                    this.mCtrl.RecordTry(Resources.CheckSumFailure, string.Format(Resources.ResendAttemptNumber, i), false);
                }
                base.xSendBytes(encoded.ToArray());
                if (!packet.AckReq)
                {
                    sent = true;
                    continue;
                }
                try
                {
                    if (this.xReceiveAck() == checkSum)
                    {
                        sent = true;
                    }
                }
                catch
                {
                }
            }
            if (!sent)
            {
                throw new Exception(Resources.CheckSumFailure);
            }
            // Only a confirmed send advances the number, so a failed packet is retried with the
            // same sequence byte.
            this.mNextPacketNo++;
        }

        /// <summary>
        /// Writes any pending 0xff run as 0xff 0xff count and resets the counter.
        /// </summary>
        protected void xEncodeByteIntoPacketFinish(List<byte> encoded, ref byte escapeCount)
        {
            if (escapeCount > 0)
            {
                encoded.Add(0xff);
                encoded.Add(0xff);
                encoded.Add(escapeCount);
                escapeCount = 0;
            }
        }

        /// <summary>
        /// Run-length encodes 0xff: consecutive 0xff bytes are only counted, and the run is written
        /// as 0xff 0xff count before the next other byte. For example, data 41 ff ff 42 becomes 41
        /// ff ff 02 42.
        /// </summary>
        protected void xEncodeByteIntoPacket(List<byte> encoded, byte next, ref byte escapeCount)
        {
            if (next == 0xff)
            {
                escapeCount = (byte) (escapeCount + 1);
            }
            else
            {
                if (escapeCount > 0)
                {
                    encoded.Add(0xff);
                    encoded.Add(0xff);
                    encoded.Add(escapeCount);
                    escapeCount = 0;
                }
                encoded.Add(next);
            }
        }

        /// <summary>
        /// Skips input until 0xff, reads two more bytes, and repeats until the first of them is
        /// 0xfb; it returns the second, the checksum the receiver computed.
        /// </summary>
        protected byte xReceiveAck()
        {
            byte[] received;
            do
            {
                this.mCtrl.EnsureShouldContinue();
                base.xAwaitByte(CODE_PACKET_ESCAPE);
                received = base.xRecvBytes(2);
            }
            while (received[0] != CODE_PACKET_ACK);
            return received[1];
        }

        protected byte xCalcChecksum(IEnumerable<byte> bytes, byte tag, byte? sendPackNo)
        {
            return this.xCalcChecksum(bytes, tag, sendPackNo, int.MaxValue);
        }

        /// <summary>
        /// Starts at 0xff and subtracts, wrapping modulo 256, the tag, then the bytes, then the
        /// packet number if given. maxLen stops the byte loop once that many bytes have been
        /// subtracted.
        /// </summary>
        protected byte xCalcChecksum(IEnumerable<byte> bytes, byte tag, byte? sendPackNo, int maxLen)
        {
            byte checkSum = 0xff;
            checkSum = (byte) (checkSum - tag);
            int count = 0;
            foreach (byte b in bytes)
            {
                checkSum = (byte) (checkSum - b);
                if (++count >= maxLen)
                {
                    break;
                }
            }
            if (sendPackNo != null)
            {
                checkSum = (byte) (checkSum - sendPackNo.Value);
            }
            return checkSum;
        }

        /// <summary>
        /// Little-endian: first is the low byte, so 0x34, 0x12 gives 0x1234, matching the order
        /// xWriteShort writes.
        /// </summary>
        protected short xMakeShort(byte first, byte second)
        {
            return (short) (first | ((short) (second << 8)));
        }

        /// <summary>
        /// Writes the low byte first, then the next 8 bits; any higher bits are dropped.
        /// </summary>
        protected void xWriteShort(List<byte> data, int value)
        {
            data.Add((byte) (value & 0xff));
            data.Add((byte) ((value >> 8) & 0xff));
        }

        /// <summary>
        /// Reads a length-prefixed ASCII string. data[startIndex] holds the length, clamped to the
        /// bytes remaining, and the text is cut at the first NUL, so 04 41 42 00 00 gives "AB".
        /// </summary>
        protected string xDecodeString(byte[] data, int startIndex)
        {
            if ((data == null) || (startIndex >= data.Length))
            {
                return string.Empty;
            }
            int count = Math.Min(data[startIndex], (data.Length - startIndex) - 1);
            if (count <= 0)
            {
                return string.Empty;
            }
            string str = Encoding.ASCII.GetString(data, startIndex + 1, count);
            int length = str.IndexOf(Convert.ToChar(0));
            if (length > -1)
            {
                str = str.Substring(0, length);
            }
            return str;
        }

        /// <summary>
        /// Writes a fixed-width field: a length byte of reqLength, then exactly reqLength bytes of
        /// ASCII text, truncated or padded with zeros. For example, "AB" with 4 gives 04 41 42 00
        /// 00.
        /// </summary>
        protected void xEncodeString(List<byte> data, int reqLength, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            data.Add((byte) reqLength);
            for (int i = 0; i < reqLength; i++)
            {
                if (i < bytes.Length)
                {
                    data.Add(bytes[i]);
                }
                else
                {
                    data.Add(0);
                }
            }
        }

        /// <summary>
        /// Frame contents: Tag is the first byte after the start code and Data is the rest; on
        /// receive, Data still ends with the packet number and checksum.
        /// </summary>
        protected class Packet
        {
            public bool AckReq;
            public byte[] Data;
            public byte Tag;

            /// <summary>
            /// Two packets are equal when Data matches through Collections.AllEquals and their Tag
            /// and AckReq are the same.
            /// </summary>
            public override bool Equals(object obj)
            {
                Packet packet = obj as Packet;
                return ((packet != null) && (Collections.AllEquals<byte>(this.Data, packet.Data) && (this.Tag.Equals(packet.Tag) && this.AckReq.Equals(packet.AckReq))));
            }

            public override int GetHashCode()
            {
                int hash = base.GetHashCode();
                if (this.Data != null)
                {
                    hash ^= this.Data.GetHashCode();
                }
                hash ^= this.Tag.GetHashCode();
                return (hash ^ this.AckReq.GetHashCode());
            }
        }
    }
}
