/*
 * Dictionary whose keys and values are both settings objects. CopyFrom copies each key and value
 * through Settings.sSafeCopy, and Clone builds an empty instance by reflection and fills it with
 * CopyFrom. GetSubSettings exposes every key and value so they can be walked as nested settings.
 */
using System;
using System.Collections.Generic;
using Resources = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    public sealed class SettingsDictionaryBoth<T1, T2>
        : XDictionary<T1, T2>, ISettingsCollection
        where T1 : class, ISettings
        where T2 : class, ISettings
    {
        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsDictionaryBoth<T1, T2>;
            if (rhs == null)
                throw new InvalidCastException();

            Clear();

            foreach (var itm in rhs)
                this[Settings.sSafeCopy(itm.Key)] = Settings.sSafeCopy(itm.Value);
        }

        public Object Clone()
        {
            var retVal = New() as SettingsDictionaryBoth<T1, T2>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            // Relies on the runtime type's public parameterless constructor.
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsDictionaryBoth<T1, T2>;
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
            // Yields the key and then the value for each entry, so n entries give 2n items.
            foreach (var kvp in this)
            {
                yield return kvp.Key;
                yield return kvp.Value;
            }
        }
    }
}
