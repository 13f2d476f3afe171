/*
 * Wraps a single settings object of type T so it can be stored, copied, compared and hashed like
 * any other settings node, with the wrapped value placed in the tree as its only child.
 */
using System;
using System.Collections.Generic;

namespace Lorletor.Utils
{
    public class SettingsHost<T> : Settings
        where T : class, ISettings
    {
        public T Value { get; set; }

        public SettingsHost()
            : base()
        {
            Value = null;
        }
        public SettingsHost(T value)
            : base()
        {
            Value = value;
        }

        protected override ISettings xNew()
        {
            return new SettingsHost<T>();
        }
        /// <summary>
        /// Throws InvalidCastException when obj is not a SettingsHost&lt;T&gt;. A null Value copies
        /// as null.
        /// </summary>
        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);
            var rhs = obj as SettingsHost<T>;
            if (rhs == null)
                throw new InvalidCastException();
            Value = sSafeCopy(rhs.Value);
        }
        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
                return false;
            var rhs = obj as SettingsHost<T>;
            if (rhs == null)
                return xRetNotEqual();
            // Reference equality covers the case where both values are null. Otherwise the wrapped
            // value's Equals decides.
            if (Value == rhs.Value || Value != null && Value.Equals(rhs.Value))
                return true;
            return xRetNotEqual();
        }
        protected override int xHashCode()
        {
            int ret = base.xHashCode();
            // A null Value contributes 0, leaving the base seed.
            ret = ret ^ sSafeHash(Value);
            return ret;
        }
        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (var b in base.xEnumerateSubSettings())
                yield return b;
            // Yields Value even when it is null, since tree walkers drop null entries.
            yield return Value;
        }
    }
}
