/*
 * Gathers checksum routines for byte sequences: a table-driven, incrementally fed 32-bit CRC, a
 * 16-bit CRC computed by shifts, and 8- and 16-bit sums, plain or complemented.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils {
  public class Checksums
  {
    public class ChecksumInvalidException : Exception
    {
      public ChecksumInvalidException(string msg) : base(msg)
      {
      }

      public ChecksumInvalidException() : base("Checksum invalid")
      {
      }
    }

    public class CRC32
    {
      private static uint[] crc_tab;

      /// <summary>
      /// Builds each of the 256 table entries by shifting the index right eight times, XOR-ing in
      /// the polynomial whenever the bit shifted out is 1.
      /// </summary>
      static CRC32()
      {
        crc_tab = new uint[256];
        const uint poly = 3988292384;
        for(uint n = 0; n < 256; n++)
        {
          uint c = n;
          for(uint k = 8; k > 0; k--)
          {
            if((c & 1) != 0)
              c = poly ^ (c >> 1);
            else
              c = c >> 1;
          }
          crc_tab[n] = c;
        }
      }

      /// <summary>
      /// Starts at all ones and is XOR-ed with all ones when read, so an empty input gives a CRC of
      /// 0.
      /// </summary>
      uint crc = uint.MaxValue;

      public uint CRC { get { return crc ^ uint.MaxValue; } }

      private uint byteCount;
      public uint ByteCount { get { return byteCount; } }

      private uint byteArrayCount;
      public uint ByteArrayCount { get { return byteArrayCount; } }

      public CRC32()
      {
      }

      public CRC32(IEnumerable<byte> data)
      {
        AppendData(data);
      }

      /// <summary>
      /// State carries over between calls, so feeding data in chunks gives the same CRC as one
      /// call; ByteArrayCount counts calls, empty ones included.
      /// </summary>
      public void AppendData(IEnumerable<byte> data)
      {
        foreach(byte b in data)
        {
          crc = (crc >> 8) ^ crc_tab[(crc ^ b) & 0xFF];
          byteCount++;
        }
        byteArrayCount++;
      }
    }

    public static UInt16 CRC16(IEnumerable<byte> data)
    {
      // Example: the single byte 1 goes 0, 1, 1, 0x1001, 0x1021, so the result is 0x1021.
      UInt16 crc = 0;
      foreach(byte b in data)
      {
        crc = (UInt16)((crc >> 8) | (crc << 8));
        crc ^= (byte)b;
        crc ^= (UInt16)((crc & 0xff) >> 4);
        crc ^= (UInt16)(crc << 8 << 4);
        crc ^= (UInt16)(((crc & 0xff) << 4) << 1);
      }
      return crc;
    }

    /// <summary>
    /// http://en.wikipedia.org/wiki/Modular_arithmetic
    /// </summary>
    public static byte Mod8(IEnumerable<byte> data)
    {
      byte chk = 0;
      foreach(byte b in data)
        chk += b;
      return chk;
    }

    /// <summary>
    /// http://en.wikipedia.org/wiki/Modular_arithmetic
    /// </summary>
    public static void WriteModulusCheckSumByte(byte[] data)
    {
      byte chk = 0x00;
      // Sums every byte but the last into the last, so the array needs at least one element.
      for(int i = 0; i < data.Length - 1; i++)
        chk += data[i];
      data[data.Length - 1] = chk;
    }

    /// <summary>
    /// http://en.wikipedia.org/wiki/Modular_arithmetic
    /// </summary>
    public static UInt16 Mod16_1sComp(IEnumerable<byte> data)
    {
      UInt16 chk = 0xffff;
      foreach(byte b in data)
        chk -= b;
      return chk;
    }

    /// <summary>
    /// http://en.wikipedia.org/wiki/Modular_arithmetic
    /// </summary>
    public static byte Mod8_1sComp(IEnumerable<byte> data)
    {
      // Subtracting from 255 equals the complement of the byte sum: bytes 1 and 2 give 252.
      byte chk = 0xff;
      foreach(byte b in data)
        chk -= b;
      return chk;
    }
  }
}
