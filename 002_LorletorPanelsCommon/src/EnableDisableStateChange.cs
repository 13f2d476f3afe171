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
    public class EnableDisableStateChange : Settings
    {
        public FlexLocation Location { get; set; }
        [XmlAttribute] public bool Enabled { get; set; }

        public EnableDisableStateChange()
        {
            Location = new FlexLocation();
            // A new record describes an enabled device until told otherwise.
            Enabled = true;
        }

        protected override ISettings xNew()
        {
            return new EnableDisableStateChange();
        }

        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);
            EnableDisableStateChange oth = obj as EnableDisableStateChange;
            if (oth == null) { throw new InvalidCastException(); }
            Location = sSafeCopy(oth.Location);
            Enabled = oth.Enabled;
        }

        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj)) { return false; }
            EnableDisableStateChange oth = obj as EnableDisableStateChange;
            if (oth == null) { return xRetNotEqual(); }
            // && binds tighter than ||, so xRetNotEqual runs only when the location or the flag
            // differs.
            return Object.Equals(Location, oth.Location) &&
                this.Enabled == oth.Enabled ||
                xRetNotEqual();
        }

        protected override int xHashCode()
        {
            int h = base.xHashCode();
            // Hashes only the fields xEquals compares, so equal records hash alike.
            h = h ^ sSafeHash(Location);
            h = h ^ BoolEx.sGetCombinedHashCode(Enabled);
            return h;
        }

        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (ISettings setting in base.xEnumerateSubSettings())
                yield return setting;
            // Location is yielded so the enumeration reaches it along with the base sub-settings.
            yield return Location;
        }
    }
}
