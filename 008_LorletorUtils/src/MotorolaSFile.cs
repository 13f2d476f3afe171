/*
 * Holds a memory image as a byte array mapped at a base address, and converts it to and from
 * Motorola S-record text. Reading first clears the image to 0xFF. ParseSLine decodes each line
 * starting with 'S' from hex and routes it by record type. Data records go to a parser that
 * verifies the checksum and copies the data in through WriteBuffer. S7, S8 and S9 records set the
 * execution start address. Writing scans the image, emits each run of non-0xFF bytes as S3, S2 or
 * S1 records of up to 16 bytes, and ends with the matching start-address record.
 */
using System;
using System.IO;

namespace Lorletor.Utils
{
    /// <summary>
    /// Contains the implementation of a class that can read and write motorola s-file data.
    /// </summary>
    public class MotorolaSFile
    {
        private uint m_baseAddr;
        private byte[] m_aBuffer;
        /// <summary>
        /// Running sum of every byte in m_aBuffer. ClearBuffer resets it and WriteBuffer adjusts
        /// it, so changes made directly through Buffer are not reflected.
        /// </summary>
        private uint m_checksum;
        private uint m_executionStart;

        /// <summary>
        /// m_aBuffer stays null here, so BufferSize must be set before any method that touches the
        /// buffer.
        /// </summary>
        public MotorolaSFile()
        { }

        public MotorolaSFile(string filename)
        {
            m_baseAddr = 0xF00000;
            // 0x100000 is 1,048,576 bytes.
            m_aBuffer = new byte[0x100000];
            ClearBuffer();
            ReadFile(filename);
        }

        /// <summary>
        /// Constructor. Sets the base address and buffer size fields.
        /// </summary>
        public MotorolaSFile(uint v_baseAddr, uint v_bufferSize)
        {
            m_baseAddr = v_baseAddr;
            m_aBuffer = new byte[v_bufferSize];
            ClearBuffer();
        }

        public void ClearBuffer()
        {
            m_executionStart = 0;
            for (int i = 0; i < m_aBuffer.Length; i++)
            {
                m_aBuffer[i] = 0xff;
            }
            // Every byte is now 0xFF, so the sum is Length times 255; for the 1,048,576-byte
            // default that is 267,386,880.
            m_checksum = (uint)m_aBuffer.Length * 0xff;
        }

        public void ReadFile(string v_fileName)
        {
            using (FileStream l_file = File.OpenRead(v_fileName))
            {
                ReadStream(l_file);
            }
        }

        /// <summary>
        /// Parses a single line in a motorola s file.
        /// </summary>
        /// <param name="v_line"></param>
        private void ParseSLine(string v_line)
        {
            int i, j, l_data;
            string l_string = new String('\0', 3);
            char[] l_c = new char[3];
            byte[] l_aData = new byte[512];
            // v_line[1] is the record type, and from index 2 each pair of hex characters is one
            // byte. The first byte is the count and sizes l_aData; the remaining bytes (address,
            // data, checksum) fill it. Example: "S1051000AABB85" gives l_aData [10 00 AA BB 85].
            i = 2;
            j = -1;
            l_c[2] = '\0';
            // Read the line's data in, convert each hex word into a byte and
            // put into the file buffer
            while (i < v_line.Length)
            {
                l_c[0] = v_line[i];
                l_c[1] = v_line[i + 1];
                l_string = new string(l_c);
                l_data = int.Parse(l_string, System.Globalization.NumberStyles.HexNumber);
                if (j >= 0)
                { l_aData[j++] = (byte)l_data; }
                else
                {
                    // The count covers address, data and checksum, so l_aData receives exactly the
                    // pairs that follow. Moving j from -1 to 0 switches later pairs into storage.
                    l_aData = new byte[l_data];
                    j++;
                }
                i += 2;
            }
            // Record types other than 1, 2, 3, 7, 8 and 9 match no case and are ignored.
            switch (v_line[1])
            {
                case '3':
                    Parse32BitData(l_aData);
                    break;
                case '2':
                    Parse24BitData(l_aData);
                    break;
                case '1':
                    Parse16BitData(l_aData);
                    break;
                case '7':
                    // 32 bit address is execution start address
                    m_executionStart =
                        ((uint)l_aData[0] << 24) +
                        ((uint)l_aData[1] << 16) +
                        ((uint)l_aData[2] << 8) +
                        (uint)l_aData[3];
                    break;
                case '8':
                    // 24 bit address is execution start address
                    m_executionStart =
                        ((uint)l_aData[0] << 16) +
                        ((uint)l_aData[1] << 8) +
                        (uint)l_aData[2];
                    break;
                case '9':
                    // 16 bit address is execution start address
                    m_executionStart =
                        ((uint)l_aData[0] << 8) +
                        (uint)l_aData[1];
                    break;
            }
        }

