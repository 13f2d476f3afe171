/*
 * Tests of LP800Base talking through a serial link to the Python script stubs/lp800sim.py, which
 * each test starts with its own device tokens and flags. SimulatedLP800 starts the script and
 * waits for the script's first output line. It then builds an LP800Base aimed at the link and
 * collects the bytes logged as transmitted in Sent. Disposing it disconnects, kills the script and
 * deletes its temporary folder. Tests that read values or touch devices pre-address first, because
 * that is what fills Devices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Xunit;

namespace Lorletor.Tests.LP800
{
    /// <summary>Runs stubs/lp800sim.py on a pseudo-terminal for one test.</summary>
    sealed class SimulatedLP800 : IDisposable
    {
        private readonly Process mSim;
        private readonly string mDir;
        public readonly List<byte> Sent = new List<byte>();

        public SimulatedLP800(string args)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent folders from the base directory until one holds stubs/lp800sim.py.
            // TrimEnd lets GetDirectoryName drop the last folder even when the path ends in a
            // slash.
            while (!File.Exists(Path.Combine(root, "stubs", "lp800sim.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // A fresh folder for each instance, so tests do not share a link path.
            mDir = Path.Combine(Path.GetTempPath(), "lp800-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mDir);
            string link = Path.Combine(mDir, "ttyUSB0");
            // UseShellExecute must be false for RedirectStandardOutput to work. The script gets
            // its own path, the link path and the test's arguments.
            mSim = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" --link \"{1}\" {2}", Path.Combine(root, "stubs", "lp800sim.py"), link, args))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the script writes its first line; only after that is the port named and
            // used.
            mSim.StandardOutput.ReadLine();
            LP = new LP800Base();
            LP.ReadSettings();
            // Set after ReadSettings, so the link path is the port name that stands.
            LP.PortName = link;
            // Only bytes logged in the TX direction go into Sent; received bytes are ignored.
            LP.CommLogger += (dir, b) => { if (dir == LoopConnector.CommDirection.TX) Sent.Add(b); };
        }

        public LP800Base LP { get; private set; }

        public void Dispose()
        {
            // Disconnect comes before the script is killed, and the folder holding the link is
            // deleted last.
            LP.Disconnect();
            mSim.Kill();
            mSim.WaitForExit();
            Directory.Delete(mDir, true);
        }
    }

    public class LP800Tests
    {
        [Fact]
        public void PreAddressFindsDeviceClassesAndAddresses()
        {
            // Three tokens give three devices, and the assertions show them addressed 1, 2, 3 in
            // token order.
            using (var sim = new SimulatedLP800("1:25 2:30 4:16"))
            {
                sim.LP.Connect(null);
                Assert.True(sim.LP.Connected);
                Assert.False(sim.LP.IsLightingMode);
                sim.LP.PreAddress();
                Assert.Equal(new[] { typeof(OpticalDetector), typeof(HeatDetector), typeof(CallPoint) }, sim.LP.Devices.Select(d => d.GetType()));
                Assert.Equal(new byte[] { 1, 2, 3 }, sim.LP.Devices.Select(d => d.Address));
            }
        }

        [Fact]
        public void AnalogueValuesAndDualAddressesAreRead()
        {
            // --dual 2 makes address 2 report as dual. The second number of each token comes back
            // below as that device's analogue value.
            using (var sim = new SimulatedLP800("1:25 2:50 4:64 --dual 2"))
            {
                var changed = new List<Device>();
                var dual = new List<Device>();
                sim.LP.OnDeviceStateChanged += changed.Add;
                sim.LP.OnDualAddressFound += dual.Add;
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                sim.LP.ReadAnalogueValues();
                Assert.Equal(new byte[] { 25, 50, 64 }, sim.LP.Devices.Select(d => d.AnalogueValue0));
                // With the bands the devices have after pre-addressing, the values 25, 50 and 64
                // land in Normal, Warn and DeviceAlarm.
                Assert.Equal(new[] { Device.DeviceState.Normal, Device.DeviceState.Warn, Device.DeviceState.DeviceAlarm }, sim.LP.Devices.Select(d => d.State).ToArray());
                // Exactly one change event for each of the three devices.
                Assert.Equal(3, changed.Count);
                // Only Devices[1], at address 2, is reported as dual, and the event passes that
                // same instance.
                Assert.Same(sim.LP.Devices[1], Assert.Single(dual));
                Assert.True(sim.LP.DualAddress(2));
                // Clearing the flag makes DualAddress(2) false again.
                sim.LP.ResetDualAddressFlag();
                Assert.False(sim.LP.DualAddress(2));
            }
        }

        [Fact]
        public void TestLedSwitchesOnAndOff()
        {
            // Two identical tokens still give two devices, and Devices[1] is at address 2.
            using (var sim = new SimulatedLP800("1:25 1:25"))
            {
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                Device d = sim.LP.Devices[1];
                // Cleared after connecting and pre-addressing, so Sent then holds only the bytes
                // of the two LED switches: three bytes for each switch.
                sim.Sent.Clear();
                d.TestLED = true;
                Assert.True(d.TestLED);
                d.TestLED = false;
                Assert.False(d.TestLED);
                Assert.Equal(new byte[] { 0x0A, 0x58, 2, 0x0A, 0x59, 2 }, sim.Sent);
            }
        }

        [Fact]
        public void RangePreAddressThenRemoveAddresses()
        {
            using (var sim = new SimulatedLP800("1:25 2:30 4:16"))
            {
                sim.LP.Connect(null);
                // The range form stops after two of the three devices.
                sim.LP.PreAddress(2);
                Assert.Equal(2, sim.LP.DeviceCount);
                sim.LP.RemoveAddresses();
                // After RemoveAddresses, reading back the existing addresses finds none.
                sim.LP.PreAddressExisting();
                Assert.Equal(0, sim.LP.DeviceCount);
            }
        }

        [Fact]
        public void SoftAddressGivesEveryDeviceOnTheLoopAnAddress()
        {
            using (var sim = new SimulatedLP800("1:25 2:30 4:16"))
            {
                sim.LP.Connect(null);
                var addressing = (LoopConnector.ISupportAddressing)sim.LP;
                // Only one device is pre-addressed here. SoftAddress has to reach the rest, as the
                // read-back of 1, 2, 3 shows.
                addressing.PreAddress(1);
                Assert.Equal(1, sim.LP.DeviceCount);
                addressing.SoftAddress();
                sim.LP.PreAddressExisting();        // read back what the loop now holds
                Assert.Equal(new byte[] { 1, 2, 3 }, sim.LP.Devices.Select(d => d.Address));
            }
        }

        [Fact]
        public void CopiedBandsGiveTheTargetItsNewStateWithNoFaultOnTheWay()
        {
            // The first token becomes Devices[0], the source, with value 30. The targets read 25
            // and 28.
            using (var sim = new SimulatedLP800("2:30 1:25 3:28"))
            {
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                sim.LP.ReadAnalogueValues();
                var source = (AnalogueFireDevice)sim.LP.Devices[0];
                // With OK at 8–20 and PreAlarm at 21–60, both 25 and 28 fall in the pre-alarm
                // band.
                source.OK = new Device.Range(8, 20);
                source.PreAlarm = new Device.Range(21, 60);
                var changed = new List<Device.DeviceState>();
                sim.LP.OnDeviceStateChanged += d => changed.Add(d.State);
                foreach (var target in sim.LP.Devices.Skip(1))
                    source.CopySettingsTo(target);
                // One event per target, each Warn: copying the bands moves a target straight to
                // its new state, with no other state such as Fault reported in between.
                Assert.Equal(new[] { Device.DeviceState.Warn, Device.DeviceState.Warn }, changed.ToArray());
                // The last target kept the copied lower bound of 21.
                Assert.Equal(21, ((AnalogueFireDevice)sim.LP.Devices[2]).PreAlarm.Min);
            }
        }

        [Fact]
        public void EditedBandsTakeTheDeviceStraightToItsNewStateWithNoFaultOnTheWay()
        {
            using (var sim = new SimulatedLP800("2:30"))
            {
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                sim.LP.ReadAnalogueValues();
                var device = (AnalogueFireDevice)sim.LP.Devices[0];
                // Value 30 starts in Normal.
                Assert.Equal(Device.DeviceState.Normal, device.State);
                var changed = new List<Device.DeviceState>();
                sim.LP.OnDeviceStateChanged += d => changed.Add(d.State);
                // In the order the AnalogueRanges dialog writes them, then read as the tile is.
                device.OK = new Device.Range(8, 20);
                device.PreAlarm = new Device.Range(21, 60);
                device.Alarm = new Device.Range(61, 255);
                Assert.Equal("Pre-alarm", device.StatusText);
                // Three band writes give only one event, Warn, because 30 lies in 21–60 and the
                // writes in between report no other state.
                Assert.Equal(new[] { Device.DeviceState.Warn }, changed.ToArray());
            }
        }

        [Fact]
        public void V32ConnectIsRefusedByOriginalHardware()
        {
            // --original makes the script refuse the connect, so the exception escapes and
            // Connected stays false. Dispose still calls Disconnect.
            using (var sim = new SimulatedLP800("--original 1:25"))
            {
                Assert.Throws<LP800Base.DidNotAcknowledgeException>(() => sim.LP.Connect(null));
                Assert.False(sim.LP.Connected);
            }
        }
    }
}
