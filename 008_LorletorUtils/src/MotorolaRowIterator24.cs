/*
 * Walks a MotorolaSFile buffer and cuts its content into checksummed blocks with a three-byte
 * address, one block per GetNextRow call. Runs of 0xFF between blocks are skipped. m_offset
 * persists between calls and Reset rewinds it. When the buffer is exhausted, one terminal block is
 * produced, and the call after that returns false.
 */
using System;

namespace Lorletor.Utils
{
    public class MotorolaRowIterator24
    {
        private MotorolaSFile m_data;
        private uint m_offset;

        public MotorolaRowIterator24(MotorolaSFile v_data)
        {
            m_data = v_data;
            m_offset = 0;
        }

        public void Reset()
        {
            m_offset = 0;
        }

        /// <summary>
        /// Block layout is [length, address high, middle, low, data..., checksum], where length is
        /// the data count plus 4. The checksum is the ones' complement of the sum of every earlier
        /// byte. 0xFF bytes inside a row are kept until v_maxBlanks of them have been counted in
        /// this call. The byte that reaches the limit is left for the next call to skip. Example:
        /// base 0x1000 and buffer [12 34 FF FF ...] with v_maxBlanks 2 give [07 00 10 00 12 34 FF
        /// A3].
        /// </summary>
        public bool GetNextRow(ref byte[] v_aData, uint v_maxDataBytes,
            int v_maxBlanks)
        {
            byte[] l_aBuffer = new byte[v_maxDataBytes + 5];
            while (m_offset < m_data.BufferSize &&
                m_data.Buffer[m_offset] == 0xff)
            { m_offset++; }

            if (m_offset == m_data.BufferSize)
            {
                // Create a dummy block so its 0 terminal
                v_aData = new byte[5];
                v_aData[0] = 4;
                v_aData[1] = 0xf0;
                v_aData[2] = 0;
                v_aData[3] = 0;
                v_aData[4] = (byte)~(v_aData[0] + v_aData[1] + v_aData[2] + v_aData[3]);
                // Stepping past BufferSize sends the next call into the out-of-range branch, so
                // the terminal block appears only once.
                m_offset++;
                return true;
            }

            if (m_offset > m_data.BufferSize)
            {
                // Out of range
                return false;
            }

            byte l_iBytes = 0;
            uint l_iAddress = m_offset + m_data.BaseAddress;
            int l_blanks = 0;
            while (l_iBytes < v_maxDataBytes && m_offset < m_data.BufferSize)
            {
                if (m_data.Buffer[m_offset] == 0xff)
                {
                    l_blanks++;
                    if (l_blanks >= v_maxBlanks)
                    { break; }
                }
                l_aBuffer[l_iBytes] = m_data.Buffer[m_offset];
                l_iBytes++;
                m_offset++;
            }

            l_iBytes += 4;
            v_aData = new byte[l_iBytes + 1];
            v_aData[0] = (byte)(l_iBytes);
            v_aData[1] = (byte)((l_iAddress >> 16));
            v_aData[2] = (byte)((l_iAddress >> 8));
            v_aData[3] = (byte)((l_iAddress));

            Array.Copy(l_aBuffer, 0, v_aData, 4, (int)l_iBytes - 4);
            // The checksum slot is zeroed first, so the foreach sum counts only the length,
            // address and data bytes.
            v_aData[l_iBytes] = 0;
            byte l_data = 0;
            // Compute the checksum
            foreach (byte b in v_aData)
            { l_data += b; }

            l_data = (byte)~l_data;
            v_aData[l_iBytes] = l_data;
            return true;
        }
    }
}
