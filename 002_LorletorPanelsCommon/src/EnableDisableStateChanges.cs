using System;
using System.Collections.Generic;
using System.Linq;
using Lorletor.Utils;
using System.Xml.Serialization;

namespace Lorletor.Panels.Common
{
    /// <summary>
    /// This describes a disable/enable state change that has been successfully reported.
    /// for the device panel network, so that this infomation can be restored.
    /// The device will have been created from scratch, and so has no
    /// knowledge of its disable or enable state.
    /// </summary>
    public class EnableDisableStateChanges : Settings
    {
        public SettingsList<EnableDisableStateChange> Changes { get; set; }
        [XmlAttribute]
        public DateTime Occurence { get; set; }

        public EnableDisableStateChanges()
        {
            Changes = new SettingsList<EnableDisableStateChange>();
            // Defaults to a fixed time rather than the current clock, so freshly built instances
            // compare equal.
            Occurence = new DateTime(2000, 1, 1);
        }

        protected override ISettings xNew()
        {
            return new EnableDisableStateChanges();
        }

        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);
            EnableDisableStateChanges oth = obj as EnableDisableStateChanges;
            if (oth == null) { throw new InvalidCastException(); }
            Changes = sSafeCopy(oth.Changes);
            Occurence = oth.Occurence;
        }

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj)) { return false; }
            EnableDisableStateChanges oth = obj as EnableDisableStateChanges;
            if (oth == null) { return xRetNotEqual(); }
            // As above, && binds tighter than ||, so both the list and the time must match to
            // count as equal.
            return Collections.AllEquals(Changes, oth.Changes)
                && Occurence == oth.Occurence
                || xRetNotEqual();
        }

        protected override int xHashCode()
        {
            int h = base.xHashCode();
            // Mixes the same two fields that xEquals compares.
            h = h ^ Collections.GetHashCode(Changes);
            h = h ^ Occurence.GetHashCode();
            return h;
        }

        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (ISettings setting in base.xEnumerateSubSettings())
                yield return setting;
            // Each change is yielded on its own rather than the list as one sub-setting.
            foreach (ISettings setting in sSafeEnumerate(Changes))
                yield return setting;
        }
    }
}
