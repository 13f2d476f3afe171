/*
 * Tests drive the site jobs without a user: a sanity check on a simulated loop of 33 sounders, two
 * saves of read devices into one site file, a comparison of a site loop with read devices, and a
 * panel download from a Python simulator. Static jobs of a type looked up by name in the LoopSave
 * assembly are reached through Call. Dialogs are filled in by control name, and their private
 * click handlers are invoked by reflection. Each test works in its own temporary directory,
 * created in the constructor and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.LoopTester;
using Lorletor.SI.Config;
using Lorletor.Tests.LP800;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.LoopTester
{
    /// <summary>The site and panel jobs of the Database and Checks menus, through the code their handlers call.</summary>
    public class SiteJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the Guid gives every test a separate
        /// directory.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "sitejobs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Resolved by its full name, so the tests need no compile-time reference to this type.
        /// </summary>
        private static readonly Type SII = typeof(LoopSave).Assembly.GetType("Lorletor.LoopTester.SiteInstallerInterface");

        public SiteJobsTests()
        {
            Manage.Init(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(mDir);
            Display.Ensure();
        }

        /// <summary>
        /// The delete is recursive, so site files the test wrote go with the directory.
        /// </summary>
        public void Dispose() { Directory.Delete(mDir, true); }

        private static object Call(string name, params object[] args)
        {
            try
            {
                // Picks the one public method with this name and argument count, and invokes it as
                // static through the null target. Single throws if two overloads take the same
                // number of arguments.
                return SII.GetMethods().Single(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception lets tests assert on the job's own exception type
                // and message, not on TargetInvocationException.
                throw e.InnerException;
            }
        }

        private static LP800Base ReadLoop(params Device[] devices)
        {
            var lp = new LP800Base();
            lp.ReadSettings();
            lp.Devices.AddRange(devices);
            return lp;
        }

        [Fact]
        public void SanityCheckOfTheReadLoopFindsTooManySounders()
        {
            // 33 sounders read from the loop, one over the DF6000's limit
            using (var sim = new SimulatedLP800(string.Join(" ", Enumerable.Repeat("17:0", 33))))
            {
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                // The loop is built only after Connect and PreAddress have run on the simulated
                // panel.
                var loop = Call("CreateLoop", 1, sim.LP);
                var errors = ((IEnumerable<SanityTests.FoundError>)Call("SanityChecks", loop)).ToList();
                // Assert.Single also checks that exactly one error was found.
                Assert.Equal("More than 32 sounders on the loop", Assert.Single(errors).Error);
            }
        }

        [Fact]
        public void LoopSaveWritesTheReadDevicesIntoANewAndAnExistingSiteFile()
        {
            string file = Path.Combine(mDir, "site.zsi");
            Save(ReadLoop(new OpticalDetector { Address = 1 }, new CallPoint { Address = 2 }), file, true);
            // The second save goes into the existing file and panel. The asserts below expect the
            // single heat detector to replace both devices from the first save, while the panel
            // name from the first save remains.
            Save(ReadLoop(new HeatDetector { Address = 1 }), file, false);

            using (var zip = new SISettingsZip(mDir))
            {
                zip.Load(file, true, true, null);
                var panel = zip.Configuration.FireSites.Single().Panels.Single();
                Assert.Equal("Panel A", panel.Text);
                Assert.Equal(new[] { HeatDetector.TYPEID }, panel.Loops.Single().EnumerateDevices(true).Select(d => d.TypeID));
            }
        }

        /// <summary>Fills in the save dialog as a user does: the file, then a new panel or the existing one, then Save.</summary>
        private void Save(LoopConnector ld, string file, bool newPanel)
        {
            using (var dlg = new LoopSave(mDir, ld))
            {
                Func<string, Control> find = name => dlg.Controls.Find(name, true).Single();
                // Passes a null sender and EventArgs.Empty, as a button click would.
                Action<string> click = name => typeof(LoopSave).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dlg, new object[] { null, EventArgs.Empty });
                find("txtFilename").Text = file;
                // Opens the file before the panel is chosen.
                click("btnOpen_Click");
                if (newPanel)
                {
                    ((RadioButton)find("radioNewPanel")).Checked = true;
                    find("txtNewPanelName").Text = "Panel A";
                }
                // Save must be enabled once a file is open and a panel is set.
                Assert.True(find("btnSave").Enabled);
                click("btnSave_Click");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
        }

        [Fact]
        public void CompareSetsEachSiteDeviceBesideTheDeviceReadAtItsAddress()
        {
            var panel = new SISettings.FirePanel { Text = "Panel 1" };
            var loop = new SISettings.FireLoop { Number = 1 };
            foreach (var d in new Device[] { new OpticalDetector { Address = 1 }, new CallPoint { Address = 2 }, new HeatDetector { Address = 3 } })
                loop.AddDevice(d.Address, 1, "", d, d.TypeID);
            var read = new List<Device> { new OpticalDetector { Address = 1 }, new HeatDetector { Address = 2 } };

            using (var dlg = new LoopCompare(panel, loop, read))
            {
                // The expected flags follow the order Find returns the rows, one for each site
                // device at addresses 1, 2 and 3.
                var rows = dlg.Controls.Find("DeviceComparison", true).Cast<DeviceComparison>();
                // address 2 holds another type, nothing was read at address 3
                Assert.Equal(new[] { true, false, false }, rows.Select(r => r.Match));
            }
        }

        [Fact]
        public void DownloadPanelGetsTheFirePanelsConfigurationOrTheTransfersReason()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory to the folder that holds the simulator. Trimming
            // the slash matters: GetDirectoryName("a/b/") returns "a/b", while
            // GetDirectoryName("a/b") returns "a".
            while (!File.Exists(Path.Combine(root, "stubs", "firepanelsim.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string link = Path.Combine(mDir, "ttyFire");
            var sim = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --once --link \"{1}\" download \"{2}\"",
                Path.Combine(root, "stubs", "firepanelsim.py"), link, Path.Combine(root, "tests", "004", "site.xsi"))) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // ReadLine blocks until the simulator writes its first line, so DownloadPanel runs
                // only after the simulator reports ready.
                Assert.Equal("ready", sim.StandardOutput.ReadLine());
                var panel = (SISettings.FirePanel)Call("DownloadPanel", null, link, null);
                Assert.Equal("Panel 1", panel.Text);
                Assert.Equal(new[] { 2, 3 }, panel.Loops.Single().EnumerateDevices(true).Select(d => d.TypeID));
            }
            finally
            {
                // If an assert fails while the simulator still runs, it is killed so no process
                // outlives the test.
                if (!sim.HasExited) sim.Kill();
            }

            // Nothing was created at this path in the fresh directory. Assert.Throws needs the
            // exact Exception type, which it gets only because Call unwraps the exception.
            var failed = Assert.Throws<Exception>(() => Call("DownloadPanel", null, Path.Combine(mDir, "nothing"), null));
            Assert.Equal("Unable to open the communication port.", failed.Message);
        }
    }
}
