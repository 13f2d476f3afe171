/*
 * Packs the flags into bits, with index j setting bit j, and hashes the result. For example,
 * true,false,true gives 5.
 */
namespace Lorletor.Utils
{
    public static class BoolEx
    {
        public static int sGetCombinedHashCode(params bool[] bools)
        {
            long hash = 0;
            long shift = 1;
            for (int j = 0; j < bools.Length; j++)
            {
                if (bools[j])
                    hash += (shift << j);
            }
            return hash.GetHashCode();
        }
    }
}
