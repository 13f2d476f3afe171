/*
 * List for elements that are not settings objects. CopyFrom adds each element as it is, so value
 * types are copied and reference types shared, and Clone uses a reflection-built instance. No
 * sub-settings are reported.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public class SettingsStructList<T> : List<T>, ISettingsCollection
    {
        public SettingsStructList() : base() { }
        public SettingsStructList(Int32 capacity) : base(capacity) { }
        public SettingsStructList(IEnumerable<T> rhs) : base(rhs) { }

        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsStructList<T>;
            if (rhs == null)
                throw new InvalidCastException();

            Clear();

            // No sSafeCopy here, since T carries no ISettings constraint.
            foreach (var itm in rhs)
                Add(itm);
        }

        public Object Clone()
        {
            var retVal = New() as SettingsStructList<T>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            // Requires a public parameterless constructor on the runtime type.
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsStructList<T>;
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
