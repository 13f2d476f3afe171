/*
 * Holds the live status tree of a panel network and keeps it consistent across queries, resets and
 * copies. A Network owns Panels and Zones. A Panel owns Loops (of Devices), Zones, UGAZAs (down to
 * UGABoard, UGALine and UGASounder), Boards and CMSIBoards (of CMSIZS). Each node with children
 * overrides the same members: FindItemsWithStates yields itself and then recurses, ResetAllStates
 * resets itself and its children, and CalculateCombinedSigState folds its own SignificantState
 * with its children's results. A Zone instead reads the stored states of devices it looks up by
 * zone number, so devices on loops must be computed before zones. The x-prefixed overrides always
 * run the base version first and then handle the subclass's own lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Lorletor.Utils;

namespace Lorletor.Panels.Common
{
    /// <summary>
    /// Adds location, type and display text on top of the state handling in NetworkStateItem, and
    /// ranks how specific the location is so that items can be compared by depth.
    /// </summary>
    public abstract class NetworkItem : NetworkStateItem
    {

        /// <summary>
        /// Serialized as a child element, since it has no XmlAttribute; it is also exposed to the
        /// settings machinery through xEnumerateSubSettings.
        /// </summary>
        public FlexLocation Location { get; set; }

        /// <summary>
        /// TypeText and TypeID are serialized as XML attributes, as is Text below.
        /// </summary>
        [XmlAttribute]
        public String TypeText { get; set; }
        [XmlAttribute]
        public int TypeID { get; set; }

        [XmlAttribute]
        public String Text { get; set; }

        /// <summary>
        /// Rank written by Compile, where higher means a more specific location: 60 for a device,
        /// 10 for anything unclassified and 0 when Location is null. It has no XmlAttribute.
        /// </summary>
        public int LocationSpecificLevel { get; set; }

        /// <summary>
        /// Starts with an empty FlexLocation rather than null, so Compile reaches the ranking
        /// tests, and with empty strings, so Text and TypeText are never null by default.
        /// </summary>
        public NetworkItem()
            :base()
        {
            Location = new FlexLocation();

            TypeID = 0;
            TypeText = String.Empty;
            Text = String.Empty;

            LocationSpecificLevel = 0;
        }


        /// <summary>
        /// Base case of the recursive search: a leaf yields only itself, at most once, even when
        /// several of its States match. Container subclasses call this first, so a parent always
        /// comes before its descendants. The result is lazy and reads the states only as it is
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
        {
            if (States.Any(r => r.State == state))
                yield return this;
        }

        /// <summary>
        /// Must run after Location is set; otherwise LocationSpecificLevel keeps its previous
        /// value, which is 0 from the constructor.
        /// </summary>
        public override void Compile()
        {
            base.Compile();

            // The first test that matches wins, so the order matters. For example, a location for
            // which both IsADevice and IsALoop are true gets 60, not 50. The values fall as the
            // tests widen from a device down to a zone, and anything that matches none of them
            // gets 10.
            if (Location == null)
                LocationSpecificLevel = 0;
            else if (Location.IsADevice)
                LocationSpecificLevel = 60;
            else if (Location.IsALoop)
                LocationSpecificLevel = 50;
            else if (Location.IsAPanelBoardLineDevice)
                LocationSpecificLevel = 49;
            else if (Location.IsAPanelBoardLine)
                LocationSpecificLevel = 48;
            else if (Location.IsAPanelBoardChannel)
                LocationSpecificLevel = 46;
            else if (Location.IsAPanelBoard)
                LocationSpecificLevel = 44;
            else if (Location.IsAPanelChannel)
                LocationSpecificLevel = 42;
            else if (Location.IsAPanel)
                LocationSpecificLevel = 40;
            else if (Location.IsAPanelZone)
                LocationSpecificLevel = 30;
            else if (Location.IsAPanelZA)
                LocationSpecificLevel = 25;
            else if (Location.IsAPanelZS)
                LocationSpecificLevel = 23;
            else if (Location.IsAZone)
                LocationSpecificLevel = 20;
            else
                LocationSpecificLevel = 10;
        }

        /// <summary>
        /// Copies only the volatile status part: base state information plus Text. Location, type
        /// and level are left alone, unlike xCopyFrom.
        /// </summary>
        public override void CopyStatusInfoOnly(NetworkItem obj)
        {
            base.CopyStatusInfoOnly(obj);

            // The parameter is already typed as NetworkItem, so this only guards against null. The
            // base call above runs before this check.
            NetworkItem item = obj;
            if (item == null)
                return;

            // Text is treated as status here, so a status refresh can change the label shown for
            // an item.
            Text = item.Text;
        }

        /// <summary>
        /// Part of the copy pipeline. It throws InvalidCastException when the source is not a
        /// NetworkItem, so subclasses can rely on the cast after calling base.
        /// </summary>
        protected override void xCopyFrom(object obj)
        {
            base.xCopyFrom(obj);

            // Each subclass repeats this pattern with its own type, so copying a Panel from a Loop
            // fails at the Panel level after the base fields have already been assigned.
            NetworkItem item = obj as NetworkItem;
            if (item == null)
                throw new InvalidCastException();

            // Location goes through Settings.sSafeCopy, while the strings and ints below are
            // assigned directly.
            Location = Settings.sSafeCopy(item.Location);
            TypeText = item.TypeText;
            TypeID = item.TypeID;
            Text = item.Text;
            LocationSpecificLevel = item.LocationSpecificLevel;
        }

        /// <summary>
        /// Equal only when the base matches and all five fields match. When the field comparison
        /// fails, the result comes from xRetNotEqual rather than a literal false.
        /// </summary>
        protected override bool xEquals(object obj)
        {
            if (!base.xEquals(obj))
                return false;

            // A non-NetworkItem that passes the base check still ends in xRetNotEqual, the same
            // path as a field mismatch.
            NetworkItem item = obj as NetworkItem;
            if (item == null)
                return xRetNotEqual();

            // Uses Object.Equals so that two null Locations or Texts count as equal. xRetNotEqual
            // is evaluated only when the grouped comparison is false.
            return (Object.Equals(Location, item.Location) &&
                Object.Equals(TypeText, item.TypeText) &&
                TypeID == item.TypeID &&
                Object.Equals(Text, item.Text) &&
                LocationSpecificLevel == item.LocationSpecificLevel) ||
                xRetNotEqual();
        }

        /// <summary>
        /// XORs the base hash with the hash of each field that xEquals compares, so equal items
        /// produce equal hashes. sSafeHash is used for the reference-typed fields.
        /// </summary>
        protected override int xHashCode()
        {
            int result = base.xHashCode();
            result ^= Settings.sSafeHash(Location);
            result ^= Settings.sSafeHash(TypeText);
            result ^= TypeID.GetHashCode();
            result ^= Settings.sSafeHash(Text);
            result ^= LocationSpecificLevel.GetHashCode();
            return result;
        }

        /// <summary>
        /// Exposes Location as a child setting after the base's children. Subclasses append their
        /// own lists after this, so the order is base items, then Location, then lists.
        /// </summary>
        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (var e in base.xEnumerateSubSettings())
                yield return e;

            yield return Location;
        }






        /// <summary>
        /// A plain leaf with no children. Its reset touches only its own state.
        /// </summary>
        public class Misc : NetworkItem
        {

            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);
            }

            protected override ISettings xNew()
            {
                return new NetworkItem.Misc();
            }
        }
        /// <summary>
        /// A leaf whose default Text comes from a localized resource string rather than being
        /// empty.
        /// </summary>
        public class Unknown : NetworkItem
        {

            public Unknown():base()
            {
                // Runs after the base constructor has set Text to String.Empty, so this replaces
                // that default.
                Text = Properties.Resources.UnknownNetworkStatusDevice;
            }

            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);
            }

            protected override ISettings xNew()
            {
                return new NetworkItem.Misc();
            }
        }
        /// <summary>
        /// The root of the status tree. Zones use xFindParent&lt;Network&gt; to locate it when they
        /// look up their devices.
        /// </summary>
        public class Network : NetworkItem
        {

            public SettingsList<Panel> Panels { get; set; }
            public SettingsList<Zone> Zones { get; set; }

            public Network() :
                base()
            {

                Panels = new SettingsList<Panel>();
                Zones = new SettingsList<Zone>();
               
            }




            /// <summary>
            /// Depth-first and lazy: the network itself first, then each panel's whole subtree,
            /// then the network-level zones, in list order.
            /// </summary>
            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;
                    
                // Panel subtrees come before network zones, so a matching device under a panel is
                // yielded before a zone in that network that also matches.
                foreach (var p in Panels)
                    foreach (var item in p.FindItemsWithStates(state)) yield return item;

                foreach (var z in Zones)
                    foreach (var item in z.FindItemsWithStates(state)) yield return item;

           
            }


            /// <summary>
            /// Resets this node and then every descendant through the subclasses' own overrides.
            /// Zone resets leave their cached device list in place.
            /// </summary>
            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);


                foreach (var im in Panels)
                    im.ResetAllStates(now);

                foreach (var z in Zones)
                    z.ResetAllStates(now);

            }

            /// <summary>
            /// Folds the network's own state with each child's freshly computed combined state, two
            /// at a time through sDetermineMostSignificant.
            /// </summary>
            public override ActiveState CalculateCombinedSigState()
            {
                // The fold starts from this node's own SignificantState, so with no panels and no
                // zones the result is just that state.
                ActiveState result = SignificantState;

                foreach (var im in Panels)
                    result = ActiveState.sDetermineMostSignificant(result, im.CalculateCombinedSigState());

                foreach (var z in Zones)
                    result = ActiveState.sDetermineMostSignificant(result, z.CalculateCombinedSigState());

                // Stores and returns a clone of the fold's result rather than the object the fold
                // returned.
                return CombinedSignificantState = (result.Clone() as ActiveState);

            }



            protected override ISettings xNew()
            {
                return new NetworkItem.Network();
            }

            /// <summary>
            /// The base copies Location and the fields; this then replaces both lists with copies
            /// from the source. The source must be a Network, or InvalidCastException is thrown.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Network item = obj as Network;
                if (item == null)
                    throw new InvalidCastException();

                // Replaces the lists rather than merging into them, so any panels this instance
                // held before the copy are dropped.
                Panels = Settings.sSafeCopy(item.Panels);
                Zones = Settings.sSafeCopy(item.Zones);
            }

            /// <summary>
            /// Adds list equality to the base check. Collections.AllEquals compares the panel and
            /// zone lists of both sides.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Network item = obj as Network;
                if (item == null)
                    return xRetNotEqual();




                // Both lists must match; a mismatch in either falls through to xRetNotEqual.
                return (Collections.AllEquals(Panels, item.Panels) &&
                    Collections.AllEquals(Zones, item.Zones)) ||
                    xRetNotEqual();
            }

            /// <summary>
            /// Folds each list's hash into the running result by reference, in the same order used
            /// for equality.
            /// </summary>
            protected override int xHashCode()
            {
                int result = base.xHashCode();
                // Collections.GetHashCode with a ref argument updates result in place and returns
                // nothing that is used here.
                Collections.GetHashCode(Panels, ref result);
                Collections.GetHashCode(Zones, ref result);
                return result;
            }

            /// <summary>
            /// Yields base children and Location, then every panel and zone. sSafeEnumerate wraps
            /// each list before it is looped over.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                // Only direct children are yielded; nested loops and devices come from each
                // child's own xEnumerateSubSettings.
                foreach (var p in sSafeEnumerate(Panels))
                    yield return p;

                foreach (var p in sSafeEnumerate(Zones))
                    yield return p;
            }
        }
        /// <summary>
        /// Groups five child lists under one panel. Every traversal visits them in the same fixed
        /// order: Loops, Zones, UGAZAs, Boards, CMSIs.
        /// </summary>
        public class Panel : NetworkItem
        {
            public SettingsList<Loop> Loops { get; set; }
            public SettingsList<Zone> Zones { get; set; }
            public SettingsList<UGAZA> UGAZAs { get; set; }
            public SettingsList<Board> Boards { get; set; }
            public SettingsList<CMSIBoard> CMSIs { get; set; }


            /// <summary>
            /// Starts with all five lists empty, so the traversals work without null checks on a
            /// new instance.
            /// </summary>
            public Panel()
                : base()
            {
                Loops = new SettingsList<Loop>();
                Zones = new SettingsList<Zone>();
                UGAZAs = new SettingsList<UGAZA>();

                Boards = new SettingsList<Board>();

                CMSIs = new SettingsList<CMSIBoard>();

            }







            /// <summary>
            /// Yields the panel itself if it matches, then walks each child list in full before
            /// moving to the next, so all matching loop devices come before any zone.
            /// </summary>
            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;

                foreach (var p in Loops)
                    foreach (var item in p.FindItemsWithStates(state)) yield return item;

                foreach (var z in Zones)
                    foreach (var item in z.FindItemsWithStates(state)) yield return item;

                foreach (var u in UGAZAs)
                    foreach (var item in u.FindItemsWithStates(state)) yield return item;

                foreach (var b in Boards)
                    foreach (var item in b.FindItemsWithStates(state)) yield return item;

                foreach (var c in CMSIs)
                    foreach (var item in c.FindItemsWithStates(state)) yield return item;

              
            }





            /// <summary>
            /// Resets every child list in the same order as the search; Zone and Board resets touch
            /// only the item itself.
            /// </summary>
            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var l in Loops)
                    l.ResetAllStates(now);

                foreach (var z in Zones)
                    z.ResetAllStates(now);

                foreach (var u in UGAZAs)
                    u.ResetAllStates(now);

                foreach (var b in Boards)
                    b.ResetAllStates(now);

                foreach (var c in CMSIs)
                    c.ResetAllStates(now);


            }

            /// <summary>
            /// Loops are folded before Zones. A Zone's calculation reads CombinedSignificantState
            /// from devices on loops, so this order means those devices have already been
            /// recomputed in this pass.
            /// </summary>
            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                // Each loop call recomputes and stores the loop's own combined state, including
                // its devices', before it is folded in.
                foreach (var l in Loops)
                    result = ActiveState.sDetermineMostSignificant(result, l.CalculateCombinedSigState());

                foreach (var z in Zones)
                    result = ActiveState.sDetermineMostSignificant(result, z.CalculateCombinedSigState());

                foreach (var u in UGAZAs)
                    result = ActiveState.sDetermineMostSignificant(result, u.CalculateCombinedSigState());

                foreach (var b in Boards)
                    result = ActiveState.sDetermineMostSignificant(result, b.CalculateCombinedSigState());

                foreach (var c in CMSIs)
                    result = ActiveState.sDetermineMostSignificant(result, c.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }

            /// <summary>
            /// Returns devices from every loop of this panel whose location lies on the given zone.
            /// Devices found only under UGAZA or CMSI items are not searched.
            /// </summary>
            public IEnumerable<Device> FindDevicesOnZone(int zoneNumber)
            {
                // Each device is tested against its own NetworkAddress together with the zone
                // number passed in. The result is lazy, so later changes to Loops show up in later
                // enumerations.
                foreach (var l in Loops)
                    foreach (var d in l.Devices.Where(r => r.Location.IsOnZone(r.Location.NetworkAddress,zoneNumber)))
                        yield return d;
            }



            protected override ISettings xNew()
            {
                return new NetworkItem.Panel();
            }

            /// <summary>
            /// Copies all five lists from the source after the base fields. Each list is replaced,
            /// not merged.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Panel item = obj as Panel;
                if (item == null)
                    throw new InvalidCastException();

                Loops = Settings.sSafeCopy(item.Loops);
                Zones = Settings.sSafeCopy(item.Zones);
                UGAZAs = Settings.sSafeCopy(item.UGAZAs);
                Boards = Settings.sSafeCopy(item.Boards);
                CMSIs = Settings.sSafeCopy(item.CMSIs);






            }

            /// <summary>
            /// Panels are equal only when all five lists match as well as the base fields.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Panel item = obj as Panel;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(Loops, item.Loops) &&
                    Collections.AllEquals(Zones, item.Zones) &&
                    Collections.AllEquals(UGAZAs, item.UGAZAs) &&
                    Collections.AllEquals(Boards, item.Boards) &&
                    Collections.AllEquals(CMSIs, item.CMSIs)
                    ) ||
                    xRetNotEqual();
            }

            /// <summary>
            /// Hashes the five lists in the same order xEquals compares them.
            /// </summary>
            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(Loops, ref result);
                Collections.GetHashCode(Zones, ref result);
                Collections.GetHashCode(UGAZAs, ref result);
                Collections.GetHashCode(Boards, ref result);
                Collections.GetHashCode(CMSIs, ref result);
                return result;
            }

            /// <summary>
            /// Yields base children, then each of the five lists in the fixed order used elsewhere.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var l in sSafeEnumerate(Loops))
                    yield return l;

                foreach (var z in sSafeEnumerate(Zones))
                    yield return z;

                foreach (var u in sSafeEnumerate(UGAZAs))
                    yield return u;

                foreach (var b in sSafeEnumerate(Boards))
                    yield return b;

                foreach (var c in sSafeEnumerate(CMSIs))
                    yield return c;
            }

    
      
        }
        /// <summary>
        /// Owns the devices that Panel.FindDevicesOnZone and Zone lookups scan.
        /// </summary>
        public class Loop : NetworkItem
        {
            public SettingsList<Device> Devices { get; set; }

            public Loop()
                : base()
            {
                Devices = new SettingsList<Device>();
            }





            /// <summary>
            /// Yields the loop if it matches, then any matching device, in list order.
            /// </summary>
            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;

                foreach (var d in Devices)
                    foreach (var item in d.FindItemsWithStates(state)) yield return item;

            }



            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var d in Devices)
                    d.ResetAllStates(now);

            }

            /// <summary>
            /// Folds the loop's own state with each device's result from CalculateCombinedSigState,
            /// which leaves each device's CombinedSignificantState set for Zone to read afterwards.
            /// </summary>
            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                foreach (var d in Devices)
                    result = ActiveState.sDetermineMostSignificant(result, d.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }

            protected override ISettings xNew()
            {
                return new NetworkItem.Loop();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Loop item = obj as Loop;
                if (item == null)
                    throw new InvalidCastException();

                Devices = Settings.sSafeCopy(item.Devices);



            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Loop item = obj as Loop;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(Devices, item.Devices)
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(Devices, ref result);
                return result;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var d in sSafeEnumerate(Devices))
                    yield return d;


            }
        }
        /// <summary>
        /// A leaf that also keeps numbered integer values taken from log events, keyed from 0.
        /// </summary>
        public class Device : NetworkItem
        {
            /// <summary>
            /// The keys are zero-based: the value for pair index 1 is stored under 0.
            /// </summary>
            public SettingsDictionary<int,int> Values { get; set; }

            



            public Device()
                : base()
            {
 
                Values = new SettingsDictionary<int,int>();
            }

            /// <summary>
            /// After the base state update, reads numbered entries from the log event until the
            /// first missing one. Example: entries 1="12", 2="abc" and 3 absent give Values[0]=12,
            /// remove key 1 and stop at index 3.
            /// </summary>
            public override void AdjustState(NetworkLog.Event log)
            {
                base.AdjustState(log);
                // The pair numbers passed to sCreateAVName start at 1.
                int index = 1;
                while (true)
                {
                    // The key name comes from NetworkLog.ExtraData.sCreateAVName, so the naming
                    // scheme lives there and not here.
                    var key = NetworkLog.ExtraData.sCreateAVName(index);
                    var result = log[key];

                    
                    // The first missing entry ends the scan, so numbering must be contiguous; a
                    // gap hides every later pair.
                    if (result == null)
                        return;

                    // value
                   

                    if (!String.IsNullOrEmpty(result as String))
                    {
                        // Empty strings and non-string values are skipped, leaving any earlier
                        // value for that key unchanged.
                        try
                        {
                            // The indexer adds or overwrites, so repeating an index in later
                            // events replaces the earlier value.
                            Values[index-1] = Convert.ToInt32(result);
                        }
                        catch
                        {
                            // A value that fails to convert, for example "abc" or one outside the
                            // int range, removes the old value instead of keeping a stale one.
                            Values.Remove(index-1);
                        }
                    }

                    // next pair?
                    index++;
                }
            }


            /// <summary>
            /// Clears the stored values as well as the state, so a reset device reports no readings
            /// until the next AdjustState.
            /// </summary>
            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                Values.Clear();


            }

            /// <summary>
            /// Copies Values along with the base status (state and Text) when the source is a
            /// Device; for any other source, only the base part is copied.
            /// </summary>
            public override void CopyStatusInfoOnly(NetworkItem obj)
            {
                base.CopyStatusInfoOnly(obj);
                Device item = obj as Device;

                if (item == null)
                {
                    return;
                }


                // Replaces the dictionary with a copy through sSafeCopyDictionary instead of
                // merging into it.
                Values = Settings.sSafeCopyDictionary(item.Values);

            

                

            }

            protected override ISettings xNew()
            {
                return new NetworkItem.Device();
            }

            /// <summary>
            /// A full copy also carries Values, which is the same dictionary handling as the
            /// status-only copy.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Device item = obj as Device;
                if (item == null)
                    throw new InvalidCastException();

                Values = Settings.sSafeCopyDictionary(item.Values);
            





            }

            /// <summary>
            /// Adds dictionary equality through Collections.AllEquals to the base comparison.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Device item = obj as Device;
                if (item == null)
                    return xRetNotEqual();

                return (Collections.AllEquals(Values, item.Values)
                    ) ||
                    xRetNotEqual();



            }

            /// <summary>
            /// Uses the Collections.GetHashCode overload that returns a value and XORs it in,
            /// unlike the ref overload used for the lists.
            /// </summary>
            protected override int xHashCode()
            {
                int result = base.xHashCode();
                // Values is compared in xEquals, so it is folded into the hash as well.
                result ^= Collections.GetHashCode(Values);
                return result;
            }
        }
        /// <summary>
        /// Holds no children. Its combined state is drawn from devices on loops whose location
        /// matches its ZoneNumber, found by searching upward and then across loops.
        /// </summary>
        public class Zone : NetworkItem
        {
            /// <summary>
            /// Lazily filled cache of matching devices. It is null until the first lookup after
            /// construction or Compile, and it is not copied, compared or hashed.
            /// </summary>
            private Device[] mAssociatedDevices;


            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);
            }

            /// <summary>
            /// Fills the cache if needed, then folds in each matching device's stored
            /// CombinedSignificantState without recalculating it. The result therefore depends on
            /// devices having been computed earlier in the same pass.
            /// </summary>
            public override ActiveState CalculateCombinedSigState()
            {
                // Can throw when no Network ancestor is found, for example before the tree is
                // linked up.
                xFindAssociatedDevicesIfReq();
                ActiveState result = SignificantState;

                // Reads the property rather than calling CalculateCombinedSigState, so an
                // out-of-date device state is used as it stands.
                foreach (var d in mAssociatedDevices)
                    result = ActiveState.sDetermineMostSignificant(result, d.CombinedSignificantState);

                // With no matching devices, the combined state is a clone of the zone's own
                // SignificantState.
                return CombinedSignificantState = (result.Clone() as ActiveState);

            }




            /// <summary>
            /// Besides ranking the location, clears the device cache so the next calculation
            /// searches the current tree again.
            /// </summary>
            public override void Compile()
            {
                base.Compile();

                // Needed whenever loops, devices or this zone's number change; without it the
                // cache keeps the old device set.
                mAssociatedDevices = null;
            }
            /// <summary>
            /// Fills mAssociatedDevices at most once per Compile. An empty result is cached as an
            /// empty array, so it also is not searched again.
            /// </summary>
            protected void xFindAssociatedDevicesIfReq()
            {
                // A non-null cache, even an empty one, skips the search.
                if (mAssociatedDevices != null)
                    return;

                var oFoundDevices = new List<Device>();

                // Both lookups run every time the cache is filled; only the Network result is
                // required.
                var oNetwork = xFindParent<Network>();
                var oPanel = xFindParent<Panel>();


                // The search needs the network's panel list when the zone has no Panel ancestor,
                // and it does not go ahead without a network in any case.
                if (oNetwork == null)
                    throw new Exception("Unable to find network for zone in network status - compiled?");


      
                // A zone under a panel searches only that panel's loops; a network-level zone
                // searches every panel in the network.
                Panel[] oPanels = oPanel != null ? new[]{oPanel} : oNetwork.Panels.ToArray(); // only search for parent panel, if not just search all
         
       
                // A device matches when its own location, checked against its own NetworkAddress,
                // is on this zone's ZoneNumber.
                foreach (var p in oPanels)
                    foreach (var l in p.Loops)
                        oFoundDevices.AddRange(l.Devices.Where(r => r.Location.IsOnZone(r.Location.NetworkAddress,Location.ZoneNumber)));
                

            
            



                // Takes a snapshot as an array, so later edits to Loops or Devices are not seen
                // until Compile clears it.
                mAssociatedDevices = oFoundDevices.ToArray();
            }



            protected override ISettings xNew()
            {
                return new NetworkItem.Zone();
            }

            /// <summary>
            /// Only checks the type after the base copy; the zone has no fields of its own to copy,
            /// and the cache stays as it was.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Zone item = obj as Zone;
                if (item == null)
                    throw new InvalidCastException();


            }

            /// <summary>
            /// Equality rests on the base fields and the type check alone; the cache takes no part
            /// in it.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Zone item = obj as Zone;
                if (item == null)
                    return xRetNotEqual();




                // Always true here, so the xRetNotEqual branch is never reached from this line.
                return   ( true) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                return result;
            }
        }


        /// <summary>
        /// A container of UGABoards under a Panel, handled in the same way as the other container
        /// nodes.
        /// </summary>
        public class UGAZA:NetworkItem
        {
            public SettingsList<UGABoard> Boards { get; set; }


            public UGAZA()
                : base()
            {
                Boards = new SettingsList<UGABoard>();
            }




            /// <summary>
            /// Yields the UGAZA itself, then matches from each board's lines and sounders,
            /// depth-first.
            /// </summary>
            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) 
                    yield return item;

                foreach (var b in Boards)
                    foreach (var item in b.FindItemsWithStates(state)) 
                        yield return item;

            }


            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var b in Boards)
                    b.ResetAllStates(now);


            }

            /// <summary>
            /// Folds each board's freshly recomputed combined state into this item's own state.
            /// </summary>
            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                foreach (var b in Boards)
                    result = ActiveState.sDetermineMostSignificant(result, b.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }




            protected override ISettings xNew()
            {
                return new NetworkItem.UGAZA();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                UGAZA item = obj as UGAZA;
                if (item == null)
                    throw new InvalidCastException();

                Boards = Settings.sSafeCopy(item.Boards);


            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                UGAZA item = obj as UGAZA;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(Boards, item.Boards)
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(Boards, ref result);
                return result;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var b in sSafeEnumerate(Boards))
                    yield return b;


            }
        }

        /// <summary>
        /// Sits between a UGAZA and its lines; every traversal recurses into Lines.
        /// </summary>
        public class UGABoard : NetworkItem
        {
            public SettingsList<UGALine> Lines { get; set; }


            public UGABoard()
                : base()
            {
                Lines = new SettingsList<UGALine>();
            }



            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;

                foreach (var l in Lines)
                    foreach (var item in l.FindItemsWithStates(state)) yield return item;

            }


            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var l in Lines)
                    l.ResetAllStates(now);


            }

            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                foreach (var l in Lines)
                    result = ActiveState.sDetermineMostSignificant(result, l.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }




            protected override ISettings xNew()
            {
                return new NetworkItem.UGABoard();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                UGABoard item = obj as UGABoard;
                if (item == null)
                    throw new InvalidCastException();

                Lines = Settings.sSafeCopy(item.Lines);


            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                UGABoard item = obj as UGABoard;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(Lines, item.Lines)
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(Lines, ref result);
                return result;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var l in sSafeEnumerate(Lines))
                    yield return l;


            }
        }
        /// <summary>
        /// Holds sounders, the leaves of the UGAZA branch.
        /// </summary>
        public class UGALine : NetworkItem
        {
            public SettingsList<UGASounder> Sounders { get; set; }


            public UGALine()
                : base()
            {
                Sounders = new SettingsList<UGASounder>();
            }



            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;

                foreach (var s in Sounders)
                    foreach (var item in s.FindItemsWithStates(state)) yield return item;

            }


            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var s in Sounders)
                    s.ResetAllStates(now);


            }

            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                foreach (var s in Sounders)
                    result = ActiveState.sDetermineMostSignificant(result, s.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }




            protected override ISettings xNew()
            {
                return new NetworkItem.UGALine();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                UGALine item = obj as UGALine;
                if (item == null)
                    throw new InvalidCastException();

                Sounders = Settings.sSafeCopy(item.Sounders);


            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                UGALine item = obj as UGALine;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(Sounders, item.Sounders)
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(Sounders, ref result);
                return result;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var s in sSafeEnumerate(Sounders))
                    yield return s;


            }
        }
        /// <summary>
        /// A leaf that overrides only reset and construction; copy, equality and hashing come from
        /// NetworkItem.
        /// </summary>
        public class UGASounder : NetworkItem
        {
            public UGASounder()
                : base()
            {

            }

            /// <summary>
            /// Resets only its own state; there are no children and no extra data.
            /// </summary>
            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);
                


            }
 

            protected override ISettings xNew()
            {
                return new NetworkItem.UGASounder();
            }

    
        }
        /// <summary>
        /// A leaf directly under a Panel with no fields of its own, so copy, equality and hashing
        /// add nothing beyond the type check.
        /// </summary>
        public class Board : NetworkItem
        {

            public Board()
                : base()
            {

            }

            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);



            }

        

            protected override ISettings xNew()
            {
                return new NetworkItem.Board();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                Board item = obj as Board;
                if (item == null)
                    throw new InvalidCastException();



            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                Board item = obj as Board;
                if (item == null)
                    return xRetNotEqual();




                // Always true, so once the type matches, equality is decided by the base fields
                // alone.
                return (true
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();

                return result;
            }


        }
        /// <summary>
        /// Holds CMSIZS leaves under a Panel, with the same recursion pattern as the other
        /// containers.
        /// </summary>
        public class CMSIBoard : NetworkItem
        {
            public SettingsList<CMSIZS> ZSs { get; set; }


            public CMSIBoard()
                : base()
            {
                ZSs = new SettingsList<CMSIZS>();
            }



            public override IEnumerable<NetworkItem> FindItemsWithStates(NetworkStatus.STATE state)
            {
                foreach (var item in base.FindItemsWithStates(state)) yield return item;

                foreach (var z in ZSs)
                    foreach (var item in z.FindItemsWithStates(state)) yield return item;

            }


            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);

                foreach (var z in ZSs)
                    z.ResetAllStates(now);


            }

            public override ActiveState CalculateCombinedSigState()
            {
                ActiveState result = SignificantState;

                foreach (var z in ZSs)
                    result = ActiveState.sDetermineMostSignificant(result, z.CalculateCombinedSigState());

                return CombinedSignificantState = (result.Clone() as ActiveState);

            }




            protected override ISettings xNew()
            {
                return new NetworkItem.CMSIBoard();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                CMSIBoard item = obj as CMSIBoard;
                if (item == null)
                    throw new InvalidCastException();

                ZSs = Settings.sSafeCopy(item.ZSs);


            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                CMSIBoard item = obj as CMSIBoard;
                if (item == null)
                    return xRetNotEqual();




                return (Collections.AllEquals(ZSs, item.ZSs)
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();
                Collections.GetHashCode(ZSs, ref result);
                return result;
            }

            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var e in base.xEnumerateSubSettings())
                    yield return e;

                foreach (var z in sSafeEnumerate(ZSs))
                    yield return z;


            }
        }
        /// <summary>
        /// The leaf of the CMSI branch; it adds nothing to the base fields beyond a type check in
        /// copy and equality.
        /// </summary>
        public class CMSIZS : NetworkItem
        {
            public CMSIZS()
                : base()
            {

            }

            public override void ResetAllStates(DateTime now)
            {
                ResetState(now);



            }



            protected override ISettings xNew()
            {
                return new NetworkItem.CMSIZS();
            }

            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                CMSIZS item = obj as CMSIZS;
                if (item == null)
                    throw new InvalidCastException();



            }

            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                    return false;

                CMSIZS item = obj as CMSIZS;
                if (item == null)
                    return xRetNotEqual();




                // Always true, so xRetNotEqual is reached only through the type check above.
                return (true
                    ) ||
                    xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();

                return result;
            }
        }
    }
}
