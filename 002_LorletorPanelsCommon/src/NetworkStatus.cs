/*
 * Holds the live state of a tree of networks, panels, loops, zones, boards and devices, and keeps
 * a sorted map from each item's location UniqueID to the item so that lookups by address go
 * straight to it. Compile copies network zones into panels, links parents and rebuilds that map.
 * The constructor, the Networks setter and Clone trigger it, and the lookup, comparison and update
 * methods all read the map. Log events and enable/disable changes are routed by location to the
 * matching item, falling back to coarser levels when an item is missing. MultiNetworkStatus holds
 * several statuses and applies the same reset, state folding and search across them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lorletor.Panels.Common.Properties;

using Lorletor.Utils;

using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Colors = System.Windows.Media.Colors;

namespace Lorletor.Panels.Common
{
    public class NetworkStatus : NetworkItem
    {
        /// <summary>
        /// The values are set explicitly, so reordering members keeps their numbers. sToString and
        /// sToColor send any value not named here to the OK text and the normal colour.
        /// </summary>
        public enum STATE
        {
            OK = 0,
            Test = 10,
            Activated = 15,
            Disabled = 20,
            Fault = 30,
            PreAlarm = 40,
            Alarm = 50,
        }

        /// <summary>
        /// Several network status that belongs to the same installation.
        /// </summary>
        public class MultiNetworkStatus : NetworkStateItem
        {
            /// <summary>
            /// Child statuses. The reset, the combined-state fold and the state search all walk
            /// this list.
            /// </summary>
            public SettingsList<NetworkStatus> Statuses { get; set; }

            public MultiNetworkStatus()
            {
                // Starts with an empty list, so the loops below run zero times rather than failing
                // on a new instance.
                Statuses = new SettingsList<NetworkStatus>();
            }

            public override void ResetAllStates(DateTime now)
            {
                // Resets this level first and then each child status with the same timestamp, so
                // the whole group shares one occurrence time.
                ResetState(now);
             
                // and all of its children.
                foreach (var status in Statuses)
                {
                    status.ResetAllStates(now);
                }

            }

            /// <summary>
            /// Recomputes each child's combined state recursively, starting from this item's own
            /// SignificantState. For example, with two children the result is fold(fold(own,
            /// child1), child2), using sDetermineMostSignificant each time.
            /// </summary>
            public override ActiveState  CalculateCombinedSigState()
            {
                var result = SignificantState;

                foreach (var stat in Statuses)
                {
                    result = ActiveState.sDetermineMostSignificant(result, stat.CalculateCombinedSigState());
                }

                // The result is cloned before it is cached in CombinedSignificantState, so the
                // cached value is never the same object as the SignificantState it started from.
                return CombinedSignificantState = result.Clone() as ActiveState;
            }

            /// <summary>
            /// Uses each child's cached CombinedSignificantState instead of recomputing it.
            /// Children must already have run CalculateCombinedSigState, or this folds in stale
            /// values.
            /// </summary>
            public virtual ActiveState CalculateCombinedSigStateQuick()
            {
                var result = SignificantState;

                foreach (var stat in Statuses)
                {
                    result = ActiveState.sDetermineMostSignificant(result, stat.CombinedSignificantState);
                }

                return CombinedSignificantState = result.Clone() as ActiveState;
            }

            /// <summary>
            /// Concatenates the matches from each child status in list order. Items found at this
            /// level itself are not included.
            /// </summary>
            public virtual IEnumerable<NetworkItem> FindItemsWithStates(STATE state)
            {
                foreach (var net in Statuses)
                {
                    foreach (var item in net.FindItemsWithStates(state))
                    {
                        yield return item;
                    }
                }
            }


            protected override ISettings xNew()
            {
                return new MultiNetworkStatus();
            }

            /// <summary>
            /// The base copy runs first. A source that is not a MultiNetworkStatus throws
            /// InvalidCastException after that base copy has already been applied.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                 base.xCopyFrom(obj);

                 MultiNetworkStatus n = obj as MultiNetworkStatus;
                if (n == null)
                {
                    throw new InvalidCastException();
                }

                // sSafeCopy takes a copy of the source list, so the two objects do not share a
                // Statuses list after the copy.
                Statuses = Settings.sSafeCopy(n.Statuses);
            }

            /// <summary>
            /// The base comparison runs first. Then the Statuses lists are compared with
            /// Collections.AllEquals. On a type mismatch or a list mismatch, the method returns
            /// whatever xRetNotEqual gives.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                {
                    return false;
                }

                MultiNetworkStatus n = obj as MultiNetworkStatus;
                if (n == null)
                {
                    return xRetNotEqual();
                }

                return Collections.AllEquals(Statuses, n.Statuses) || xRetNotEqual();
            }

            protected override int xHashCode()
            {
                int result = base.xHashCode();

                // XOR-ing in the list hash keeps equal objects at equal hashes, because xEquals
                // also compares Statuses.
                result ^= Collections.GetHashCode(Statuses);

                return result;
            }

            /// <summary>
            /// Yields the base sub-settings and then each child status, so anything walking
            /// sub-settings reaches the children too.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (var st in base.xEnumerateSubSettings())
                    yield return st;

                foreach (var st in Settings.sSafeEnumerate(Statuses))
                    yield return st;
            }
        }



        /// <summary>
        /// Each state has a pair of colours. sToColor picks the NOTEXT member when its noText flag
        /// is set. Several pairs hold the same colour for both variants.
        /// </summary>
        public static readonly Color COLOR_PASSIVE = Colors.LightBlue;
        public static readonly Color COLOR_PASSIVE_NOTEXT = Colors.LightBlue;
        public static readonly Color COLOR_ALARM = Colors.Red;
        public static readonly Color COLOR_ALARM_NOTEXT = Colors.Red;
        public static readonly Color COLOR_PREALARM = Colors.HotPink;
        public static readonly Color COLOR_PREALARM_NOTEXT = Colors.HotPink;
        public static readonly Color COLOR_FAULT = Colors.Yellow;
        public static readonly Color COLOR_FAULT_NOTEXT = Colors.Orange;
        public static readonly Color COLOR_DISABLE = Colors.LightGray;
        public static readonly Color COLOR_DISABLE_NOTEXT = Colors.Gray;
        public static readonly Color COLOR_ENABLE = Colors.LightGreen;
        public static readonly Color COLOR_ENABLE_NOTEXT = Colors.LightGreen;
        public static readonly Color COLOR_TEST = (Color)ColorConverter.ConvertFromString("#c4ad9c");
        public static readonly Color COLOR_TEST_NOTEXT = Colors.SaddleBrown;
        public static readonly Color COLOR_NORMAL = Colors.White;
        public static readonly Color COLOR_NORMAL_NOTEXT = Colors.White;
        public static readonly Color COLOR_ACTIVATED = (Color)ColorConverter.ConvertFromString("#ac90e7");
        public static readonly Color COLOR_ACTIVATED_NOTEXT = Colors.MediumPurple;
        

        /// <summary>
        /// Every assignment, including the one in the constructor, runs Compile. Replacing the list
        /// therefore rebuilds the zone propagation, the parent links and the item map at once.
        /// </summary>
        public SettingsList<Network> Networks
        {
            get { return mNetworks; }
            set
            {
                // Stored before Compile runs, because Compile walks Networks through this
                // property.
                mNetworks = value;

                // now update map.
                Compile();
            }
        }

        private SettingsList<Network> mNetworks = null;

        /// <summary>
        /// Maps Location.UniqueID to item, with key -1 reserved for this object. It stays null
        /// until xGenerateItemMap runs. Because it is a SortedList, Values come back in ascending
        /// key order, which IdentifyChangedItems relies on.
        /// </summary>
        private SortedList<long, NetworkItem> mItemMap = null;


        /// <summary>
        /// Give a human readable string for a status.
        /// </summary>
        public static String sToString(STATE state)
        {
            STATE s = state;
            // OK has no case of its own. It shares the default branch with any undefined value.
            switch (s)
            {
                case STATE.Disabled: return Resources.Disabled;
                case STATE.Fault: return Resources.Fault;
                case STATE.Activated: return Resources.Activated;
                case STATE.Alarm: return Resources.Alarm;
                case STATE.PreAlarm: return Resources.PreAlarm;
                case STATE.Test: return Resources.Test;
                default: return Resources.OK;
            }
        }

        /// <summary>
        /// Give a color for the state.
        /// </summary>
        public static Color sToColor(STATE state, bool noText)
        {
            STATE s = state;
            // Same state-to-colour mapping as the text table, with noText choosing the alternate
            // shade. OK and undefined values give the normal colour.
            switch (s)
            {
                case STATE.Disabled: return noText? COLOR_DISABLE_NOTEXT : COLOR_DISABLE;
                case STATE.PreAlarm: return noText? COLOR_PREALARM_NOTEXT : COLOR_PREALARM;
                case STATE.Test: return noText ? COLOR_TEST_NOTEXT : COLOR_TEST;
                case STATE.Fault: return noText ? COLOR_FAULT_NOTEXT : COLOR_FAULT;
                case STATE.Activated: return noText ? COLOR_ACTIVATED_NOTEXT : COLOR_ACTIVATED;
                case STATE.Alarm: return noText ? COLOR_ALARM_NOTEXT : COLOR_ALARM;
                default: return noText ? COLOR_NORMAL_NOTEXT: COLOR_NORMAL;
            }
        }

        /// <summary>
        /// Create an object with an empty network list.
        /// </summary>
        public NetworkStatus()
        {
	        // Going through the setter compiles the empty tree, so mItemMap already exists and
	        // holds just this object at key -1.
	        Networks = new SettingsList<Network>();
        }

        /// <summary>
        /// Update the significant states of some items.
        /// 
        /// Assuming the network status and the items represent different snapshot of a network or
        /// installation.
        /// 
        /// but
        /// 
        /// items[i].Location.LocType = networkStatus.mItemMap[items[i].UniqueID].Location.LocType
        /// </summary>
        public void CopyUpdatedStatusInfo(IEnumerable<NetworkItem> items)
        {
	        // A null sequence is a no-op. This check runs before the compile check, so an
	        // uncompiled status accepts null without complaint.
	        if (items == null)
	        {
		        return;
	        }
	        if (mItemMap == null)
	        {
		        // Unlike the two iterator methods below, this method is not an iterator, so it
		        // throws as soon as it is called.
		        throw new Exception("CopyUpdatedItems called on uncompiled network status.");
	        }
	
	        foreach(NetworkItem r in items)
	        {
		        // An incoming NetworkStatus is treated as the root of the other snapshot, and its
		        // status info is copied onto this object instead of being looked up by location.
		        if (r is NetworkStatus)
		        {
			        // implies it is a network status.
			        CopyStatusInfoOnly(r);
			        continue;
		        }
		
		        // normally.
		        NetworkItem item = null;
		        // Items whose UniqueID is not in this snapshot are skipped silently. Matches
		        // receive only status info, so the local item keeps its own structure.
		        if (mItemMap.TryGetValue(r.Location.UniqueID, out item))
		        {
			        item.CopyStatusInfoOnly(r);
		        }
		
	        }
   
        }


        /// <summary>
        /// Return items whose combined state as reported by the items
        /// is none of the same state as the one reported by this item.
        /// i.e. State.Combined != xxx.Combined
        /// </summary>
        public IEnumerable<NetworkItem> FilterItemsToChangedCombinedStatus(IEnumerable<NetworkItem> items)
        {
	        // Because this is an iterator, neither the null check nor the exception below runs
	        // until the caller starts enumerating.
	        if (items == null)
	        {
		        yield break;
	        }
	        if (mItemMap == null)
	        {
		        throw new Exception("FilterItemsToChangedStatus called on uncompiled network status.");
	        }
	
	        foreach(NetworkItem r in items)
	        {
		        if (r is NetworkStatus)
		        {
			        // implies it is a network status.
			        if (r.CombinedSignificantState.State != this.CombinedSignificantState.State)
			        {
				        yield return r;
			        }
			        continue;
		        }
		
		        // normally.
		        NetworkItem item = null;
		        // Items missing from the map are never returned. When a match differs, the
		        // incoming item r is yielded, not the local item.
		        if (mItemMap.TryGetValue(r.Location.UniqueID, out item) && r.CombinedSignificantState.State != item.CombinedSignificantState.State )
		        {
			        yield return r;
		        }
	        }
        }


        /// <summary>
        /// Identify items in the current network status which is different from those
        /// in the previous status.
        /// 
        /// This and previous should represents two different snapshot of the network
        /// or installation.
        /// 
        /// This implies there is a one-to-one mapping between (previous.mItemMap.Keys[i] and mItemMap.Keys[i]) &\&
        /// previous.mItemMap.Keys[i].Location.LocType == mItemMap.Keys[i].Location.LocType
        /// 
        /// </summary>
        public IEnumerable<NetworkItem> IdentifyChangedItems(NetworkStatus previous)
        {
	        // This is an iterator, so these checks run at the first MoveNext, not at the call. A
	        // null previous fails on its mItemMap access.
	        if (this.mItemMap == null || previous.mItemMap == null)
	        {
		        throw new Exception("IdentifyChangedItems called on uncompiled network status.");
	        }
	        // Equal counts are the only structural check made. Pairing is by position in ascending
	        // UniqueID order, so items line up by location only when both maps hold the same key
	        // set.
	        if (this.mItemMap.Count != previous.mItemMap.Count)
	        {                
                throw new Exception("IdentifyChangedItems called on two different network status.");
	        }

            var items = this.mItemMap.Values.ToArray();
            var previousItems = previous.mItemMap.Values.ToArray();
            for (int n = 0; n < items.Length; ++n )
            {
                // An item counts as changed if its settings differ or its combined state differs.
                // Only the current snapshot's item is yielded.
                if (!Object.Equals(items[n], previousItems[n]) ||
                    !Object.Equals(items[n].CombinedSignificantState, previousItems[n].CombinedSignificantState))
                {
                    yield return items[n];
                }
            }
        }
 

        /// <summary>
        /// find a network item.
        /// </summary>
        public Network FindNetworkItem(int network)
        {
            // Each finder builds a FlexLocation of the matching type, fills in the address parts
            // and looks up its UniqueID. The as cast gives null both when no item has that key and
            // when the item there is a different type.
            return FindItem(new FlexLocation(new FlexLocationType.Network()) { NetworkAddress = network }) as Network;
        }

        /// <summary>
        /// Find a panel item
        /// </summary>
        public Panel FindPanelItem(int network, int panel)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanel()) { NetworkAddress = network, PanelAddress = panel }) as Panel;
        }

        /// <summary>
        /// find a zone
        /// </summary>
        public Zone FindZoneItem(int network, int zone)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkZone()) { NetworkAddress = network, ZoneNumber = zone }) as Zone;
        }

        /// <summary>
        /// find a loop
        /// </summary>
        public Loop FindLoopItem(int network, int panel, int loop)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelLoop()) { NetworkAddress = network, PanelAddress = panel, LoopNumber = loop }) as Loop;
        }

        /// <summary>
        /// find a panel zone.
        /// </summary>
        public Zone FindPanelZoneItem(int network, int panel, int zone)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelZone()) { NetworkAddress = network, PanelAddress = panel, ZoneNumber = zone }) as Zone;
        }

        /// <summary>
        /// find a panel logic zone
        /// </summary>
        public UGAZA FindPanelUGAZAItem(int network, int panel, int za)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelZA()) { NetworkAddress = network, PanelAddress = panel, ZANumber = za }) as UGAZA;
        }

        /// <summary>
        /// find a panel cmsi zs.
        /// </summary>
        public CMSIZS FindPanelCMSIZSItem(int network, int panel, int board, int zs)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelBoardZS()) { NetworkAddress = network, PanelAddress = panel, Board = board, ZSNumber = zs }) as CMSIZS;
        }

        /// <summary>
        /// find a panel board item
        /// </summary>
        public NetworkItem FindPanelBoardItem(int network, int panel, int board)
        {
            // No cast is applied, so whatever item sits at the board location is returned as a
            // plain NetworkItem.
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelBoard()) { NetworkAddress = network, PanelAddress = panel, Board = board });
        }

        /// <summary>
        /// find a panel board line
        /// </summary>
        public NetworkItem.UGALine FindPanelUGALineItem(int network, int panel, int board, int line)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelBoardLine()) { NetworkAddress = network, PanelAddress = panel, Board = board, LineNumber = line }) as UGALine;
        }

        /// <summary>
        /// find a panel board line ugasounder
        /// </summary>
        public UGASounder FindPanelUGASounderItem(int network, int panel, int board, int line, int address)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelBoardLineDevice()) { NetworkAddress = network, PanelAddress = panel, Board = board, LineNumber = line, DeviceAddress = address }) as UGASounder;
        }

        /// <summary>
        /// find devices in the specified network panel and zone
        /// </summary>
        public IEnumerable<Device> FindPanelZoneDevices(int network, int panel, int zone)
        {
            // A missing panel yields nothing. The zone filter checks only network and zone, so the
            // panel argument limits the search to that panel's loops and nothing more.
            Panel p = FindPanelItem(network, panel);
            if (p == null)
            {
                yield break;
            }

            foreach (var l in p.Loops)
            {
                foreach (var d in l.Devices.Where(r => r.Location.IsOnZone(network, zone)))
                {
                    yield return d;
                }
            }
        }

        /// <summary>
        /// find devices in the specified network zone
        /// </summary>
        public IEnumerable<Device> FindZoneDevices(int network, int zone)
        {
            // Walks every panel and loop of the network and keeps devices whose location lies on
            // the given network zone. It does not use the map, so it sees devices under their
            // parent loops even if they were never mapped.
            Network n = FindNetworkItem(network);
            if (n == null)
            {
                yield break;
            }

            foreach (var p in n.Panels)
            {
                foreach (var l in p.Loops)
                {
                    foreach (var d in l.Devices.Where(r => r.Location.IsOnZone(network, zone)))
                    {
                        yield return d;
                    }
                }
            }
        }

    
        /// <summary>
        /// find cmsi zs in the specified network panel and zs
        /// </summary>
        public IEnumerable<CMSIZS> FindCMSIZSs(int network, int panel, int zs)
        {
            // Same walk as the panel-zone device search, but over the panel's CMSI entries and
            // their ZS items, filtered by network and ZS number.
            Panel p = FindPanelItem(network, panel);
            if (p == null)
            {
                yield break;
            }

            foreach (var l in p.CMSIs)
            {
                foreach (var d in l.ZSs.Where(r => r.Location.IsOnZS(network, zs)))
                {
                    yield return d;
                }
            }
        }

        /// <summary>
        /// find cmsi zs in the specified network and zs
        /// </summary>
        public IEnumerable<CMSIZS> FindCMSIZSs(int network, int zs)
        {
            // Network-wide form. It searches the CMSI ZS items of every panel in the network.
            Network n = FindNetworkItem(network);
            if (n == null)
            {
                yield break;
            }

            foreach (var p in n.Panels)
            {
                foreach (var l in p.CMSIs)
                {
                    foreach (var d in l.ZSs.Where(r => r.Location.IsOnZS(network, zs)))
                    {
                        yield return d;
                    }
                }
            }
        }


        /// <summary>
        /// find a device
        /// </summary>
        public Device FindDeviceItem(int network, int panel, int loop, int address)
        {
            return FindItem(new FlexLocation(new FlexLocationType.NetworkPanelLoopDevice()) { NetworkAddress = network, PanelAddress = panel, LoopNumber = loop, DeviceAddress = address }) as Device;
        }

        /// <summary>
        /// find an item by location.
        /// </summary>
        public NetworkItem FindItem(FlexLocation location)
        {
            // Returns null when the location's UniqueID is absent. This throws if mItemMap is
            // null, so it depends on Compile having run.
            NetworkItem item = null;
            mItemMap.TryGetValue(location.UniqueID, out item);
            return item;
        }

        /// <summary>
        /// Find all items with the a specific state.
        /// </summary>
        public IEnumerable<NetworkItem> FindItemWithState(STATE state)
        {
            // networks
            foreach (var n in Networks)
            {
                // Searches only the networks. Unlike FindItemsWithStates below, it does not
                // include matches from base.FindItemsWithStates on this object.
                foreach (var item in n.FindItemsWithStates(state))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Get a list of all items in the network status.
        /// 
        /// Do not use IEnumerable<ISettings>, because shared memory may be updated on the fly. 'Values'
        /// is the guarantee to be in sync.
        /// </summary>
        public IEnumerable<NetworkItem> GetAllItems()
        {
            // Returns the Values view of the current map. The map is a new SortedList after each
            // recompile, so a sequence obtained earlier keeps referring to the old map and its
            // items.
            return mItemMap.Values;
        }

        /// <summary>
        /// Update this network status accordingly to the log provided.
        /// </summary>
        public void UpdateFrom(NetworkLog log)
        {
            // reset everything the default.
            NetworkLog.Event firstEvent = log.Events.Oldest;
            // The whole tree is reset to the time of the oldest event, or to
            // ActiveState.DEFAULT_OCCURENCE when the log is empty. The events are then replayed on
            // top of that baseline.
            if (firstEvent != null)
            {
                ResetAllStates(firstEvent.Time);
            }
            else
            {
                ResetAllStates(ActiveState.DEFAULT_OCCURENCE);
            }

            // then refine.
            foreach (var n in Networks)
            {
                // Each network gets only its own events. Reverse flips the order from
                // GetReleventLogs so they reach the oldest-first overload below.
                UpdateFrom(log.Events.GetReleventLogs(n.Location.NetworkAddress).Reverse());
            }
        }

        /// <summary>
        /// update this network status accordingly to the log provided.
        /// These logs must be in order of oldest first.
        /// </summary>
        public void UpdateFrom(IEnumerable<NetworkLog.Event> logsOldToNew)
        {
            // Applies events one at a time. Order matters because each AdjustState builds on the
            // item's state left by the previous event.
            foreach (var l in logsOldToNew)
            {
                UpdateFrom(l);
            }
        }

        public void UpdateFrom(NetworkLog.Event log)
        {
            FlexLocation loc = log.Location;

            // EventType is a bit set. Any event carrying the Reset bit resets the whole
            // addressed network and touches nothing else.
            if ((log.EventType & NetworkLog.EVENTTYPE.Reset) > 0)
            {
                // A network address that is not found makes the reset event do nothing, and it
                // still returns early.
                var item = FindNetworkItem(loc.NetworkAddress);
                if (item != null)
                {
                    item.ResetAllStates(log.Time);
                }

                return;
            }

            // Set when the event addresses a zone-type item itself, as opposed to something merely
            // lying on a zone. Such an event then stops after the zone, ZA and ZS updates and does
            // not reach any device-level item.
            bool bSkipDevice = false;

            // Panel zone, network zone and ZA are all checked independently. One event can
            // therefore adjust several zone-level items, for example a device on zone 4 adjusts
            // both the panel's zone 4 and the network's zone 4 before reaching the device.
            if (loc.IsOnAPanelZone)
            {
                var zone = FindPanelZoneItem(loc.NetworkAddress, loc.PanelAddress, loc.ZoneNumber);
                if (zone != null)
                {
                    zone.AdjustState(log);
                    if (loc.IsAPanelZone)
                    {
                        bSkipDevice = true;
                    }
                }
            }
            if (loc.IsOnAZone)
            {
                var zone = FindZoneItem(loc.NetworkAddress, loc.ZoneNumber);
                if (zone != null)
                {
                    zone.AdjustState(log);
                    if (loc.IsAZone)
                    {
                        bSkipDevice = true;
                    }
                }
            }
            if (loc.IsOnAZA)
            {
                var zone = FindPanelUGAZAItem(loc.NetworkAddress, loc.PanelAddress, loc.ZANumber);
                if (zone != null)
                {
                    zone.AdjustState(log);
                    if (loc.IsAPanelZA)
                    {
                        bSkipDevice = true;
                    }
                }
            }

            // All matching ZS items get the event, across one panel or across the whole network.
            // This branch never sets bSkipDevice.
            if (loc.IsOnAZS)
            {
                if (loc.IsOnAPanel)
                {
                    // A CMSI zs address s.
                    foreach (var zs in FindCMSIZSs(loc.NetworkAddress, loc.PanelAddress, loc.ZSNumber))
                        zs.AdjustState(log);
                }
                else
                {
                    foreach (var zs in FindCMSIZSs(loc.NetworkAddress, loc.ZSNumber))
                        zs.AdjustState(log);  
                }
            }

            if (bSkipDevice)
                return;

            // From here the event goes to exactly one item, trying the most specific location
            // first. Each level returns when its item exists. If the item is missing, the event
            // falls through to the next coarser level. For example, an event for device 5 on loop
            // 2 whose device is not mapped lands on loop 2, and if that is missing too, on the
            // panel.
            if (loc.IsOnADevice)
            {
                var device = FindDeviceItem(loc.NetworkAddress, loc.PanelAddress, loc.LoopNumber, loc.DeviceAddress);
                if (device != null)
                {
                    device.AdjustState(log);
                    return;
                }
            }

            

            if (loc.IsOnALoop)
            {
                var loop = FindLoopItem(loc.NetworkAddress, loc.PanelAddress, loc.LoopNumber);
                if (loop != null)
                {
                    loop.AdjustState(log);
                    return;
                }
            }


            // Sounder on a board line, checked before the line itself so the most specific match
            // wins.
            if (loc.IsOnAPanelBoardLineDevice)
            {
                var device = FindPanelUGASounderItem(loc.NetworkAddress, loc.PanelAddress, loc.Board, loc.LineNumber, loc.DeviceAddress);
                if (device != null)
                {
                    device.AdjustState(log);
                    return;
                }
            }


            if (loc.IsOnAPanelBoardLine)
            {
                var line = FindPanelUGALineItem(loc.NetworkAddress, loc.PanelAddress, loc.Board, loc.LineNumber);
                if (line != null)
                {
                    line.AdjustState(log);
                    return;
                }
            }


            // Board ZS items reached here may also have been adjusted in the ZS branch above,
            // because that branch does not return.
            if (loc.IsOnAPanelBoardZS)
            {
                var zs = FindPanelCMSIZSItem(loc.NetworkAddress, loc.PanelAddress, loc.Board, loc.ZSNumber);
                if (zs != null)
                {
                    zs.AdjustState(log);
                    return;
                }
            }

         
            if (loc.IsOnAPanelBoard)
            {
                var device = FindPanelBoardItem(loc.NetworkAddress, loc.PanelAddress, loc.Board);
                if (device != null)
                {
                    device.AdjustState(log);
                    return;
                }
            }

            if (loc.IsOnAPanel)
            {
                var panel = FindPanelItem(loc.NetworkAddress, loc.PanelAddress);
                if (panel != null)
                {
                    panel.AdjustState(log);
                    return;
                }
            }

            {
                // Final fallback. An event whose network is also unknown is dropped without error.
                var network = FindNetworkItem(loc.NetworkAddress);
                if (network != null)
                {
                    network.AdjustState(log);
                }
            }
        }



        /// <summary>
        /// Update this network status accordingly to the sync state given.
        /// </summary>
        public void UpdateFrom(EnableDisableStateChange state, DateTime now)
        {
            // Follows the same routing as the log-event overload but with fewer levels. Zone-level
            // targets come first, then device, loop, panel and network. There is no ZA, ZS, board
            // or sounder handling.
            FlexLocation loc = state.Location; 
            
            // Set only when the change addresses a panel zone or network zone itself, and only if
            // that zone was found.
            bool bSkipDeviceGroup = false;


            if (loc.IsOnAPanelZone)
            {
                var zone = FindPanelZoneItem(loc.NetworkAddress, loc.PanelAddress, loc.ZoneNumber);
                if (zone != null)
                {
                    zone.AdjustEnabledState(state, now);
                    if (loc.IsAPanelZone)
                    {
                        bSkipDeviceGroup = true;
                    }
                }
            }

            if (loc.IsOnAZone)
            {
                var zone = FindZoneItem(loc.NetworkAddress, loc.ZoneNumber);
                if (zone != null)
                {
                    zone.AdjustEnabledState(state, now);
                    if (loc.IsAZone)
                    {
                        bSkipDeviceGroup = true;
                    }
                }
            }

            if (bSkipDeviceGroup)
            {
                return;
            }

            // The first existing item from device down to network receives the change, and the
            // others are left untouched.
            if (loc.IsOnADevice)
            {
                var device = FindDeviceItem(loc.NetworkAddress, loc.PanelAddress, loc.LoopNumber, loc.DeviceAddress);
                if (device != null)
                {
                    device.AdjustEnabledState(state, now);
                    return;
                }
            }

            if (loc.IsOnALoop)
            {
                var loop = FindLoopItem(loc.NetworkAddress, loc.PanelAddress, loc.LoopNumber);
                if (loop != null)
                {
                    loop.AdjustEnabledState(state, now);
                    return;
                }
            }

            if (loc.IsOnAPanel)
            {
                var panel = FindPanelItem(loc.NetworkAddress, loc.PanelAddress);
                if (panel != null)
                {
                    panel.AdjustEnabledState(state, now);
                    return;
                }
            }

            {
                // Last resort. A change for an unknown network is ignored.
                var network = FindNetworkItem(loc.NetworkAddress);
                if (network != null)
                {
                    network.AdjustEnabledState(state, now);
                }
            }
        }

        /// <summary>
        /// Update the network status with the list of states given.
        /// </summary>
        public void UpdateFrom(IEnumerable<EnableDisableStateChange> states, DateTime now)
        {
            // Every change in the sequence is stamped with the same now value.
            foreach (var state in states)
            {
                UpdateFrom(state, now);
            }
        }

        /// <summary>
        /// Update the network status with the EnableDisableStateChanges given
        /// </summary>
        public void UpdateFrom(EnableDisableStateChanges states)
        {
            // Uses the batch's single Occurence time for every change in it.
            foreach (var state in states.Changes)
            {
                UpdateFrom(state, states.Occurence);
            }
        }
        
        /// <summary>
        /// Resets this level and then each network with the same timestamp. Whether grandchildren
        /// reset depends on the networks' own ResetAllStates.
        /// </summary>
        public override void ResetAllStates(DateTime now)
        {
	        ResetState(now);
             
            // and all of its children.
            foreach (Network net in Networks)
	        {
                net.ResetAllStates(now);
	        }

        }

        /// <summary>
        /// Recomputes every network's combined state recursively and folds them with this object's
        /// SignificantState. The cloned result is both cached and returned.
        /// </summary>
        public override ActiveState  CalculateCombinedSigState()
	    {
            var result = SignificantState ;

            foreach (Network net in Networks)
	        {
                result = ActiveState.sDetermineMostSignificant(result, net.CalculateCombinedSigState());
	        }

            return CombinedSignificantState = result.Clone() as ActiveState; 	
	    }


        /// <summary>
        /// find all network items with the specified state.
        /// </summary>
        public override  IEnumerable<NetworkItem> FindItemsWithStates(STATE state)
        {
 	        // Matches from this object's own level come first, then those from each network in
 	        // list order.
 	        foreach (var item in base.FindItemsWithStates(state))
	        {
		        yield return item;
	        }
            foreach (var net in this.Networks)
            {
                foreach (var item in net.FindItemsWithStates(state))
                {
                    yield return item;
                }
            }
        }


        /// <summary>
        /// Align children between different item levels.
        /// 
        /// For example,
        /// 
        /// [Network]-->[Panel]-->[Zone 1]
        ///                \
        ///                 \->[Zone 2]
        ///                  \
        ///                   \->[Zone 3]
        /// 
        /// The panel does not have Zone 3 while there are zone 3 information at the parent level.
        /// Once Align is called, [Panel] will have a zone number 3 item.
        /// </summary>
        public override void Compile()
        {
            // Base compile runs before zone propagation. CompileFindOnly runs last, so the parent
            // links and item map include the panel zones added below.
            base.Compile();
        
            // for all networks and their children, copy items in parent to child levels.
             foreach (var net in Networks)
	        {
                // for all zones in networks
                foreach (var zone in net.Zones)
                {
                    // add it to the panels.
                    foreach (var panel in net.Panels)
                    {
                            // A panel gets a copy of a network zone only when it has no panel zone
                            // with that number. Existing panel zones are never replaced, so
                            // recompiling does not add duplicates.
                            if (!panel.Zones.Any(r => r.Location.IsPanelZone(panel.Location.PanelAddress, zone.Location.ZoneNumber)))
                            {
                                // The clone is retyped as a panel zone and given the panel's
                                // address, so its UniqueID differs from the network zone's and
                                // both can sit in the item map.
                                var newZone = zone.Clone() as Zone;
                                newZone.Location.Set(new FlexLocationType.NetworkPanelZone());
                                newZone.Location.PanelAddress = panel.Location.PanelAddress;
                                
                                panel.Zones.Add(newZone);
                            }
                    }
                }
	        }

    
            
              // build up parent to child from top to bottom.
            CompileFindOnly();
        }


        /// <summary>
        /// Rebuilds the parent links and the item map without copying zones into panels. Zones that
        /// exist only at network level are not added to panels by this path.
        /// </summary>
        public void CompileFindOnly()
        {
            // build up parent to child from top to bottom.
            BuildParentTree();

             // and all items to a map.
            xGenerateItemMap();
        }

        public override object Clone()
        {
            NetworkStatus result = base.Clone() as NetworkStatus;
            // Compiling the copy makes its parent links and item map point at the copy's own items
            // rather than the source's.
            result.Compile();

            return result;
        }
        
        protected override Lorletor.Utils.ISettings xNew()
        {
            return new NetworkStatus();
        }
	
        protected override void xCopyFrom(object obj)
        {
             base.xCopyFrom(obj);

             // Base copy first. A source of the wrong type throws InvalidCastException after that
             // base copy has already been applied.
             NetworkStatus n = obj as NetworkStatus;
            if (n == null)
            {
                throw new InvalidCastException();
            }

            // Goes through the Networks setter, so the copied tree is compiled as part of the
            // copy.
            Networks = Settings.sSafeCopy(n.Networks);	
        }
	
        /// <summary>
        /// Compares base settings first and then the network lists element by element. A type or
        /// list mismatch returns whatever xRetNotEqual gives.
        /// </summary>
        protected override bool xEquals(object obj)
        {	
             if (!base.xEquals(obj))
            {
                return false;
            }

            NetworkStatus n = obj as NetworkStatus;
            if (n == null)
            {
                return xRetNotEqual();
            }

            return Collections.AllEquals(Networks, n.Networks) || xRetNotEqual();
        }
	
        protected override int xHashCode()
        {
            int result = base.xHashCode();

            // Mixes in the network list's hash so that equal objects hash alike, matching the
            // comparison in xEquals.
            result ^= Collections.GetHashCode(Networks);

            return result;
        }

        /// <summary>
        /// Yields the base sub-settings and then each network.
        /// </summary>
        protected override IEnumerable<ISettings> xEnumerateSubSettings()
        {
            foreach (var st in base.xEnumerateSubSettings())
                yield return st;
            
            foreach (var st in Settings.sSafeEnumerate(Networks))
                yield return st;
        }
	


        private void xGenerateItemMap()
        {
            // A fresh SortedList replaces the old one instead of clearing it.
            mItemMap = new SortedList<long, NetworkItem>();

            // Key -1 holds the root, which is where an incoming NetworkStatus is matched instead
            // of by location.
            mItemMap[-1] = this;

            // Items whose LocType is None are left out. If two items share a UniqueID, the one
            // enumerated later overwrites the earlier one.
            foreach (var item in GetAllSubSettings().OfType<NetworkItem>().Where(r => !(r.Location.LocType is FlexLocationType.None)))
            {
                mItemMap[item.Location.UniqueID] = item;
            }
        }
    }
}
