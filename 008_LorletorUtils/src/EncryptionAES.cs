/*
 * Encrypts strings with AES using a 32-byte key and a 16-byte IV fixed at construction, returning
 * raw bytes or Base64 text; the static helpers create a random key and IV of matching sizes. Both
 * transforms are built once in the constructor and reused by every call, so each encryption uses
 * the same IV.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Lorletor.Utils
{
	public class EncryptionAES
	{
		/* Public */
		public static byte[] sGenerateEncryptionKey()
		{
			// RijndaelManaged defaults to a 256-bit key, giving the 32 bytes the constructor
			// requires.
			RijndaelManaged tAes = new RijndaelManaged();
			tAes.GenerateKey();
			
			return tAes.Key;
		}
		
		public static byte[] sGenerateEncryptionVector()
		{
			RijndaelManaged tAes = new RijndaelManaged();
			tAes.GenerateIV();
			return tAes.IV;
		}
		
		public EncryptionAES(
			byte [] key32,
			byte [] vector16)
		{
			// Any other size throws InvalidOperationException.
			if (key32.Length != 32 || vector16.Length != 16)
			{
				throw new InvalidOperationException();
			}
			
			this.mKey32 = key32;
			this.mVector16 = vector16;
			
			RijndaelManaged tAes = new RijndaelManaged();
			this.mEncryptorTransform = tAes.CreateEncryptor(this.mKey32, this.mVector16);
			this.mDecryptorTransform = tAes.CreateDecryptor(this.mKey32, this.mVector16);
			
			this.mUTFEncoder = new System.Text.UTF8Encoding();
		}
		
		/// <summary>
		/// Text is UTF-8 encoded and FlushFinalBlock pads it to whole 16-byte blocks, e.g. 5 bytes
		/// of text give 16 bytes and exactly 16 give 32.
		/// </summary>
		public byte [] Encrypt(string textValue)
		{
			byte[] tBuffer = this.mUTFEncoder.GetBytes(textValue);
			
			byte [] tEncryptResults = null;
			using (MemoryStream tStream = new MemoryStream())
			{
				using (CryptoStream tEncStream = new CryptoStream(tStream, this.mEncryptorTransform, CryptoStreamMode.Write))
				{
					tEncStream.Write(tBuffer, 0, tBuffer.Length);
					tEncStream.FlushFinalBlock();
					
					// The memory stream is rewound so its whole content can be read back as the
					// result.
					tStream.Position = 0;
					
					tEncryptResults = new byte [tStream.Length];
					
					tStream.Read(tEncryptResults, 0, tEncryptResults.Length);
					
					tEncStream.Close();
					tStream.Close();
				}
			}
			
			return tEncryptResults;
		}
		
		/// <summary>
		/// Reverses Encrypt; the input must come from the same key and IV, and the padding is
		/// removed on FlushFinalBlock.
		/// </summary>
		public string Decrypt(byte [] encryptedValue)
		{
			byte [] tText;
			using (MemoryStream tStream = new MemoryStream())
			{
				CryptoStream tEncStream = new CryptoStream(tStream, this.mDecryptorTransform, CryptoStreamMode.Write);
				tEncStream.Write(encryptedValue, 0, encryptedValue.Length);
				tEncStream.FlushFinalBlock();
				
				tStream.Position = 0;
				
				tText = new byte [tStream.Length];
				
				tStream.Read(tText, 0, tText.Length);
				
				tStream.Close();
			}
			
			string tDecryptResults = this.mUTFEncoder.GetString(tText);
			return tDecryptResults;
		}
		
		/// <summary>
		/// Expects the Base64 form produced by EncryptToString.
		/// </summary>
		public string DecryptString(string encryptedString)
		{
			return this.Decrypt(Convert.FromBase64String(encryptedString));
		}
		
		public string EncryptToString(string textValue)
		{
			return Convert.ToBase64String(this.Encrypt(textValue));
		}
		
		/* Private */
		readonly byte [] mKey32;
		readonly byte [] mVector16;
		
		ICryptoTransform mEncryptorTransform;
		ICryptoTransform mDecryptorTransform;
		UTF8Encoding mUTFEncoder;
	}
}
