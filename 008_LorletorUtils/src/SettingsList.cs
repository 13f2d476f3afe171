/*
 * List of settings objects that copies deeply. CopyFrom clears the list and adds a
 * Settings.sSafeCopy of each source element, and Clone pairs that with a reflection-built empty
 * instance. The list itself is returned as its sub-settings.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public class SettingsList<T> : List<T>, ISettingsCollection where T : class, ISettings
    {
        public SettingsList() : base() { }
        public SettingsList(Int32 capacity) : base(capacity) { }
        /// <summary>
        /// Takes the elements as given without copying; sCopyRange relies on Clone afterwards to
        /// make the copy.
        /// </summary>
        public SettingsList(IEnumerable<T> rhs) : base(rhs) { }

        public void CopyFrom(Object obj)
        {
            var rhs = obj as SettingsList<T>;
            if (rhs == null)
                throw new InvalidCastException();

            Clear();

            foreach (var itm in rhs)
                Add(Settings.sSafeCopy(itm));
        }

        public Object Clone()
        {
            var retVal = New() as SettingsList<T>;
            retVal.CopyFrom(this);
            return retVal;
        }

        public Object New()
        {
            // Requires a public parameterless constructor on the runtime type, which subclasses
            // need to keep.
            return GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
        }

        public Boolean AllEquals(ISettingsCollection obj)
        {
            var rhs = obj as SettingsList<T>;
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
            return this;
        }
    }
}
