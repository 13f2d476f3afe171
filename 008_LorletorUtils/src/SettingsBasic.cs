/*
 * Base for settings objects that check themselves after loading: PostLoadProcessing throws
 * Exception_InvalidProperty if any ReqProps value or SubSettings child is null and recurses into
 * each child. Both lists are empty here, so the base check always passes.
 */
using System;
using Resources = Lorletor.Utils.Properties.Resources;
using System.Collections.Generic;

namespace Lorletor.Utils
{

    public class SettingsBasic
    {
        public virtual IEnumerable<SettingsBasic> SubSettings() { yield break; }
        public virtual IEnumerable<Object> ReqProps() { yield break; }

        public virtual void PostLoadProcessing()
        {
            foreach (var itm in ReqProps())
                if (itm == null)
                    throw new Exception_InvalidProperty();
            foreach (var itm in SubSettings())
            {
                if (itm == null)
                    throw new Exception_InvalidProperty();
                itm.PostLoadProcessing();
            }
        }
    }
}
