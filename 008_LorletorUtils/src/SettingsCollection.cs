/*
 * Static helpers for settings collections: sAllEquals treats two nulls as equal and one null as
 * unequal before deferring to the left side's AllEquals, and sCopyRange copies a sequence by
 * wrapping it in a SettingsList and cloning that.
 */
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public static class SettingsCollection
    {
        public static bool sAllEquals(ISettingsCollection lhs, ISettingsCollection rhs)
        {
            // Check nulls
            if (lhs == null && rhs == null)
                return true;
            if (lhs == null && rhs != null ||
                lhs != null && rhs == null)
                return false;

            return lhs.AllEquals(rhs);
        }

        /// <summary>
        /// Returns a copy of the range.
        /// </summary>
        public static IEnumerable<T> sCopyRange<T>(this IEnumerable<T> range) where T : class, ISettings
        {
            var list = new SettingsList<T>(range);
            return list.Clone() as SettingsList<T>;
        }
    }
}
