/*
 * Holds a three-byte serial number as a Settings object, readable as a 24-bit integer, an
 * upper-case hex string or the raw bytes. ByString and By3Bytes carry XmlIgnore, so ByInt is the
 * property that is XML-serialised. Copying, equality and hashing also go through ByInt after the
 * base class's step.
 */
using System;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
    public class RFSerial : Settings
    {
        private byte[] mSerial;

        /// <summary>
        /// Packing is big-endian: 0x123456 sets the bytes 0x12, 0x34, 0x56. On set, bits above the
        /// lowest 24 are dropped, so get never returns a negative value.
        /// </summary>
        public int ByInt
        {
            get
            {
                return (mSerial[0] << 16)
                     | (mSerial[1] << 8)
                     | mSerial[2];
            }
            set
            {
                mSerial[0] = (byte)((value & 0xFF0000) >> 16);
                mSerial[1] = (byte)((value & 0x00FF00) >> 8);
                mSerial[2] = (byte)((value & 0x0000FF));
            }
        }

        [XmlIgnoreAttribute]
        public string ByString
        {
            get
            {
                return Lorletor.Utils.Formatters.HexName(mSerial).ToUpper();
            }
        }

        [XmlIgnoreAttribute]
        public byte[] By3Bytes
        {
            get { return mSerial; }
            // Any input other than a three-byte array, including null, resets the serial to zeros.
            // A valid array is stored by reference as given.
            set { mSerial = value != null && value.Length == 3 ? value : new byte[3]; }
        }

        public RFSerial()
        {
            mSerial = new byte[3];
        }

        public RFSerial(int serial)
        {
            mSerial = new byte[3];
            ByInt = serial;
        }

        public RFSerial(byte[] serial)
        {
            mSerial = new byte[3];
            By3Bytes = serial;
        }

        public RFSerial(byte b1, byte b2, byte b3)
        {
            By3Bytes = new byte[] { b1, b2, b3 };
        }

        public override string ToString()
        {
            return ByString;
        }

        protected override ISettings xNew()
        {
            return new RFSerial();
        }

        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);

            var old = obj as RFSerial;
            // A source that is not an RFSerial throws InvalidCastException, after the base copy
            // has already run.
            if (old == null)
                throw new InvalidCastException();

            ByInt = old.ByInt;
        }

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
                return false;

            var rhs = obj as RFSerial;
            if (rhs == null)
                return xRetNotEqual();

            return (ByInt == rhs.ByInt) || xRetNotEqual();
        }

        protected override int xHashCode()
        {
            int hash = base.xHashCode();
            hash = unchecked(hash ^ ByInt.GetHashCode());
            return hash;
        }
    }
}
