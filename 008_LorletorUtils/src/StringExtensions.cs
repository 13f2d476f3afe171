using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lorletor.Utils
{
    /// <summary>
    /// Convenience Extensions to the String class.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Pool used by the two-argument sGenerateRandom; its order does not matter because every
        /// pick is uniform over the whole pool.
        /// </summary>
        public const string LETTERSANDNUMBERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        /// <summary>
        /// Latin-1 maps each byte 0-255 to the char with the same code, so bytes round-trip one to
        /// one.
        /// </summary>
        public static Encoding ASCII8BIT { get { return Encoding.GetEncoding("iso-8859-1"); } }
        public static Encoding ASCII7BIT { get { return Encoding.ASCII; } }

        /// <summary>
        /// Return the text between the first start and the last end.
        /// Returns null if there is no start or the end isn't after the start.
        /// </summary>
        /// <param name="start">text start character</param>
        /// <param name="end">text end character</param>
        /// <returns></returns>
        public static string ExtractBetween(this string s, char start, char end)
        {
            int i = s.IndexOf(start);
            if (i == -1 || i + 1 >= s.Length)
                return null;
            int j = s.LastIndexOf(end);
            if (j <= i)
                return null;
            return s.Substring(i + 1, j - i - 1);
        }

        /// <summary>
        /// Returns the number of characters in the string that are not a member of the allowed sets.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="allowUpperCase"></param>
        /// <param name="allowLowerCase"></param>
        /// <param name="allowNumbers"></param>
        /// <param name="allowAdditional"></param>
        /// <returns>Number of characters that are not in the passed sets.</returns>
        public static int CountBadChars(this string s, bool allowUpperCase, bool allowLowerCase, bool allowNumbers,
            string allowAdditional)
        {
            int result = 0;
            foreach (char c in s)
            {
                if (allowLowerCase && c >= 'a' && c <= 'z')
                    continue;
                if (allowUpperCase && c >= 'A' && c <= 'Z')
                    continue;
                if (allowNumbers && c >= '0' && c <= '9')
                    continue;
                if (allowAdditional != null && allowAdditional.IndexOf(c) != -1)
                    continue;
                result++;
            }
            return result;
        }

        /// <summary>
        /// Returns a truncated version of the string that only contains the specified characters.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="allowUpperCase"></param>
        /// <param name="allowLowerCase"></param>
        /// <param name="allowNumbers"></param>
        /// <param name="allowAdditional"></param>
        /// <returns></returns>
        public static string RemoveChars(this string s, bool allowUpperCase, bool allowLowerCase, bool allowNumbers,
            string allowAdditional)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                if (allowLowerCase && c >= 'a' && c <= 'z'
                    || allowUpperCase && c >= 'A' && c <= 'Z'
                    || allowNumbers && c >= '0' && c <= '9'
                    || allowAdditional != null && allowAdditional.IndexOf(c) != -1)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Translate a Base64 string into text, using ASCII encoding.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ConvertFromBase64ToText(this string s)
        {
            return ASCII7BIT.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// Translate a Base64 string into bytes.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] ConvertFromBase64ToBytes(this string s)
        {
            return Convert.FromBase64String(s);
        }

        /// <summary>
        /// Convert a string with ascii tags (denoted by a tag character and the 2 character hex code for the character,
        /// ie %27 for apostrophe) into a string of character tags.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static string ConvertASCIITags(this string text, char tag)
        {
            int count;
            return ConvertASCIITags(text, tag, out count);
        }

        /// <summary>
        /// Convert a string with ascii tags (denoted by a tag character and the 2 character hex code for the character,
        /// ie %27 for apostrophe) into a string of character tags.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tag"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string ConvertASCIITags(this string text, char tag, out int count)
        {
            string work = text;
            text = "";
            char sTmp = '#';

            int nStep = 0;
            count = 0;
            for (int i = 0; i < work.Length; i++)
            {
                if (nStep > 0)
                {
                    switch (nStep)
                    {
                        case 1:
                            {
                                sTmp = work[i];
                                nStep = 2;
                                continue;
                            }

                        case 2:
                            {
                                // A bad pair is copied back literally, tag included, and both
                                // characters are consumed. So in "%z%41" the second '%' is taken
                                // as part of the bad pair and is not a new tag.
                                if (!IsASCIITagOK(sTmp, work[i]))
                                {
                                    text += tag;
                                    text += sTmp;
                                    text += work[i];
                                    nStep = 0;
                                    continue;
                                }

                                // A decoded zero char is written as '#', so "%00" gives "#" and
                                // still counts as a conversion.
                                char sAscii = ConvertASCIITag(sTmp, work[i]);
                                if (sAscii == char.MinValue)
                                    sAscii = '#';
                                text += sAscii;
                                nStep = 0;
                                count++;
                                continue;
                            }
                    }
                }

                if (work[i] == tag)
                {
                    nStep = 1;
                    continue;
                }

                text += work[i];
            }

            // A tag at the very end, or a tag followed by one character, is kept as written: "x%"
            // stays "x%" and "x%4" stays "x%4".
            if (nStep > 0)
            {
                text += tag;
                if (nStep == 2)
                    text += sTmp;
            }
            return text;
        }

        /// <summary>
        /// Convert 1-2 hex letters into an ASCII char.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static char ConvertASCIITag(char first, char second)
        {
            if (!IsASCIITagOK(first, second))
                return '#';
            char nVal1;
            // The range checks rely on IsASCIITagOK having already rejected anything that is not a
            // hex digit.
            if (first <= '9')
            {
                nVal1 = (char)((first - 48) * 16);
            }
            else if (first <= 'F')
            {
                nVal1 = (char)((first - 55) * 16);
            }
            else
            {
                nVal1 = (char)((first - 87) * 16);
            }

            char nVal2;
            if (second <= '9')
            {
                nVal2 = (char)(second - '0');
            }
            else if (second <= 'F')
            {
                nVal2 = (char)(second - 55);
            }
            else
            {
                nVal2 = (char)(second - 87);
            }
            return (char)(nVal1 + nVal2);
        }

        /// <summary>
        /// Tests two chars - are they hex?
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static bool IsASCIITagOK(char first, char second)
        {
            return first.IsHex() && second.IsHex();
        }

        /// <summary>
        /// Test if the char is an hex char.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsHex(this char c)
        {
            return c >= '0' && c <= '9' || c >= 'A' && c <= 'F' || c >= 'a' && c <= 'f';
        }

        /// <summary>
        /// Determines if the char is a printable char or a tab, that's all.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static bool IsPrintable(this char c)
        {
            return c >= ' ' && c <= 127 || c == '\t';
        }

        /// <summary>
        /// Converts from hex encoded string, ie '%xx' into a string.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ConvertFromHexEncoding(this string s, char hexMarker, bool autoFixErrors)
        {
            StringBuilder sb = new StringBuilder();
            int convertCount = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // The marker needs two characters after it. A marker in the last two positions is
                // copied as plain text.
                if (s[i] == hexMarker && i + 2 < s.Length)
                {
                    string chrVal = string.Empty;
                    chrVal += s[i + 1];
                    chrVal += s[i + 2];
                    try
                    {
                        // Example: "%41" gives 'A'. A pair that is not hex makes ToInt16 throw.
                        // With autoFixErrors the marker is copied and the scan resumes at the next
                        // character.
                        sb.Append(Convert.ToChar(Convert.ToInt16(chrVal, 16)));
                        i += 2;
                        convertCount++;
                        continue;
                    }
                    catch
                    {
                        if( !autoFixErrors )
                            throw;
                    }
                }

                sb.Append(s[i]);
            }
            // When nothing was converted, the same instance is returned, not a copy.
            if (convertCount == 0)
                return s;	//Better to avoid allocating another string than return the string built above.
            return sb.ToString();
        }

        /// <summary>
        /// Compare a string to another, case insensitively, using invariant culture rules.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool EqualsI(this string s, string rhs)
        {
            return s.Equals(rhs, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Compares the string to a pattern with wild cards (*), case insensitively.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="origMask"></param>
        /// <returns></returns>
        public static bool EqualsApproxI(this string s, string origMask)
        {
            string search = s;
            string mask = origMask;
            if (string.IsNullOrEmpty(mask))
                return search.Length == 0;
            List<string> mainParts = new List<string>();
            StringBuilder startToken = new StringBuilder();
            StringBuilder endToken = new StringBuilder();
            StringBuilder build = new StringBuilder();
            int starCount = 0;
            for (int i = 0; i < mask.Length; i++)
            {
                char c = mask[i];
                if (c == '*')
                {
                    starCount++;
                    if (starCount > 1 && build.Length > 0)
                        mainParts.Add(build.ToString());
                    build.Clear();
                }
                else if (starCount == 0)
                {
                    startToken.Append(c);
                }
                else
                {
                    build.Append(c);
                }
            }
            if (build.Length > 0)
            {
                endToken.Clear();
                endToken.Append(build.ToString());
            }

            if (starCount == 0)
                return EqualsI(search, mask);

            // The start is stripped before the end is tested, so the two cannot share characters.
            // "ab*ab" does not match "ab".
            if (startToken.Length > 0)
            {
                if (search.StartsWithI(startToken.ToString()))
                    search = search.Substring(startToken.Length);
                else
                    return false;
            }
            if (endToken.Length > 0)
            {
                if (search.EndsWithI(endToken.ToString()))
                    search = search.Substring(0, search.Length - endToken.Length);
                else
                    return false;
            }

            // Middle parts must appear in mask order and must not overlap; each search begins
            // after the previous match.
            if (mainParts.Count > 0)
            {
                int searchIdx = 0;
                foreach (string part in mainParts)
                {
                    searchIdx = search.IndexOf(part, searchIdx, StringComparison.InvariantCultureIgnoreCase);
                    if (searchIdx < 0)
                        return false;
                    searchIdx += part.Length;
                }
            }
            return true;
        }

        /// <summary>
        /// Return whether string starts with another case insensitively.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool StartsWithI(this string s, string rhs)
        {
            return s.StartsWith(rhs, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Return whether string ends with another case insensitively.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool EndsWithI(this string s, string rhs)
        {
            return s.EndsWith(rhs, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Whether two file extensions are the same, ignoring case and a leading dot.
        /// </summary>
        public static bool sIsSameExtension(this string ext, string rhs)
        {
            return (ext ?? string.Empty).TrimStart('.').EqualsI((rhs ?? string.Empty).TrimStart('.'));
        }

        /// <summary>
        /// Generate a random string with the specified characters. Passing a zero length
        /// returns empty; passing an empty sourceChars throws an ArgumentException.
        /// </summary>
        /// <param name="random"></param>
        /// <param name="length"></param>
        /// <param name="sourceChars"></param>
        /// <returns></returns>
        public static string sGenerateRandom(Random random, int length, string sourceChars)
        {
            if (length == 0)
                return string.Empty;
            if (sourceChars.Length == 0)
                throw new ArgumentException();
            StringBuilder result = new StringBuilder(length, length);
            for (int i = 0; i < length; i++)
                result.Append(sourceChars[random.Next(0, sourceChars.Length)]);
            return result.ToString();
        }

        /// <summary>
        /// Produces a random string of letters and numbers.
        /// </summary>
        /// <param name="random"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string sGenerateRandom(Random random, int length)
        {
            return sGenerateRandom(random, length, LETTERSANDNUMBERS);
        }

        /// <summary>
        /// Returns the number of format markers a string has.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int CountFormatMarkers(this string s)
        {
            return s.Count(r => r == '{');
        }

        /// <summary>
        /// convert a multi line string to string pieces, as if it were a file.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IEnumerable<string> MultiLineToArray(this string s)
        {
            if (s == null)
                return new string[0];
            return s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Convert a single line string with separators into an string array.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static IEnumerable<string> SingleLineToArray(this string s, char separator)
        {
            if (s == null)
                return new string[0];
            return s.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Convert a multi line string to a single line string with separators
        /// </summary>
        /// <param name="s"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string MultiLineToSingleLine(this string s, char separator)
        {
            if (s == null)
                return null;
            return s.Replace("\r\n", separator.ToString());
        }

        /// <summary>
        /// Convert a single line string with separators to a multi line string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string SingleLineToMultiLine(this string s, char separator)
        {
            if (s == null)
                return null;
            return s.Replace(separator.ToString(), "\r\n");
        }

        /// <summary>
        /// If the string is over '<paramref name="maxLen"/>' characters, the string
        /// is truncated to fit '<paramref name="maxLen"/>' and '...' is appended at
        /// the end.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="maxLen"></param>
        /// <returns></returns>
        public static string DottedTruncateIfReq(this string s, int maxLen)
        {
            if (s.Length <= maxLen)
                return s;
            if (maxLen <= 0)
                return string.Empty;
            string dots = "...";
            if (maxLen < dots.Length)
                return dots.Substring(0, maxLen);
            return s.Substring(0, maxLen - dots.Length) + dots;
        }

        /// <summary>
        /// Convert a set of bytes into a display in hex, ie for { 0x65, 0x00 } output
        /// is " 0X65 0X00".
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static string sGenHexPairs(IEnumerable<byte> bs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in bs)
            {
                sb.AppendFormat(" 0x{0:x2}", b);
            }
            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// Convert a set of bytes into a display in hex, ie for { 0x65, 0x00 } output
        /// is "6500".
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static string sGenHex(IEnumerable<byte> bs)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in bs)
                sb.AppendFormat("{0:x2}", b);
            return sb.ToString().ToUpper();
        }

        /// <summary>
        /// Convert a byte into a display in hex, ie for 0x65 output
        /// is "65".
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string sGenHex(byte b)
        {
            return string.Format("{0:x2}", b).ToUpper();
        }

        /// <summary>
        /// Convert a byte into a display in hex, ie for 0x65 output
        /// is "0X65".
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static string sGenHexDesc(byte b)
        {
            return string.Format("0x{0:x2}", b).ToUpper();
        }

        /// <summary>
        /// Return a string after replacing all occurences of the replacement array occurences
        /// with the one string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public static string Replace(this string s, char[] old, string replacement)
        {
            StringBuilder sb = null;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (old.Any(r => r == c))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.Append(s.Substring(0, i));
                    }
                    sb.Append(replacement);
                    continue;
                }
                if (sb != null)
                    sb.Append(c);
            }
            if (sb != null)
                return sb.ToString();
            return s;
        }

        /// <summary>
        /// Return a string after replacing all occurences of the replacement array occurences
        /// with the one string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public static string ReplaceI(this string s, char[] old, string replacement)
        {
            StringBuilder sb = null;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                // Matches either case of each old char, so 'a' in old also replaces 'A'.
                if (old.Any(r => char.ToLower(r) == c || char.ToUpper(r) == c))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.Append(s.Substring(0, i));
                    }
                    sb.Append(replacement);
                    continue;
                }
                if (sb != null)
                    sb.Append(c);
            }
            if (sb != null)
                return sb.ToString();
            return s;
        }

        /// <summary>
        /// Return a string after replacing all occurences of the replacement case insensitively.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        /// <param name="replacement"></param>
        /// <returns></returns>
        public static string ReplaceI(this string s, string old, string replacement)
        {
            return ReplaceI(s, old, replacement, int.MaxValue);
        }

        /// <summary>
        /// Return a string after replacing all occurences of the replacement case insensitively.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        /// <param name="replacement"></param>
        /// <param name="maxReplacements"></param>
        /// <returns></returns>
        public static string ReplaceI(this string s, string old, string replacement, int maxReplacements)
        {
            if (maxReplacements <= 0)
                return s;
            StringBuilder sb = new StringBuilder();
            int count = 0;
            int start = 0;
            for (int i = s.IndexOf(old, StringComparison.InvariantCultureIgnoreCase); i != -1; i = s.IndexOf(old, i, StringComparison.InvariantCultureIgnoreCase))
            {
                sb.Append(s.Substring(start, i - start));
                sb.Append(replacement);
                i += old.Length;
                start = i;
                if (++count >= maxReplacements)
                    break;
            }
            sb.Append(s.Substring(start));
            return sb.ToString();
        }

        /// <summary>
        /// Return a string after replacing occurences of the replacement, up to a maximum count.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        /// <param name="replacement"></param>
        /// <param name="maxReplacements"></param>
        /// <returns></returns>
        public static string Replace(this string s, string old, string replacement, int maxReplacements)
        {
            if (maxReplacements <= 0)
                return s;
            StringBuilder sb = new StringBuilder();
            int count = 0;
            int start = 0;
            for (int i = s.IndexOf(old); i != -1; i = s.IndexOf(old, i))
            {
                sb.Append(s.Substring(start, i - start));
                sb.Append(replacement);
                i += old.Length;
                start = i;
                if (++count >= maxReplacements)
                    break;
            }
            sb.Append(s.Substring(start));
            return sb.ToString();
        }

        /// <summary>
        /// Returns true if this string contains a substring, ignoring case.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="substring"></param>
        /// <returns></returns>
        public static bool ContainsI(this string s, string substring)
        {
            // An empty substring matches any string, including an empty one.
            if (substring.Length == 0)
                return true;
            if (s.Length == 0)
                return false;
            return s.IndexOf(substring, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Return a string after removing all occurences of the old chars.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="old"></param>
        public static string Remove(this string s, char[] old)
        {
            StringBuilder sb = null;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (old.Any(r => r == c))
                {
                    if (sb == null)
                    {
                        sb = new StringBuilder();
                        sb.Append(s.Substring(0, i));
                    }
                    continue;
                }
                if (sb != null)
                    sb.Append(c);
            }
            if (sb != null)
                return sb.ToString();
            return s;
        }

        /// <summary>
        /// Get a best encoding for a string.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="encoding"></param>
        /// <param name="bytes"></param>
        public static void GetBestBytes(this string s, out Encoding encoding, out byte[] bytes)
        {
            bytes = Encoding.UTF8.GetBytes(s);
            if (bytes.Any(r => r > 127))
            {
                encoding = Encoding.UTF8;
                return;
            }
            encoding = (bytes.Length == s.Length) ? Encoding.ASCII : Encoding.UTF8;
        }

        /// <summary>
        /// Determines if the string is purely digits.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsAllDigits(this string s)
        {
            // char.IsDigit accepts Unicode decimal digits, not just '0' to '9'.
            return s.All(c => char.IsDigit(c));
        }

        /// <summary>
        /// Determines if the string is purely 7 bit chars.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsAll7BitChars(this string s)
        {
            return s.All(c => c >= 0 && c <= 127);
        }

        /// <summary>
        /// Compile a path name, ie, removing parent elements '..', replacing '/' with '\' characters, etc.
        /// No trailing slashes will be returned.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string CompilePathName(this string path)
        {
            //Remove any unc lead chars
            path = path.Replace("/", "\\");
            if (path.StartsWith(@"\\"))
                path = path.Substring(2);
            path.Replace(@"\\", @"\");
            if( path.Length > 2 )
                if (path[1] == ':' && path[2] == '\\')
                    path = path.Substring(3);
            if (path.StartsWith(@"\'"))
                path = path.Substring(1);
            //Split into the path/file path
            string[] pfp = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> newPFP = new List<string>();

            // prevMatch > 0 if the current path element is kept, otherwise it is removed by a following '..'
            int prevMatch = 1;
            // Walks from the end, so a ".." is seen before the element it cancels. Each ".."
            // lowers prevMatch, and the next kept name to its left is skipped.
            for (int i = pfp.Count() - 1; i >= 0; i--)
            {
                switch (pfp[i].ToLower())
                {
                    // Device names are renamed to "xxx" before the dot test, so they are kept but
                    // cannot name a device.
                    case "aux":
                    case "con":
                    case "com1": 
                    case "com2": 
                    case "com3": 
                    case "com4": 
                    case "lpt1": 
                    case "lpt2": 
                    case "lpt3":
                    case "prn": 
                    case "nul":
                        pfp[i] = "xxx";
                        break;
                }
                // Any element beginning with '.' is dropped, not only "." and "..".
                if (pfp[i].StartsWith("."))
                {
                    if (pfp[i].Equals(".."))
                        prevMatch--;
                    continue;
                }

                if (prevMatch++ > 0)
                    newPFP.Add(pfp[i]);
                if (prevMatch > 1)
                    prevMatch = 1;
            }
            var pathBuilder = new StringBuilder();
            // newPFP was filled from right to left, so it is read backwards to restore the order.
            for (int i = newPFP.Count() - 1; i >= 0; i--)
            {
                pathBuilder.Append(newPFP[i]);
                if (i > 0)
                    pathBuilder.Append("\\");
            }
			path = pathBuilder.ToString();
            return path;
        }

        /// <summary>
        /// Make a path safe to append files
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLocalPath"></param>
        /// <returns></returns>
        public static string MakeSafeForFileAppend(this string path, bool isLocalPath)
        {
            if (isLocalPath)
            {
                path = path.Replace("/", "\\");
                if (!path.EndsWith("\\"))
                    path += '\\';
                return path;
            }
            path = path.Replace("\\", "/");
            if (!path.EndsWith("/"))
                path += '/';
            return path;
        }

    }
}
