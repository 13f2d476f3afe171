/*
 * Observable list for elements that are not settings objects. CopyFrom clears it and re-adds each
 * element as it is, Clone uses a reflection-built instance, and equality goes through the generic
 * Collections.AllEquals. No sub-settings are reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lorletor.Utils
{
    public class SettingsStructListObservable<T> : ObservableCollection<T>, ISettingsCollection
    {
        public SettingsStructListObservable() : base() { }
        public SettingsStructListObservable(IEnumerable<T> rhs) : base(rhs) { }

        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsStructListObservable<T>;
            if (rhs == null)
                throw new InvalidCastException();

            // Observers see a reset here, then one add event per element below.
            Clear();

            foreach (var itm in rhs)
                Add(itm);
        }

        public Object Clone()
        {
            var retVal = New() as SettingsStructListObservable<T>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsStructListObservable<T>;
            if (rhs == null)
                return false;
            // Explicit casts to IEnumerable<T> pick the generic AllEquals overload.
            return Lorletor.Utils.Collections.AllEquals<T>((IEnumerable<T>)this, (IEnumerable<T>)rhs);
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
