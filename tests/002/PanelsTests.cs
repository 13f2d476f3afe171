// Tests of 002 Lorletor.Panels.Common: the panel catalogue that 005, 007 and 009 look panel types up
// in, and the network status model replaying a NetworkLog.
using System;
using System.Linq;
using Lorletor.Devices.Common;
using Lorletor.Panels.Common;
using Lorletor.Panels.EasiCheckAll;
using Lorletor.Panels.FireAll;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.PanelsCommon
{
    /// <summary>
    /// Checks how panel types are looked up in the catalogue and how a network status follows a
    /// log. The constructor fills the catalogue by scanning assemblies. The lookup tests then
    /// resolve type IDs within one panel family, each under a different fail action. The status
    /// test builds a network, panel, loop and device tree by hand. It feeds log events into a
    /// NetworkLog, compiles it, replays it with UpdateFrom, and reads the device and combined
    /// states back.
    /// </summary>
    public class PanelsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this scan runs again before every test.
        /// </summary>
        public PanelsTests()
        {
            // The catalogue scans the assemblies beside the program, as after Manage.Init.
            Reflection.InitReflection(AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public void LoadPanel_FindsFireAndEasiCheckTypesByTypeID()
        {
            // The family type narrows the search: ID 1 among fire panels gives DF6000, and ID 4
            // among EasiCheck panels gives EasiCheck.
            Assert.IsType<DF6000>(Panel.sLoadPanel(typeof(FirePanel), 1, Device.FAILACTION.EXCEPTION));
            Assert.IsType<EasiCheck>(Panel.sLoadPanel(typeof(EasiCheckPanel), 4, Device.FAILACTION.EXCEPTION));
        }

        [Fact]
        public void LoadPanel_UnknownTypeID_FollowsFailAction()
        {
            // 4 is an EasiCheck type, so it is unknown among the fire panels.
            Assert.Null(Panel.sLoadPanel(typeof(FirePanel), 4, Device.FAILACTION.NULL));

            // UNKNOWN returns a placeholder that keeps the requested TypeID, 4 here, instead of
            // null.
            var unknown = Panel.sLoadPanel(typeof(FirePanel), 4, Device.FAILACTION.UNKNOWN);
            Assert.IsType<Lorletor.Panels.Common.Unknown>(unknown);
            Assert.Equal(4, unknown.TypeID);

            // 99 is not an EasiCheck type ID, so EXCEPTION mode throws.
            Assert.Throws<Panel.Exception_UnknownPanel>(() => Panel.sLoadPanel(typeof(EasiCheckPanel), 99, Device.FAILACTION.EXCEPTION));
        }

        [Fact]
        public void LoadPanels_ListsTheTypesOfEachFamily()
        {
            // Sorting by name keeps the check independent of the order the scan yields types in.
            var fire = Panel.sLoadPanels(typeof(FirePanel), false, false).Select(p => p.GetType()).ToList();
            var easiCheck = Panel.sLoadPanels(typeof(EasiCheckPanel), false, false).Select(p => p.GetType()).ToList();

            Assert.Equal(new[] { typeof(DF6000), typeof(RF_Panel) }, fire.OrderBy(t => t.Name));
            Assert.Equal(new[] { typeof(EasiCheck) }, easiCheck);
        }

        /// <summary>
        /// Every device sits on network 1, panel 1, loop 1, matching the tree built below, so only
        /// the address tells devices apart.
        /// </summary>
        static FlexLocation DeviceAt(int address)
        {
            return new FlexLocation(new FlexLocationType.NetworkPanelLoopDevice()) { NetworkAddress = 1, PanelAddress = 1, LoopNumber = 1, DeviceAddress = address };
        }

        /// <summary>
        /// The minute sets each event's time within one fixed hour. A nonzero removedBy names the
        /// event type ID that later clears this event.
        /// </summary>
        static NetworkLog.Event Event(long id, int minute, int address, NetworkLog.EVENTTYPE type, long typeID, long removedBy = 0)
        {
            var e = new NetworkLog.Event(new DateTime(2024, 1, 1, 10, minute, 0), DeviceAt(address)) { EventID = id, EventType = type, EventTypeID = typeID };
            if (removedBy != 0)
                e.RemovingEventTypeIDs.Add(removedBy);
            return e;
        }

        [Fact]
        public void NetworkStatus_ReplaysLogIntoDeviceStates()
        {
            // Builds network 1, panel 1, loop 1 with devices 1 and 2: the tree that FindDeviceItem
            // searches.
            var loop = new NetworkItem.Loop() { Location = new FlexLocation(new FlexLocationType.NetworkPanelLoop()) { NetworkAddress = 1, PanelAddress = 1, LoopNumber = 1 } };
            loop.Devices.Add(new NetworkItem.Device() { Location = DeviceAt(1) });
            loop.Devices.Add(new NetworkItem.Device() { Location = DeviceAt(2) });
            var panel = new NetworkItem.Panel() { Location = new FlexLocation(new FlexLocationType.NetworkPanel()) { NetworkAddress = 1, PanelAddress = 1 } };
            panel.Loops.Add(loop);
            var network = new NetworkItem.Network() { Location = new FlexLocation(new FlexLocationType.Network()) { NetworkAddress = 1 } };
            network.Panels.Add(panel);
            var status = new NetworkStatus() { Networks = new SettingsList<NetworkItem.Network>() { network } };

            var log = new NetworkLog();
            // Device 1 raises an alarm cleared by type 11, and device 2 a fault cleared by type
            // 21. Compile runs after adding events and before the replay.
            log.Events.GiveLogs(Event(1, 0, 1, NetworkLog.EVENTTYPE.Alarm, 10, removedBy: 11));
            log.Events.GiveLogs(Event(2, 1, 2, NetworkLog.EVENTTYPE.Fault, 20, removedBy: 21));
            log.Events.Compile();
            status.UpdateFrom(log);

            Assert.Equal(NetworkStatus.STATE.Alarm, status.FindDeviceItem(1, 1, 1, 1).SignificantState.State);
            Assert.Equal(NetworkStatus.STATE.Fault, status.FindDeviceItem(1, 1, 1, 2).SignificantState.State);
            // With one alarm and one fault present, the combined state is Alarm, so Alarm ranks
            // above Fault.
            Assert.Equal(NetworkStatus.STATE.Alarm, status.CalculateCombinedSigState().State);
            // A board ZS with the same numbers as device 1 is another place, not that device.
            Assert.Null(status.FindItem(new FlexLocation(new FlexLocationType.NetworkPanelBoardZS()) { NetworkAddress = 1, PanelAddress = 1, Board = 1, ZSNumber = 1 }));

            // Type ID 11 is the one event 1 listed as removing it. After the replay device 1 is
            // OK, while device 2's fault sets the combined state.
            log.Events.GiveLogs(Event(3, 2, 1, NetworkLog.EVENTTYPE.AlarmEnd, 11));
            log.Events.Compile();
            status.UpdateFrom(log);

            Assert.Equal(NetworkStatus.STATE.OK, status.FindDeviceItem(1, 1, 1, 1).SignificantState.State);
            Assert.Equal(NetworkStatus.STATE.Fault, status.CalculateCombinedSigState().State);
        }
    }
}
