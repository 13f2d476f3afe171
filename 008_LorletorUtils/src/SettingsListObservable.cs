/*
 * Observable counterpart of SettingsList. CopyFrom clears the collection and re-adds a
 * Settings.sSafeCopy of each source element, so bound observers see a reset followed by one add
 * per element. Clone builds the empty target by reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lorletor.Utils
{
    public class SettingsListObservable<T> : ObservableCollection<T>, ISettingsCollection where T : class, ISettings
    {
        public SettingsListObservable() : base() { }
        public SettingsListObservable(IEnumerable<T> rhs) : base(rhs) { }

        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsListObservable<T>;
            if (rhs == null)
                throw new InvalidCastException();

            Clear();

            foreach (var itm in rhs)
                Add(Settings.sSafeCopy(itm));
        }

        public Object Clone()
        {
            var retVal = New() as SettingsListObservable<T>;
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
            var rhs = obj as SettingsListObservable<T>;
            if (rhs == null)
                return false;
            // Casting both sides to the non-generic IList selects that overload of
            // Collections.AllEquals.
            return Lorletor.Utils.Collections.AllEquals((System.Collections.IList)this, (System.Collections.IList)rhs);
        }

        public int GetAllHashCodes()
        {
            return Lorletor.Utils.Collections.GetHashCode(this);
        }

        public IEnumerable<ISettings> GetSubSettings()
        {
            // The collection itself serves as its list of sub-settings.
            return this;
        }
    }
}
