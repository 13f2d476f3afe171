/*
 * Frames packets for a serial link and parses received bytes back into packets. EncodePacket adds
 * a wrapping counter and a complemented sum, escapes runs of 255 and wraps the body in marker
 * pairs for GetTxPacket to hand out. OnRxByte takes one byte at a time through a small state
 * machine. On an end marker, OnEndPacket checks length, checksum and repeats and may build an ack
 * frame. Results and the ack flag stay set until ClearRx.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
  /// <summary>
  /// Reference http://www.drdobbs.com/implementing-serial-port-communication/184416224?pgno=2
  /// </summary>
  public class ByteStuff
  {
    #region Tx

    /// <summary>
    /// Incremented before each encode, wrapping from 255 to 0.
    /// </summary>
    private byte m_sendCounter;
    private byte[] m_aTxPacket;
    /// <summary>
    /// Kept so OnRxByte can match an incoming ack against the last sent packet.
    /// </summary>
    private byte m_txCs;

    public ByteStuff()
    {
      m_sendCounter = 0;
      m_aTxPacket = new byte[0];
      m_txCs = 0;
      // Must exist before ClearRx, which empties it.
      m_rxBytes = new Queue<byte>();
      ClearRx();
    }

    public void EncodePacket(byte[] v_aRaw)
    {
      const byte FLAG = 255;
      const byte SOD = 253;
      const byte ACKREQ = 252;

      this.m_sendCounter += 1;

      byte[] aData = new byte[v_aRaw.Length + 2];
      Array.Copy(v_aRaw, aData, v_aRaw.Length);

      Queue<byte> rawBytes = new Queue<byte>();

      // Example: payload 1, 2 with counter 1 sums to 4; its complement, 251, is the last data
      // byte.
      m_txCs = 0;
      foreach(byte by in v_aRaw)
        m_txCs += by;
      m_txCs += this.m_sendCounter;
      m_txCs = (byte)~m_txCs;

      aData[v_aRaw.Length] = this.m_sendCounter;
      aData[v_aRaw.Length + 1] = this.m_txCs;

      // Packet contents are stuffed with FLAG and contents consisting of FLAG bytes are also stuffed
      rawBytes.Enqueue(FLAG);
      rawBytes.Enqueue(ACKREQ); // for now assume we always need acks.
      for(int i = 0; i < aData.Length; i++)
      {
        // A run of 255s becomes 255, 255 and the run length, at most 255 per group: two 255s
        // encode as 255 255 2.
        if(aData[i] == FLAG)
        {
          rawBytes.Enqueue(FLAG);
          rawBytes.Enqueue(FLAG);
          int loopCount = 1;
          i++;
          while((i < aData.Length) && (aData[i] == FLAG) && (loopCount < 255))
          {
            loopCount++;
            i++;
          }
          rawBytes.Enqueue((byte)loopCount);
          // Undoes the extra step so the for loop's increment lands on the first byte after the
          // run.
          i--;
        }
        else
        {
          rawBytes.Enqueue(aData[i]);
        }
      }
      rawBytes.Enqueue(FLAG);
      rawBytes.Enqueue(SOD);

      this.m_aTxPacket = new byte[rawBytes.Count];
      rawBytes.CopyTo(m_aTxPacket, 0);
    }

    public byte[] GetTxPacket()
    {
      return this.m_aTxPacket;
    }
    #endregion

    #region Rx
    /// <summary>
    /// Escaped follows a 255 and decides by the next byte; ExpectingFfCount turns the next byte
    /// into that many 255s.
    /// </summary>
    private enum ReadState { Idle = 0, Reading, Escaped, ReceivingAck, ExpectingFfCount };

    /// <summary>
    /// Ends as 255 minus all frame bytes but the last, i.e. the complement of their sum, for
    /// comparison with the final checksum byte.
    /// </summary>
    private byte m_rxCs;
    /// <summary>
    /// Delays each subtraction by one byte, so the checksum byte itself is never subtracted.
    /// </summary>
    private byte m_prevRxByte;
    private ReadState m_readState;
    private Queue<byte> m_rxBytes;
    private bool m_rxAckReceived;
    private byte[] m_aRxPacket;
    private byte[] m_aLastRxPacket;
    private byte[] m_aAckPacket;
    private bool m_rxAckRequired;

    public void OnRxByte(byte v_byte)
    {
      const byte FLAG = 255;
      const byte ESC = 254;
      const byte SOD = 253;
      const byte ACKREQ = 252;
      const byte ACK = 251;

      switch(m_readState)
      {
        case ReadState.Idle:
        default:
          if(FLAG == v_byte)
            m_readState = ReadState.Escaped;
          break;
        case ReadState.Reading:
          if(FLAG == v_byte)
            m_readState = ReadState.Escaped;
          else
            BufferRxByte(v_byte);
          break;
        case ReadState.ReceivingAck:
          // Only the checksum of the packet last encoded here counts as an ack.
          if(m_txCs == v_byte)
            m_rxAckReceived = true;
          GoToInStateIdle();
          break;
        case ReadState.ExpectingFfCount:
          for(int i = 0; i < v_byte; i++)
            BufferRxByte(FLAG);
          m_readState = ReadState.Reading;
          break;
        case ReadState.Escaped:
          if(FLAG == v_byte)
            m_readState = ReadState.ExpectingFfCount;
          else if(ESC == v_byte)
          {
            m_rxAckRequired = false;
            m_readState = ReadState.Reading;
          }
          else if(ACKREQ == v_byte)
          {
            m_rxAckRequired = true;
            m_readState = ReadState.Reading;
          }
          else if(SOD == v_byte)
            OnEndPacket();
          else if(ACK == v_byte)
          {
            m_readState = ReadState.ReceivingAck;
            m_rxAckReceived = false;
          }
          else
            GoToInStateIdle();
          break;
      }
    }

    public void ClearRx()
    {
      m_prevRxByte = 0;
      m_readState = ReadState.Idle;
      m_aAckPacket = null;
      m_aRxPacket = null;
      m_rxBytes.Clear();
      m_rxAckReceived = false;
      m_rxAckRequired = false;
      m_rxCs = 255;
    }

    public bool RxAck()
    {
      return m_rxAckReceived;
    }

    public bool RxPacket()
    {
      return !(m_aRxPacket == null);
    }

    public byte[] GetRxPacket()
    {
      return m_aRxPacket;
    }

    public byte[] GetAckPacket()
    {
      return m_aAckPacket;
    }

    #endregion

    #region Private

    private void GoToInStateIdle()
    {
      m_prevRxByte = 0;
      m_rxCs = 255; // checksum always initialized to 255 to facilitate computation with bit complement
      m_readState = ReadState.Idle;
      m_rxBytes.Clear();
    }

    private void BufferRxByte(byte v_byte)
    {
      m_rxBytes.Enqueue(v_byte);
      // Example: bytes 1, 2, 1, 251 leave 255, 254, 252, 251, matching the last byte.
      m_rxCs -= m_prevRxByte;
      m_prevRxByte = v_byte;
    }

    private void OnEndPacket()
    {
      m_aRxPacket = new byte[m_rxBytes.Count];
      m_rxBytes.CopyTo(m_aRxPacket, 0);
      m_rxBytes.Clear();
      // At least counter and checksum plus one byte are required. A frame that fails here leaves
      // GetRxPacket null.
      if(m_aRxPacket.Length > 2 && m_rxCs == m_aRxPacket[m_aRxPacket.Length - 1])
      {
        bool sameAsLastPacket = false;
        // A frame identical to the last accepted one, counter and checksum included, yields no
        // packet and no new ack frame.
        if(m_aLastRxPacket != null && m_aRxPacket.Length == m_aLastRxPacket.Length)
        {
          sameAsLastPacket = true;
          for(int i = 0; i < m_aRxPacket.Length; i++)
          {
            if(m_aLastRxPacket[i] != m_aRxPacket[i])
              sameAsLastPacket = false;
          }
        }
        if(!sameAsLastPacket)
        {
          if(m_rxAckRequired)
          {
            // Echoes the received checksum, which the sender compares with its own m_txCs.
            m_aAckPacket = new byte[3];
            m_aAckPacket[0] = 255; // Flag
            m_aAckPacket[1] = 251; // ACK
            m_aAckPacket[2] = m_rxCs;
          }
          m_aLastRxPacket = (byte[])m_aRxPacket.Clone();
          // Strips the counter and checksum, leaving the payload.
          Array.Resize(ref m_aRxPacket, m_aRxPacket.Length - 2);
        }
        else
        {
          m_aRxPacket = null;
        }
      }
      else
      {
        m_aRxPacket = null;
      }
      GoToInStateIdle();
    }
    #endregion
  }
}
