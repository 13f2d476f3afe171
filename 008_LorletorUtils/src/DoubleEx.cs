/*
 * Compares doubles within a fixed tolerance of 0.000001, with both bounds exclusive, and reduces
 * angles by whole turns.
 */
namespace Lorletor.Utils
{
    public static class DoubleEx
    {
        public const double INACC_OFFSET = 0.000001;

        public static double sHigherInAcc(double val)
        {
            return val + INACC_OFFSET;
        }

        public static double sLowerInAcc(double val)
        {
            return val - INACC_OFFSET;
        }

        public static bool sEqualsInAcc(double lhs, double rhs)
        {
            return lhs > sLowerInAcc(rhs) && lhs < sHigherInAcc(rhs);
        }

        public static bool sEqualsZeroInAcc(double val)
        {
            return val > sLowerInAcc(0) && val < sHigherInAcc(0);
        }

        public static double NormaliseAngle(double val, bool zeroIfReq)
        {
            // Only values outside ±360 are reduced, using truncating integer division, and the
            // sign is kept: 725 gives 5, -400 gives -40, and 720 gives 0.
            if (val < -360 || val > 360)
                val -= (int)((int)val / 360) * 360.0;

            // A value within tolerance of ±360, such as exactly 360, becomes 0 only when zeroIfReq
            // is set.
            if (zeroIfReq && (
                EqualsInAcc(val, 360d)
             || EqualsInAcc(val, -360d)
                ))
                val = 0;
            
            return val;
        }

        public static bool EqualsInAcc(this double o, double rhs)
        {
            return o > sLowerInAcc(rhs) && o < sHigherInAcc(rhs);
        }
    }
}
