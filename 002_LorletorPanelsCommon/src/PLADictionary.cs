/*
 * Stores values of type T keyed by panel, loop and address numbers, held as three nested sorted
 * dictionaries so that each level enumerates in ascending key order. Set and Get create the panel
 * and loop levels when they are missing, while TryGet only reads. Remove drops a loop or a panel
 * once it holds nothing.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorletor.Utils;

namespace Lorletor.Panels.Common
{
    public class PLADictionary< T >
    {
        private SortedDictionary<int, Panel> mPanels = new SortedDictionary<int, Panel>();

        public PLADictionary() { }

        public class Panel : SortedDictionary<int, Loop>
        {
            public Panel() { }
        }

        public class Loop : SortedDictionary<int, T>
        {
            public Loop() { }
        }

        public T Get(int panel, int loop, int address)
        {
            Panel pan;
            if (!mPanels.TryGetValue(panel, out pan))
            {
                mPanels[panel] = pan = new Panel();
            }
            Loop lp;
            if (!pan.TryGetValue(loop, out lp))
            {
                pan[loop] = lp = new Loop();
            }
            // The SortedDictionary indexer throws KeyNotFoundException when the address is absent,
            // even though the panel and loop levels above it may have just been created; use
            // TryGet to probe.
            return lp[address];
        }

        public bool TryGet(int panel, int loop, int address, out T val)
        {
            val = default(T);
            Panel pan;
            if (!mPanels.TryGetValue(panel, out pan)) { return false; }
            Loop lp;
            if (!pan.TryGetValue(loop, out lp)) { return false; }
            return lp.TryGetValue(address, out val);
        }

        public void Set(int panel, int loop, int address, T val)
        {
            Panel pan;
            if (!mPanels.TryGetValue(panel, out pan))
            {
                mPanels[panel] = pan = new Panel();
            }
            Loop lp;
            if (!pan.TryGetValue(loop, out lp))
            {
                pan[loop] = lp = new Loop();
            }
            lp[address] = val;
        }

        public void Remove(int panel, int loop, int address)
        {
            Panel pan;
            if (!mPanels.TryGetValue(panel, out pan)) { return; }
            Loop lp;
            if (!pan.TryGetValue(loop, out lp)) { return; }
            lp.Remove(address);
            // Pruning works bottom-up: removing the last address empties the loop, which is
            // dropped, and if that was the panel's last loop the panel is dropped too.
            if (lp.Count == 0) { pan.Remove(loop); }
            if (pan.Count == 0) { mPanels.Remove(panel); }
        }
    }
}
