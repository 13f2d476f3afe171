/*
 * Yields each value of the given enum type, boxed, as a lazy IEnumerable<object>.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public static class EnumEx
    {
        public static IEnumerable<object> sGetValues(Type type)
        {
            foreach (var v in Enum.GetValues(type))
                yield return v;
        }
    }
}
