/*
 * Static hashing helpers: a 32-bit Jenkins hash, MD5 and SHA1 digests, random salt bytes, and a
 * small multiplicative scheme for combining numbers into a hash code. String overloads encode the
 * text as UTF-8 and forward to the byte-array overloads, so equal text always gives equal hashes.
 */
using System.Text;
using System.Security.Cryptography;

namespace Lorletor.Utils
{
	public static class Hashing
	{
		#region junkin's hash
		public static uint sJenkinsHash(string s)
		{
			return sJenkinsHash(Encoding.UTF8.GetBytes(s));
		}

		public static uint sJenkinsHash(byte[] data)
		{
			return sJenkinsHash(data, 0);
		}

		/// <summary>
		/// Reads the input in 12-byte blocks, each split into three little-endian words added to a,
		/// b and c and then mixed. The 0 to 11 leftover bytes go into a, b and the upper three
		/// bytes of c, and the total length is added to c before a final mix. Example: 14 bytes run
		/// the loop once, leaving length 2, so data[12] and data[13]&lt;&lt;8 are added to a.
		/// initVal seeds c, so a previous hash can be chained in.
		/// </summary>
		public static uint sJenkinsHash(byte[] data, uint initVal)
		{
			uint a,b,c;
			int length;
			int k = 0;

			length = data.Length;
			a = b = 0x9e3779b9; /* the golden ratio; an arbitrary value */
			c = initVal;           /* the previous hash value */

			while (length >= 12)
			{
				a += (uint)(data[k+0] + (data[k+1]<<8) + (data[k+2]<<16) + (data[k+3]<<24));
				b += (uint)(data[k+4] + (data[k+5]<<8) + (data[k+6]<<16) + (data[k+7]<<24));
				c += (uint)(data[k+8] + (data[k+9]<<8) + (data[k+10]<<16)+ (data[k+11]<<24));
				xsJenkinsHash_Mix(ref a, ref b, ref c);
				length -= 12;
				k += 12;
			}

			c += (uint)data.Length;
			/* each remaining byte is added in turn */
			if(length >= 11) c += (uint)((int)data[k+10]<<24);
			if(length >= 10) c += (uint)((int)data[k+9]<<16);
			if(length >= 9 ) c += (uint)((int)data[k+8]<<8);
			// the first byte of c is reserved for the length
			if(length >= 8 ) b += (uint)((int)data[k+7]<<24);
			if(length >= 7 ) b += (uint)((int)data[k+6]<<16);
			if(length >= 6 ) b += (uint)((int)data[k+5]<<8);
			if(length >= 5 ) b += (uint)data[k+4];
			if(length >= 4 ) a += (uint)((int)data[k+3]<<24);
			if(length >= 3 ) a += (uint)((int)data[k+2]<<16);
			if(length >= 2 ) a += (uint)((int)data[k+1]<<8);
			if(length >= 1 ) a += (uint)data[k+0];
			/* length 0: nothing left to add */
			xsJenkinsHash_Mix(ref a, ref b, ref c);
			return c;
		}

		/// <summary>
		/// Scrambles a, b and c in place through rounds of subtraction, shift and xor; it runs once
		/// per full block and once at the end.
		/// </summary>
		private static void xsJenkinsHash_Mix(ref uint a, ref uint b, ref uint c)
		{
			a -= b; a -= c; a ^= c>>13;
			b -= c; b -= a; b ^= a<<8;
			c -= a; c -= b; c ^= b>>13;
			a -= b; a -= c; a ^= c>>12;
			b -= c; b -= a; b ^= a<<16;
			c -= a; c -= b; c ^= b>>5;
			a -= b; a -= c; a ^= c>>3;
			b -= c; b -= a; b ^= a<<10;
			c -= a; c -= b; c ^= b>>15;
		}
		#endregion

		public static byte[] sMD5Hash(string s)
		{
			return sMD5Hash(Encoding.UTF8.GetBytes(s));
		}

		public static byte[] sMD5Hash(byte[] data)
		{
			using(MD5 md5 = MD5.Create())
				return md5.ComputeHash(data);
		}

		/// <summary>
		/// Opens the file read-only while still letting other readers open it, and hashes it as a
		/// stream rather than loading it whole.
		/// </summary>
		public static byte[] sMD5HashFile(string path)
		{
			using(MD5 md5 = MD5.Create())
				using(System.IO.FileStream fstream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
				{
					byte[] res = md5.ComputeHash(fstream);
					fstream.Close();
					return res;
				}
		}

		public static byte[] sSHA1Hash(string s)
		{
			return sSHA1Hash(Encoding.UTF8.GetBytes(s));
		}

		public static byte[] sSHA1Hash(byte[] data)
		{
			using(SHA1 sha1 = SHA1.Create())
				return sha1.ComputeHash(data);
		}

		/// <summary>
		/// Fills a new array of the requested length from the cryptographic random generator; a
		/// length of 0 gives an empty array.
		/// </summary>
		public static byte[] sCreateSalt(int length)
		{
			using(RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
			{
				// Create a random salt
				byte[] saltVal = new byte[length];
				rngCsp.GetBytes(saltVal);
				return saltVal;
			}
		}

		/// <summary>
		/// Each value multiplies the running hash by (hash + value), with 0 treated as 1. Example:
		/// (2, 3) gives 1*(1+2)=3, then 3*(3+3)=18. The long result is folded to int by
		/// long.GetHashCode.
		/// </summary>
		public static int sGenHashCode(params long[] vals)
		{
			long hash = 1;
			foreach(long v in vals)
			{
				if(v == 0)
					hash *= hash+1;
				else
					hash *= hash+v;
			}
			return hash.GetHashCode();
		}
		/// <summary>
		/// Uses the same scheme on int. The product wraps on overflow in the default unchecked
		/// context, and int.GetHashCode returns the value itself.
		/// </summary>
		public static int sGenHashCode(params int[] vals)
		{
			int hash = 1;
			foreach(int v in vals)
			{
				if(v == 0)
					hash *= hash+1;
				else
					hash *= hash+v;
			}
			return hash.GetHashCode();
		}
	}//class Hashing
}
