namespace Lorletor.SI.EasiCheckTrans
{
    using Lorletor.SI.EasiCheckTrans.Properties;
    using Lorletor.Utils;
    using System;
    using System.Collections.Generic;
    using System.Text;

    public abstract class ECTransfer : SerialTransfer
    {
        public const byte CODE_PACKET_ACK = 0xfb;
        public const byte CODE_PACKET_END = 0xfd;
        public const byte CODE_PACKET_ESCAPE = 0xff;
        public const byte CODE_PACKET_START_ACK = 0xfc;
        public const byte CODE_PACKET_START_NOACK = 0xfe;
        public const byte CODE_START = 0xff;
        public const int MAX_PACKET_SIZE = 0xff;
        public const int MAX_RESENDS = 10;
        private Packet mLastPacket;
        private int mNextPacketNo = 1;

        public ECTransfer(string title) : base(title)
        {
        }

        /// <summary>
        /// Reads one framed packet, retrying until a frame passes the checksum and, if
        /// ignoreDuplicates is set, differs from the last accepted packet. skipStart means the
        /// caller has already consumed the leading 0xff.
        /// </summary>
        protected Packet xReceivePacket(bool allowTimeOut, bool ignoreDuplicates, bool skipStart)
        {
            Packet packet1;
            while (true)
            {
                this.mCtrl.EnsureShouldContinue();
                packet1 = new Packet();
                if (!skipStart)
                {
                    if (allowTimeOut)
                    {
                        base.xAwaitByte(0xff);
                    }
                    else
                    {
                        base.xAwaitByteNoTimeOut(0xff);
                    }
                }
                // The byte after 0xff picks the frame type: 0xfc wants an ack, 0xfe does not.
                // Anything else drops the frame and waits for the next 0xff.
                switch (allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout())
                {
                    case 0xfc:
                        packet1.AckReq = true;
                        break;

                    case 0xfe:
                        packet1.AckReq = false;
                        break;

                    default:
                        packet1 = null;
                        break;
                }
                if (packet1 == null)
                {
                    this.mCtrl.RecordDone(Resources.UknownPacketFormat, false);
                    continue;
                }
                List<byte> list1 = new List<byte>();
                bool flag1 = true;
                while (flag1)
                {
                    this.mCtrl.EnsureShouldContinue();
                    byte num1 = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                    if (num1 == 0xff)
                    {
                        byte num2 = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                        byte num3 = num2;
                        // 0xff 0xff n is a run of n literal 0xff bytes. For example, 0xff 0xff
                        // 0x03 adds ff ff ff.
                        if (num3 == 0xff)
                        {
                            byte escapeCount = allowTimeOut ? base.xRecvByte() : base.xRecvByteNoTimout();
                            for (int i = 0; (i < escapeCount) && (list1.Count < 0xff); i++)
                            {
                                list1.Add(0xff);
                            }
                            continue;
                        }
                        if (num3 != 0xfd)
                        {
                            // A new start marker inside a frame restarts it, discarding bytes
                            // gathered so far.
                            if (num3 == 0xfc)
                            {
                                packet1.AckReq = true;
                                list1.Clear();
                                continue;
                            }
                            if (num3 == 0xfe)
                            {
                                packet1.AckReq = false;
                                list1.Clear();
                                continue;
                            }
                            // Any other byte after 0xff is kept literally, together with the 0xff.
                            if (list1.Count < 0xff)
                            {
                                list1.Add(0xff);
                            }
                            if (list1.Count < 0xff)
                            {
                                list1.Add(num2);
                            }
                            continue;
                        }
                        flag1 = false;
                        continue;
                    }
                    // Payload is capped at MAX_PACKET_SIZE bytes, and any extra bytes are dropped
                    // silently.
                    if (list1.Count < 0xff)
                    {
                        list1.Add(num1);
                    }
                }
                // First byte is the tag. Data keeps the rest, including the trailing packet number
                // and checksum, so duplicate detection compares packet numbers too.
                if (list1.Count > 0)
                {
                    packet1.Tag = list1[0];
                    list1.RemoveAt(0);
                    packet1.Data = list1.ToArray();
                }
                else
                {
                    packet1.Tag = 0;
                    packet1.Data = new byte[0];
                }
                // Sums every Data byte except the last, so the sender's packet number is included,
                // matching how xSendPacket computed it.
                byte num4 = this.xCalcChecksum(packet1.Data, packet1.Tag, null, packet1.Data.Length - 1);
                // The ack goes out before verification and carries the locally computed checksum.
                // The sender compares it with its own, so a corrupted frame leads to a resend
                // rather than a silent loss.
                if (packet1.AckReq)
                {
                    this.xSendAck(num4);
                }
                if ((packet1.Data.Length == 0) || (num4 != packet1.Data[packet1.Data.Length - 1]))
                {
                    this.mCtrl.RecordDone(Resources.CheckSumFailure, false);
                    continue;
                }
                if (ignoreDuplicates && ((this.mLastPacket != null) && this.mLastPacket.Equals(packet1)))
                {
                    this.mCtrl.RecordDone(Resources.DuplicatePacketFound, false);
                    continue;
                }
                break;
            }
            // Only accepted packets become the reference for duplicate detection.
            this.mLastPacket = packet1;
            return packet1;
        }

