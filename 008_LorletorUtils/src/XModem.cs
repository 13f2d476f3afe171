/*
 * Receives one file over a serial port with XModem in its CRC variant. The data bytes of each
 * accepted 133-byte packet are collected into mFile, which goes to mCtrl when the sender ends the
 * transfer.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using Lorletor.Utils.Properties;

namespace Lorletor.Utils
{
    public class XModem : SerialTransfer
    {
        #region Structs/Classes

        public class RecvFile
        {
            public readonly List<byte> Data = new List<byte>();
        }

        #endregion

        #region Data

        private RecvFile mFile = new RecvFile();

        #endregion

        #region Constructors

        public XModem( string title )
            : base( title )
        {

        }

        #endregion
        
        #region Overriden Functions

        // - IDisposable

        #region Dispose

        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion

        // - SerialTransfer

        #region xSpawnSerialConfig

        protected override SerialConfig xSpawnSerialConfig( string comPort )
        {
            return new SerialConfig()
            {
                Port = comPort,
                TimeOutMS = 2000,
                Baud = 38400,
                DataBits = 8,
                Parity = Parity.None,
                StopBits = StopBits.One,
            };
        }

        #endregion
        
        #region xTransfer

        protected override void xTransfer()
        {
            mCtrl.RecordTry( Title, true );

            // The initial 'C' asks the sender for packets with a two-byte CRC, which the check
            // below expects.
            xSendByte( (byte)'C' );

            int packetCount = 1;
            int expectedPkt = 1;            
            // Packet layout as read here: byte 0 is the header, byte 1 the block number and byte 2
            // its complement, bytes 3 to 130 the 128 data bytes, and bytes 131 and 132 the CRC,
            // high byte first.
            var inPacket = new byte[ 133 ];

            int inPacketErrCount = 0;
            // A header byte of 0x04 ends the transfer; any other header is followed by 132 more
            // bytes.
            while( (char)( inPacket[ 0 ] = Convert.ToByte( xRecvByte() ) ) != '\x04' )
            {
                mCtrl.EnsureShouldContinue();

                for( int i = 1; i < 133; ++i )
                {
                    byte data = Convert.ToByte( xRecvByte() );
                    inPacket[ i ] = data;
                }


                UInt16 crcExpect = Convert.ToUInt16( inPacket[ 131 ] << 8 | inPacket[ 132 ] ); // for CRC16
                // Updated byte by byte over the 128 data bytes only; the header, block number and
                // complement are not included.
                UInt16 crcComp = 0;
                // the "standard" CRC16 of XModem is different
                for( int i = 3; i < 131; ++i )
                {
                    crcComp = (ushort)( crcComp >> 8 | crcComp << 8 );
                    crcComp ^= inPacket[ i ];
                    crcComp ^= (ushort)( ( crcComp & 0xFF ) >> 4 );
                    crcComp ^= (ushort)( crcComp << 8 << 4 );
                    crcComp ^= (ushort)( ( crcComp & 0xFF ) << 4 << 1 );

                }


                bool crcFail = crcExpect != crcComp;;
                // The block number and its complement must add up to 255; for example, block 3
                // needs 252.
                bool checksumFail = inPacket[ 1 ] != (byte)( 255 - inPacket[ 2 ] );
                bool fail = crcFail || checksumFail;

                if( fail )
                {
                    xSendByte( 0x15 );

                    // The count resets only when an expected packet is accepted, so the eleventh
                    // bad packet in a row aborts.
                    if( ++inPacketErrCount > 10 )
                        throw new Exception( Resources.LogDownloadCorrupted );
                    continue;
                }

                // The cast wraps, so after block 255 an expected number of 256 matches block 0.
                bool cycle = inPacket[ 1 ] == (byte)expectedPkt;

                if( cycle )
                {
                    inPacketErrCount = 0;

                    for( int i = 3; i < 131; ++i )
                    {
                        mFile.Data.Add( inPacket[ i ] );
                    }

                    mCtrl.RecordDone( String.Format( Resources.LogRetrProgress, mFile.Data.Count, packetCount ), false );
                }
                else if( inPacket[ 1 ] > packetCount )
                {
                    // A block number larger than the count of packets seen aborts after ten 0x15
                    // bytes.
                    for( int i = 0; i < 10; ++i )
                    {
                        xSendByte( 0x15 );
                    }

                    throw new Exception( Resources.LogDownloadCorrupted );
                }

                // Any other packet, such as a repeat of an earlier block, is acknowledged without
                // keeping its data; both counters still advance after every acknowledged packet.
                xSendByte( 0x06 );
                ++packetCount;
                ++expectedPkt;
            }

            // The end byte is answered before the result is recorded.
            xSendByte( 0x06 );   
            mCtrl.RecordResultSuccess( mFile );
        }

        #endregion        

        #endregion
    }
}
