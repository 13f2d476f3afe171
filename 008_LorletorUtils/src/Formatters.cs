/*
 * Small string helpers: hex output of bytes, reversible escaping of backslashes and line breaks,
 * decoding two hex characters into a byte, keeping only the digits and dots of a string, and
 * shortening text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lorletor.Utils
{
	public class Formatters
	{
		/// <summary>
		/// Each byte gets a leading space, so {0x01, 0xab} gives " 0x01 0xab".
		/// </summary>
		public static string HexArray( IEnumerable<byte> bs )
		{
			StringBuilder sb = new StringBuilder();

			foreach( byte b in bs ) {
				sb.AppendFormat( " 0x{0:x2}", b );
			}
			return sb.ToString();
		}
		
		public static string HexName( IEnumerable<byte> bs )
		{
			StringBuilder sb = new StringBuilder();
			
			foreach( byte b in bs ) {
				sb.AppendFormat( "{0:x2}", b );
			}
			return sb.ToString();
		}

		public static string Hex( byte b )
		{
			return string.Format( "0x{0:x2}", b );
		}

		/// <summary>
		/// Doubling backslashes keeps the output reversible: DeEscapeLineBreaks reads "\\n" back as
		/// a backslash followed by n, not as a newline.
		/// </summary>
		public static string EscapeLineBreaks(string orig)
		{
			if (orig == null) return null;
			
			StringBuilder sb = new StringBuilder();
			foreach (char c in orig)
			{
				switch (c)
				{
					case '\\':
						sb.Append(@"\\");
						break;
					case '\n':
						sb.Append(@"\n");
						break;
					case '\r':
						sb.Append(@"\r");
						break;
					default:
						sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		public static string DeEscapeLineBreaks(string orig)
		{
			if (orig == null) return null;

			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < orig.Length; i++)
			{
				// A backslash in the last position has nothing to escape and is copied as is.
				// Unknown pairs such as "\t" are kept as both characters. Uppercase R and N are
				// also accepted.
				if (orig[i] == '\\' && i < orig.Length - 1)
				{
					i++;
					if (orig[i] == '\\')
					{
						sb.Append('\\');
					}
					else if (orig[i] == 'r' || orig[i] == 'R')
					{
						sb.Append('\r');
					}
					else if (orig[i] == 'n' || orig[i] == 'N')
					{
						sb.Append('\n');
					}
					else
					{
						sb.Append(orig[i - 1]);
						sb.Append(orig[i]);
					}
				}
				else
				{
					sb.Append(orig[i]);
				}
			}

			return sb.ToString();

		}
		
		/// <summary>
		/// For example, '4' and 'F' give 4 and 15, so the result is 0x4F. Lowercase 'a' becomes 42,
		/// and b2 % 16 and the byte cast cut it back to 10, so lowercase also decodes.
		/// </summary>
		public static byte DecodeTextBytePair(byte b1, byte b2)
		{
			if (b1 >= '0' && b1 <= '9')
				b1 -= (byte)'0';
			else if (b1 > '9')
				b1 -= 55 /* ( (byte)'A' - 10 )*/;
			if (b2 >= '0' && b2 <= '9')
				b2 -= (byte)'0';
			else if (b2 > '9')
				b2 -= 55 /* ( (byte)'A' - 10 )*/;
			return (byte)((b1 << 4) + b2 % 16);
		}

		/// <summary>
		/// Keeps digits and dots only, so "v1.2-b3" gives "1.23".
		/// </summary>
		public static string ExtractNumber(string raw)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char ch in raw)
			{
				if (Char.IsDigit(ch) || ch == '.')
					sb.Append(ch);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The text is cut to maxLen-3 characters and passed through the TruncatedString resource
		/// format, so maxLen must be at least 3. The final length depends on that format.
		/// </summary>
		public static string TruncateString(string orig, int maxLen)
		{
			if (!string.IsNullOrEmpty(orig) && orig.Length > maxLen)
				return String.Format(Properties.Resources.TruncatedString, orig.Substring(0, maxLen - 3));
			
			return orig;
		}
		
		public static string CapString(string orig, int maxLen)
		{
			if (!string.IsNullOrEmpty(orig) && orig.Length > maxLen)
				return orig.Substring(0,maxLen);
			
			return orig;
		}

	}
}