        protected void xSendAck(byte checkSum)
        {
            byte[] buffer1 = new byte[3];
            buffer1[0] = 0xff;
            buffer1[1] = 0xfb;
            buffer1[2] = checkSum;
            byte[] buffer = buffer1;
            base.xSendBytes(buffer);
        }

        /// <summary>
        /// Frame layout: ff, fc or fe, tag, data, packet number, checksum, ff fd. Runs of 0xff
        /// after the start marker are run-length escaped.
        /// </summary>
        protected void xSendPacket(Packet packet)
        {
            byte escapeCount = 0;
            List<byte> encoded = new List<byte>(2 + packet.Data.Length);
            encoded.Add(0xff);
            if (packet.AckReq)
            {
                encoded.Add(0xfc);
            }
            else
            {
                encoded.Add(0xfe);
            }
            encoded.Add(packet.Tag);
            foreach (byte num2 in packet.Data)
            {
                this.xEncodeByteIntoPacket(encoded, num2, ref escapeCount);
            }
            // Only the low byte of the counter goes on the wire, so numbers wrap after 255.
            byte next = (byte) (this.mNextPacketNo & 0xff);
            this.xEncodeByteIntoPacket(encoded, next, ref escapeCount);
            byte checkSum = this.xCalcChecksum(packet.Data, packet.Tag, new byte?(next));
            this.xEncodeByteIntoPacket(encoded, checkSum, ref escapeCount);
            this.xEncodeByteIntoPacketFinish(encoded, ref escapeCount);
            encoded.Add(0xff);
            encoded.Add(0xfd);
            bool flag = false;
            // Up to MAX_RESENDS sends. Failures or timeouts while awaiting the ack are swallowed
            // and count as a failed try.
            for (int i = 0; (i < 10) && !flag; i++)
            {
                this.mCtrl.EnsureShouldContinue();
                if (i > 0)
                {
                    this.mCtrl.RecordTry(Resources.CheckSumFailure, string.Format(Resources.ResendAttemptNumber, i), false);
                }
                base.xSendBytes(encoded.ToArray());
                if (!packet.AckReq)
                {
                    flag = true;
                    continue;
                }
                try
                {
                    if (this.xReceiveAck() == checkSum)
                    {
                        flag = true;
                    }
                }
                catch
                {
                }
            }
            if (!flag)
            {
                throw new Exception(Resources.CheckSumFailure);
            }
            // The counter advances only after a successful send, so resends reuse the same number
            // and the receiver can spot them as duplicates.
            this.mNextPacketNo++;
        }