        /// <summary>
        /// Reads an entire motorola s file stream.
        /// </summary>
        /// <param name="v_stream"></param>
        public void ReadStream(Stream v_stream)
        {
            StreamReader l_sr = new StreamReader(v_stream);
            // Clearing first means an earlier read never mixes with this one. Addresses the stream
            // does not mention stay 0xFF.
            ClearBuffer();
            string l_line;
            while ((l_line = l_sr.ReadLine()) != null)
            {
                // Identify each line in the file
                if (l_line.Length > 0 && l_line[0] == 'S')
                    ParseSLine(l_line);
            }
        }

        /// <summary>
        /// Writes out the currently held buffer to the specified filename. 
        /// </summary>
        /// <param name="v_fileName"></param>
        public void WriteFile(string v_fileName)
        {
            // File.OpenWrite does not truncate, so removing the old file keeps trailing bytes of a
            // longer earlier file from surviving.
            if (File.Exists(v_fileName))
            {
                File.Delete(v_fileName);
            }
            FileStream l_fs = File.OpenWrite(v_fileName);
            try
            {
                /* Assumption: If the user wants to write S24, the extension of the
                 * file will end in .S24 */
                if (v_fileName.EndsWith(".S24") || v_fileName.EndsWith(".s24"))
                { WriteStreamS2(l_fs); }
                else if (v_fileName.EndsWith(".S19") || v_fileName.EndsWith(".s19"))
                { WriteStreamS1(l_fs); }
                else
                {
                    // Any other extension is written as S3 by default.
                    WriteStreamS3(l_fs);
                }
            }
            finally
            {
                l_fs.Close();
            }
        }

        /// <summary>
        /// Writes out the currently held buffer to the specified stream in motorola s32 format. 
        /// </summary>
        /// <param name="v_stream"></param>
        public void WriteStreamS3(Stream v_stream)
        {
            uint i, j, l_checksum;
            string l_data;
            uint l_address;
            char[] l_c = new char[16];
            StreamWriter l_sw = new StreamWriter(v_stream);
            l_c[2] = '\0';
            i = 0;
            // Bytes equal to 0xFF count as empty and are never written. Each record takes at most
            // 16 consecutive non-0xFF bytes, so a run of 20 becomes records of 16 and 4.
            while (i < m_aBuffer.Length)
            {
                if (m_aBuffer[i] != 0xff)
                {
                    l_sw.Write("S3");
                    j = 0;
                    l_checksum = 0;
                    l_data = "";
                    l_address = i + m_baseAddr;
                    for (; i < m_aBuffer.Length && m_aBuffer[i] != 0xff && j < 16; j++, i++)
                    {
                        l_checksum += m_aBuffer[i];
                        l_data += m_aBuffer[i].ToString("X2");
                    }
                    // The count field covers the 4 address bytes, the data and the checksum byte;
                    // 16 data bytes give 0x15.
                    j += 5;
                    l_sw.Write(j.ToString("X2"));
                    l_sw.Write(l_address.ToString("X8"));
                    l_sw.Write(l_data);
                    l_checksum += (byte)j;

                    l_checksum += (byte)(l_address);
                    l_checksum += (byte)(l_address >> 8);
                    l_checksum += (byte)(l_address >> 16);
                    l_checksum += (byte)(l_address >> 24);

                    // The record checksum is the ones' complement of the low byte of the sum of
                    // the count, address and data bytes.
                    l_checksum = (byte)(~l_checksum);
                    l_sw.WriteLine(l_checksum.ToString("X2"));
                }
                else
                {
                    i++;
                }
            }

            // The S7 terminator is written even when no data record was, so an all-0xFF image
            // produces only this line.
            j = 5;
            l_sw.Write("S7");
            l_sw.Write(j.ToString("X2"));
            l_sw.Write(m_executionStart.ToString("X8"));

            l_checksum = (byte)j;
            l_checksum += (byte)(m_executionStart);
            l_checksum += (byte)(m_executionStart >> 8);
            l_checksum += (byte)(m_executionStart >> 16);
            l_checksum += (byte)(m_executionStart >> 24);

            l_checksum = (byte)(~l_checksum);

            l_sw.WriteLine(l_checksum.ToString("X2"));

            // The writer is flushed but not disposed, so the caller's stream stays open; WriteFile
            // closes its own FileStream.
            l_sw.Flush();
        }

