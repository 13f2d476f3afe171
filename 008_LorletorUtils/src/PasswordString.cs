using System;
using System.Text;

namespace Lorletor.Utils
{
    /// <summary>
    /// Password container allowing storage of passwords in encrypted, plain text OR 
    /// ONE-WAY SHA1 hashed form. Defaults to plain text.
    /// Only HashSHA1 does NOT allow retrieval of plain text.
    /// </summary>
    public class PasswordString
    {
        // markers for strings 
        public const string PLAIN_MARK = "<PLAIN>";
        public const string ENCRYPTED1_MARK = "<ENC-1>";
        public const string HASHSHA1_MARK = "<H-SHA1>";

        public enum MODE { Plain, Encrypted1, HashSHA1 };
        MODE mMode = MODE.Plain;

        /// <summary>
        /// Raw is always a mode marker followed by the payload (text, ciphertext or Base64 hash),
        /// except for unmarked plain values set through Raw.
        /// </summary>
        private string mRaw = PasswordString.PLAIN_MARK;
        private string mSalt = string.Empty;
        EncryptionAES mEncrypt1 = null;

        // AES key and IV (placeholders, 32 and 16 bytes)
        static byte[] mEncrypt1Key = new byte[32];

        static byte[] mEncrypt1V = new byte[16];

        public bool IsRetrievable { get { return (mMode != MODE.HashSHA1); } }
        public bool IsHash { get { return (mMode == MODE.HashSHA1); } }

        /// <summary>
        /// The byte string representation that can be read from 
        /// file, database, etc. Can't be null, if null sets empty passord in plain mode
        /// </summary>
        public string Raw
        {
            get { return mRaw; }
            set
            {
                // Setting Raw to null resets the object to an empty plain password.
                if (value == null) { mMode = MODE.Plain; Password = string.Empty; return; }

                // The mode comes from the marker prefix only. A string without the ENC-1 or H-SHA1
                // marker, including one with no marker at all, is Plain.
                if (value.StartsWithI(ENCRYPTED1_MARK)) { mMode = MODE.Encrypted1; }
                else if (value.StartsWithI(HASHSHA1_MARK)) { mMode = MODE.HashSHA1; }
                else { mMode = MODE.Plain; }

                mRaw = value;
            }
        }

        /// <summary>
        /// Retrieve or set the plain text password
        /// </summary>
        /// <exception cref="InvalidOperationException"/>
        public string Password
        {
            get
            {
                switch (mMode)
                {
                    case MODE.Plain:
                        // An unmarked plain raw value is returned as is. The setter always adds
                        // the marker.
                        if (!mRaw.StartsWithI(PasswordString.PLAIN_MARK))
                        { return mRaw; }

                        return mRaw.Substring(PasswordString.PLAIN_MARK.Length);

                    case MODE.Encrypted1:
                        this.xCreateEncryptorIfReq();
                        return mEncrypt1.DecryptString(mRaw.Substring(PasswordString.ENCRYPTED1_MARK.Length));

                    default:
                        throw new InvalidOperationException("Not a retrievable password.");
                }
            }

            set
            {
                string aPass = value ?? string.Empty;

                switch (mMode)
                {
                    case MODE.Plain:
                        mRaw = (PasswordString.PLAIN_MARK + aPass);
                        break;

                    case MODE.Encrypted1:
                        this.xCreateEncryptorIfReq();
                        mRaw = (PasswordString.ENCRYPTED1_MARK + mEncrypt1.EncryptToString(aPass));
                        break;

                    case MODE.HashSHA1:
                        // Hashes salt followed by password, UTF-8 encoded, as Base64.
                        // VerifyPassword must combine them in the same order.
                        mRaw = (PasswordString.HASHSHA1_MARK + System.Convert.ToBase64String(Hashing.sSHA1Hash(System.Text.Encoding.UTF8.GetBytes(mSalt + aPass))));
                        break;

                    default:
                        throw new InvalidOperationException("Unknown MODE.");
                }
            }
        }

        /// <summary>
        /// Get the hashed password, only valid in hashed storage mode.
        /// </summary>
        /// <exception cref="InvalidOperationException"/>
        public string Hash
        {
            get
            {
                switch (mMode)
                {
                    case MODE.HashSHA1:
                        return mRaw.Substring(PasswordString.HASHSHA1_MARK.Length);

                    default:
                        throw new InvalidOperationException("Not a hashable.");
                }
            }
        }

        public MODE Mode
        {
            get { return mMode; }

            set
            {
                if (mMode == value) { return; }
                // Switching re-stores the current password in the new mode. Out of HashSHA1 the
                // text is unrecoverable, so the new mode holds an empty password. Into HashSHA1
                // the current salt is used.
                string aPass = (this.IsRetrievable == true) ? this.Password : string.Empty;
                mMode = value;
                this.Password = aPass;
            }
        }

        public string Salt
        {
            get { return mSalt; }
            set
            {
                mSalt = value ?? string.Empty;

                // pass it forward to updated the hashed value
                if (this.IsRetrievable == true) { this.Password = this.Password; }
            }
        }

        public PasswordString() { }

        protected PasswordString(string raw, string salt)
        {
            // Raw goes first so the Salt setter sees the mode taken from the marker and leaves a
            // stored hash untouched.
            this.Raw = raw;
            this.Salt = salt;
        }

        /// <summary>
        /// Creates one of the supported variants
        /// </summary>
        protected PasswordString(string plain, string salt, MODE mode)
        {
            // Fields are set directly, not through Mode or Salt, so the password is encoded only
            // once, in the target mode.
            this.mMode = mode;
            this.mSalt = salt;
            this.Password = plain;
        }

        /// <summary>
        /// Create a instance of plainText mode, ready for INSERT/UPDATE into database, etc.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static PasswordString sCreateFromPlain(string text)
        {
            return new PasswordString(text, string.Empty, MODE.Plain);
        }

        /// <summary>
        /// Creates a new instance from the supplied mode, used by INSERT/UPDATE query
        /// </summary>
        public static PasswordString sCreateFromPlain(string text, string salt, MODE mode)
        {
            return new PasswordString(text, salt, mode);
        }

        /// <summary>
        /// Create a instance of the correct Storage mode as specified in the raw string. Need to supply the correct
        /// Salt for HashSHA1 mode
        /// </summary>
        public static PasswordString sCreateFromRaw(string raw, string salt)
        {
            return new PasswordString(raw, salt);
        }

        /// <summary>
        /// Verify the plain password against the current password. If hashed
        /// combines the supplied password and check it against the hash. As such
        /// the order is important. Signature is common.
        /// </summary>
        public bool VerifyPassword(string plainPassword)
        {
            switch (mMode)
            {
                case MODE.Plain:
                case MODE.Encrypted1:
                    // compares 'this' and plainPassword
                    return this.Password.Equals(plainPassword);

                case MODE.HashSHA1:
                    // compares hashes
                    return this.Hash.Equals(System.Convert.ToBase64String(Hashing.sSHA1Hash(System.Text.Encoding.UTF8.GetBytes(mSalt + plainPassword))));

                default:
                    throw new Exception("Unknown mode.");
            }
        }

        public override string ToString()
        {
            // dump, don't use inside application, from UI etc.
            return this.Raw;
        }


        private void xCreateEncryptorIfReq()
        {
            // Created on first encrypt or decrypt and reused afterwards.
            if (mEncrypt1 == null)
            {
                mEncrypt1 = new EncryptionAES(mEncrypt1Key, mEncrypt1V);
            }
        }
    }
}
