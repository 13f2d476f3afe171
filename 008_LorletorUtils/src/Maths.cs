using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lorletor.Utils
{
    public static class Maths
    {
        /// <summary>
        /// Divide value into amount pieces, should remainder exist, distribute the remainder 
        /// among the pieces, starting from the front of the list
        /// 
        /// For example, dividing the value 5 into 3 pieces, it would distribute as follows
        /// [2,2,1]
        /// </summary>
        /// <param name="value"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static List<int> sIntDivide(int value, int amount)
        {
            // Zero pieces gives an empty list instead of a division by zero.
            if (amount == 0) { return new List<int>(); }
            List<int> l = new List<int>(amount);
            int per = value / amount;
            // Remainder spread over the first pieces. For example, 5 into 3 gives per 1, rem 2, so
            // the result is [2,2,1].
            int rem = value - per * amount;
            for (int i = 0; i < amount; i++)
            {
                if (i < rem) { l.Add(per + 1); }
                else l.Add(per);
            }
            return l;
        }


        /// <summary>
        /// Given the integer val value, strictly enforces it to be between
        /// min and max
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int sCap(int val, int min, int max)
        {
            // If min > max the result is max, since that check runs last.
            if (val < min) { val = min; }
            if (val > max) { val = max; }
            return val;
        }

        public static byte sConvertToByte(double val)
        {
            if (val < 0) { return 0; }
            if (val > 255) { return 0xff; }
            // Values in range are truncated toward zero, so 12.9 gives 12.
            return (byte)(val);
        }
    }
}