        /// <summary>
        /// Writes out the currently held buffer to the specified stream in motorola s24 format. 
        /// </summary>
        /// <param name="v_stream"></param>
        public void WriteStreamS2(Stream v_stream)
        {
            uint i, j, l_checksum;
            string l_data;
            uint l_address;
            char[] l_c = new char[16];
            StreamWriter l_sw = new StreamWriter(v_stream);
            l_c[2] = '\0';
            i = 0;
            while (i < m_aBuffer.Length)
            {
                if (m_aBuffer[i] != 0xff)
                {
                    l_sw.Write("S2");
                    j = 0;
                    l_checksum = 0;
                    l_data = "";
                    l_address = i + m_baseAddr;
                    for (; i < m_aBuffer.Length && m_aBuffer[i] != 0xff && j < 16; j++, i++)
                    {
                        l_checksum += m_aBuffer[i];
                        l_data += m_aBuffer[i].ToString("X2");
                    }
                    // The count field covers the 3 address bytes, the data and the checksum byte.
                    j += 4;
                    l_sw.Write(j.ToString("X2"));
                    l_sw.Write(l_address.ToString("X6"));
                    l_sw.Write(l_data);
                    l_checksum += (byte)j;

                    l_checksum += (byte)(l_address);
                    l_checksum += (byte)(l_address >> 8);
                    l_checksum += (byte)(l_address >> 16);

                    l_checksum = (byte)(~l_checksum);
                    l_sw.WriteLine(l_checksum.ToString("X2"));
                }
                else
                {
                    i++;
                }
            }

            // The S8 terminator holds m_executionStart as a three-byte address, so its count is 4.
            j = 4;
            l_sw.Write("S8");
            l_sw.Write(j.ToString("X2"));
            l_sw.Write(m_executionStart.ToString("X6"));

            l_checksum = (byte)j;
            l_checksum += (byte)(m_executionStart);
            l_checksum += (byte)(m_executionStart >> 8);
            l_checksum += (byte)(m_executionStart >> 16);

            l_checksum = (byte)(~l_checksum);

            l_sw.WriteLine(l_checksum.ToString("X2"));

            l_sw.Flush();
        }

        /// <summary>
        /// Writes out the currently held buffer to the specified stream in motorola s19 format.
        /// </summary>
        /// <param name="v_stream"></param>
        public void WriteStreamS1(Stream v_stream)
        {
            uint i, j, l_checksum;
            string l_data;
            uint l_address;
            char[] l_c = new char[16];
            StreamWriter l_sw = new StreamWriter(v_stream);
            l_c[2] = '\0';
            i = 0;
            while (i < m_aBuffer.Length)
            {
                if (m_aBuffer[i] != 0xff)
                {
                    l_sw.Write("S1");
                    j = 0;
                    l_checksum = 0;
                    l_data = "";
                    l_address = i + m_baseAddr;
                    for (; i < m_aBuffer.Length && m_aBuffer[i] != 0xff && j < 16; j++, i++)
                    {
                        l_checksum += m_aBuffer[i];
                        l_data += m_aBuffer[i].ToString("X2");
                    }
                    // The count field covers the 2 address bytes, the data and the checksum.
                    // Example: base 0 and bytes 01 02 at offset 0x10 give "S10500100102E7", since
                    // 05+00+10+01+02 = 0x18 and its complement is 0xE7.
                    j += 3;
                    l_sw.Write(j.ToString("X2"));
                    l_sw.Write(l_address.ToString("X4"));
                    l_sw.Write(l_data);
                    l_checksum += (byte)j;

                    l_checksum += (byte)(l_address);
                    l_checksum += (byte)(l_address >> 8);

                    l_checksum = (byte)(~l_checksum);
                    l_sw.WriteLine(l_checksum.ToString("X2"));
                }
                else
                {
                    i++;
                }
            }

            j = 3;
            l_sw.Write("S9");
            l_sw.Write(j.ToString("X2"));
            l_sw.Write(m_executionStart.ToString("X4"));

            l_checksum = (byte)j;
            l_checksum += (byte)(m_executionStart);
            l_checksum += (byte)(m_executionStart >> 8);

            l_checksum = (byte)(~l_checksum);

            l_sw.WriteLine(l_checksum.ToString("X2"));

            l_sw.Flush();
        }

        /// <summary>
        /// Writes a block of data to a given address in the s-file's buffer.
        /// </summary>
        /// <param name="v_address"></param>
        /// <param name="v_aData"></param>
        public void WriteBuffer(uint v_address, byte[] v_aData)
        {
            // v_address is absolute. It becomes an offset from m_baseAddr, and the whole block
            // must fit in the buffer or nothing is written. Example: base 0xF00000, address
            // 0xF00010 and 4 bytes fill offsets 0x10 to 0x13.
            if (v_address < m_baseAddr)
            {
                throw new Exception("Invalid address.");
            }

            v_address -= m_baseAddr;
            if ((uint)(v_address + v_aData.Length) > m_aBuffer.Length)
            {
                throw new Exception("Attempt to write outside buffer.");
            }

            // Subtracting the bytes about to be overwritten and adding the new ones keeps
            // m_checksum equal to the buffer sum without a rescan. Unsigned wraparound keeps the
            // arithmetic consistent.
            for (uint i = v_address; i < v_address + v_aData.Length; i++)
            {
                m_checksum -= m_aBuffer[i];
            }

            foreach (byte v_b in v_aData)
            {
                m_checksum += v_b;
            }

            Array.Copy(v_aData, 0, m_aBuffer, v_address, v_aData.Length);
        }

