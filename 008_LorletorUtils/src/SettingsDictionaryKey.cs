/*
 * Dictionary with settings-object keys and plain values. CopyFrom copies keys through
 * Settings.sSafeCopy but assigns values as they are, and Clone builds an instance by reflection
 * and fills it through CopyFrom. Only the keys are reported as sub-settings.
 */
using System;
using System.Collections.Generic;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    public class SettingsDictionaryKey<T1, T2>
        : XDictionary<T1, T2>, ISettingsCollection
        where T1 : class, ISettings
    {
        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsDictionaryKey<T1, T2>;
            if (rhs == null)
                throw new InvalidCastException();

            Clear();

            foreach (var itm in rhs)
                this[Settings.sSafeCopy(itm.Key)] = itm.Value;
        }

        public Object Clone()
        {
            var retVal = New() as SettingsDictionaryKey<T1, T2>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            // Clone depends on the runtime type having a public parameterless constructor.
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsDictionaryKey<T1, T2>;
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
            return Keys;
        }
    }
}