        /// <summary>
        /// Flushes a pending run of 0xff. It must be called before the end marker, or trailing 0xff
        /// bytes are lost.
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
        /// Holds back consecutive 0xff bytes and emits them as ff ff count. For example, 10 ff ff
        /// 20 encodes as 10 ff ff 02 20.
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
        /// Skips any 0xff sequence not followed by 0xfb, then returns the checksum byte the peer
        /// echoed.
        /// </summary>
        protected byte xReceiveAck()
        {
            byte[] received;
            do
            {
                this.mCtrl.EnsureShouldContinue();
                base.xAwaitByte(0xff);
                received = base.xRecvBytes(2);
            }
            while (received[0] != 0xfb);
            return received[1];
        }

        protected byte xCalcChecksum(IEnumerable<byte> bytes, byte tag, byte? sendPackNo)
        {
            return this.xCalcChecksum(bytes, tag, sendPackNo, 0x7fffffff);
        }

        /// <summary>
        /// Checksum is 0xff minus the tag, the bytes and the packet number, modulo 256. For
        /// example, tag 01, data {02} and number 03 give 0xf9. At most maxLen bytes are summed.
        /// </summary>
        protected byte xCalcChecksum(IEnumerable<byte> bytes, byte tag, byte? sendPackNo, int maxLen)
        {
            byte num = 0xff;
            num = (byte) (num - tag);
            int num2 = 0;
            foreach (byte num3 in bytes)
            {
                num = (byte) (num - num3);
                if (++num2 >= maxLen)
                {
                    break;
                }
            }
            if (sendPackNo != null)
            {
                num = (byte) (num - sendPackNo.Value);
            }
            return num;
        }

        /// <summary>
        /// Little-endian: first is the low byte. For example, 0x34, 0x12 gives 0x1234.
        /// </summary>
        protected short xMakeShort(byte first, byte second)
        {
            return (short) (first | ((short) (second << 8)));
        }

        /// <summary>
        /// Writes the low byte first, matching xMakeShort. Bits above 16 are discarded.
        /// </summary>
        protected void xWriteShort(List<byte> data, int value)
        {
            data.Add((byte) (value & 0xff));
            data.Add((byte) ((value >> 8) & 0xff));
        }

        protected string xDecodeString(byte[] data, int startIndex)
        {
            if ((data == null) || (startIndex >= data.Length))
            {
                return string.Empty;
            }
            // data[startIndex] is a length prefix, clamped to the bytes actually present.
            int count = Math.Min(data[startIndex], (data.Length - startIndex) - 1);
            if (count <= 0)
            {
                return string.Empty;
            }
            string str = Encoding.ASCII.GetString(data, startIndex + 1, count);
            // Text stops at the first NUL, since fixed-width fields are zero-padded.
            int length = str.IndexOf(Convert.ToChar(0));
            if (length > -1)
            {
                str = str.Substring(0, length);
            }
            return str;
        }

        /// <summary>
        /// Writes a length byte, then exactly reqLength bytes. Text is truncated or zero-padded to
        /// fit.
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

        protected class Packet
        {
            public bool AckReq;
            public byte[] Data;
            public byte Tag;

            /// <summary>
            /// Equality covers content, tag and ack flag, and is used to recognise resent packets.
            /// </summary>
            public override bool Equals(object obj)
            {
                Packet packet = obj as Packet;
                return ((packet != null) && (Collections.AllEquals<byte>(this.Data, packet.Data) && (this.Tag.Equals(packet.Tag) && this.AckReq.Equals(packet.AckReq))));
            }

            public override int GetHashCode()
            {
                int num = base.GetHashCode();
                if (this.Data != null)
                {
                    num ^= this.Data.GetHashCode();
                }
                num ^= this.Tag.GetHashCode();
                return (num ^ this.AckReq.GetHashCode());
            }
        }
    }
}