        /// <summary>
        /// Gets and sets the public base address field.
        /// </summary>
        public uint BaseAddress
        {
            // Changing the base address neither moves nor clears the buffer; it only changes how
            // later addresses map to offsets.
            set
            {
                m_baseAddr = value;
            }
            get
            {
                return m_baseAddr;
            }
        }

        /// <summary>
        /// Gets the currently held buffer size. Can also be set which will reset/initialize the buffer.
        /// </summary>
        public uint BufferSize
        {
            set
            {
                // Setting a size discards all contents, refills with 0xFF and resets the execution
                // start to 0.
                m_aBuffer = new byte[value];
                this.ClearBuffer();
            }
            get
            {
                return (uint)m_aBuffer.Length;
            }
        }

        /// <summary>
        /// Gets the sum of all bytes held in the buffer.
        /// </summary>
        public uint Checksum
        {
            get
            {
                return m_checksum;
            }
        }

        public byte[] Buffer
        {
            get
            {
                // Returns the live array, so writes through it skip the m_checksum bookkeeping in
                // WriteBuffer.
                return m_aBuffer;
            }
        }

        /// <summary>
        /// Parses a 32 bit data line
        /// </summary>
        /// <param name="v_record"></param>
        private void Parse32BitData(byte[] v_record)
        {
            uint i;
            // Starting the sum at the array length adds back the count byte that ParseSLine
            // consumed. The last element is the record's checksum, which is left out of the sum
            // and compared with the complemented result. The data length is the record minus 4
            // address bytes and 1 checksum byte.
            byte l_checksum = (byte)v_record.Length;
            byte[] l_data = new byte[v_record.Length - 5];
            for (i = 0; i < v_record.Length - 1; i++)
            {
                l_checksum += v_record[i];
            }
            l_checksum = (byte)~l_checksum;

            if (l_checksum != v_record[v_record.Length - 1])
            {
                throw new Exception("Checksum Error");
            }

            // i is reused to hold the big-endian address. WriteBuffer throws if that address lies
            // below the base or the data runs past the buffer.
            i = ((uint)v_record[0] << 24) +
                ((uint)v_record[1] << 16) +
                ((uint)v_record[2] << 8) +
                ((uint)v_record[3]);

            Array.Copy(v_record, 4, l_data, 0, l_data.Length);
            WriteBuffer(i, l_data);
        }

        /// <summary>
        /// Parses a 24 bit data line
        /// </summary>
        /// <param name="v_record"></param>
        private void Parse24BitData(byte[] v_record)
        {
            uint i;
            byte l_checksum = (byte)v_record.Length;
            // The data is the record minus 3 address bytes and the checksum byte.
            byte[] l_data = new byte[v_record.Length - 4];
            for (i = 0; i < v_record.Length - 1; i++)
            {
                l_checksum += v_record[i];
            }
            l_checksum = (byte)~l_checksum;

            if (l_checksum != v_record[v_record.Length - 1])
            {
                throw new Exception("Checksum Error");
            }

            i = ((uint)v_record[0] << 16) +
                ((uint)v_record[1] << 8) +
                ((uint)v_record[2]);

            Array.Copy(v_record, 3, l_data, 0, l_data.Length);
            WriteBuffer(i, l_data);
        }

        private void Parse16BitData(byte[] v_record)
        {
            uint i;
            byte l_checksum = (byte)v_record.Length;
            // The data is the record minus 2 address bytes and the checksum byte.
            byte[] l_data = new byte[v_record.Length - 3];
            for (i = 0; i < v_record.Length - 1; i++)
            {
                l_checksum += v_record[i];
            }
            l_checksum = (byte)~l_checksum;

            if (l_checksum != v_record[v_record.Length - 1])
            {
                throw new Exception("Checksum Error");
            }

            // For [10 00 AA BB 85], the sum 05+10+00+AA+BB = 0x17A has low byte 0x7A, whose
            // complement 0x85 matches. The address is 0x1000 and the data is [AA BB].
            i = ((uint)v_record[0] << 8) +
                ((uint)v_record[1]);

            Array.Copy(v_record, 2, l_data, 0, l_data.Length);
            WriteBuffer(i, l_data);
        }
    }
}
