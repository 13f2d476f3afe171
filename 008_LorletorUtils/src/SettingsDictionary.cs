/*
 * Dictionary of plain keys and values that meets ISettingsCollection: CopyFrom assigns keys and
 * values as they are, equality and hashing go to the Collections helpers, and no sub-settings are
 * reported.
 */
using System;
using System.Collections.Generic;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    public class SettingsDictionary<T1, T2> : XDictionary<T1, T2>, ISettingsCollection
    {
        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsDictionary<T1, T2>;
            if (rhs == null)
                throw new InvalidCastException();

            // Existing entries are dropped first, so the result holds exactly the entries of rhs.
            Clear();

            foreach (var itm in rhs)
                this[itm.Key] = itm.Value;
        }

        public Object Clone()
        {
            var retVal = New() as SettingsDictionary<T1, T2>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            // Clone calls this, so a subclass without a public parameterless constructor cannot be
            // cloned.
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsDictionary<T1, T2>;
            if (rhs == null)
                return false;
            return Lorletor.Utils.Collections.AllEquals(this, rhs);
        }

        public int GetAllHashCodes()
        {
            return Lorletor.Utils.Collections.GetHashCode(this);
        }

        public IEnumerable<ISettings> GetSubSettings()
        {
            yield break;
        }
    }
}
