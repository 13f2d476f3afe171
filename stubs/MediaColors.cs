// Stand-in for WPF's System.Windows.Media.Color, Colors and ColorConverter (PresentationCore, which
// Mono lacks). Only the members that 002 and 004 call. Color keeps WPF's public A, R, G, B and
// ScA, ScR, ScG, ScB properties so site files serialise it in the same XML form; the Sc values are
// the linear (scRGB) forms of the sRGB bytes, and setting either form updates the other.
using System;
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color : IEquatable<Color>
    {
        byte mA, mR, mG, mB;
        float mScA, mScR, mScG, mScB;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            Color c = new Color();
            c.A = a; c.R = r; c.G = g; c.B = b;
            return c;
        }

        public byte A { get { return mA; } set { mA = value; mScA = value / 255.0f; } }
        public byte R { get { return mR; } set { mR = value; mScR = sToLinear(value); } }
        public byte G { get { return mG; } set { mG = value; mScG = sToLinear(value); } }
        public byte B { get { return mB; } set { mB = value; mScB = sToLinear(value); } }

        public float ScA { get { return mScA; } set { mScA = value; mA = (byte)Math.Round(Math.Max(0.0, Math.Min(1.0, value)) * 255.0); } }
        public float ScR { get { return mScR; } set { mScR = value; mR = sToSRgb(value); } }
        public float ScG { get { return mScG; } set { mScG = value; mG = sToSRgb(value); } }
        public float ScB { get { return mScB; } set { mScB = value; mB = sToSRgb(value); } }

        // The sRGB transfer function, both ways.
        static float sToLinear(byte v)
        {
            double c = v / 255.0;
            return (float)(c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4));
        }

        static byte sToSRgb(float v)
        {
            double c = v <= 0.0 ? 0.0 : v >= 1.0 ? 1.0 : v <= 0.0031308 ? v * 12.92 : 1.055 * Math.Pow(v, 1.0 / 2.4) - 0.055;
            return (byte)Math.Round(c * 255.0);
        }

        public bool Equals(Color other)
        {
            return mA == other.mA && mR == other.mR && mG == other.mG && mB == other.mB
                && mScA == other.mScA && mScR == other.mScR && mScG == other.mScG && mScB == other.mScB;
        }

        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return (mA << 24) | (mR << 16) | (mG << 8) | mB; }
        public static bool operator ==(Color lhs, Color rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(Color lhs, Color rhs) { return !lhs.Equals(rhs); }
    }

    /// <summary>
    /// The named colours in use, with the standard (X11/web) values that System.Drawing also knows.
    /// </summary>
    public static class Colors
    {
        static Color sNamed(System.Drawing.KnownColor k)
        {
            System.Drawing.Color c = System.Drawing.Color.FromKnownColor(k);
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        public static Color Black { get { return sNamed(System.Drawing.KnownColor.Black); } }
        public static Color Gray { get { return sNamed(System.Drawing.KnownColor.Gray); } }
        public static Color HotPink { get { return sNamed(System.Drawing.KnownColor.HotPink); } }
        public static Color LightBlue { get { return sNamed(System.Drawing.KnownColor.LightBlue); } }
        public static Color LightGray { get { return sNamed(System.Drawing.KnownColor.LightGray); } }
        public static Color LightGreen { get { return sNamed(System.Drawing.KnownColor.LightGreen); } }
        public static Color MediumPurple { get { return sNamed(System.Drawing.KnownColor.MediumPurple); } }
        public static Color Orange { get { return sNamed(System.Drawing.KnownColor.Orange); } }
        public static Color Red { get { return sNamed(System.Drawing.KnownColor.Red); } }
        public static Color SaddleBrown { get { return sNamed(System.Drawing.KnownColor.SaddleBrown); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color White { get { return sNamed(System.Drawing.KnownColor.White); } }
        public static Color Yellow { get { return sNamed(System.Drawing.KnownColor.Yellow); } }
    }

    public class ColorConverter
    {
        /// <summary>
        /// Reads "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" (alpha defaults to opaque);
        /// returns a boxed Color.
        /// </summary>
        public static object ConvertFromString(string value)
        {
            string s = (value ?? string.Empty).Trim();
            string hex = s.StartsWith("#") ? s.Substring(1) : string.Empty;
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = string.Empty;
                foreach (char ch in hex)
                    wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length == 6)
                hex = "FF" + hex;

            uint argb;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                throw new FormatException("Token is not valid: " + value);

            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
