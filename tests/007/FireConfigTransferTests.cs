/*
 * Round-trips a fire panel configuration through the fire transfer against stubs/firepanelsim.py.
 * MakePanel builds a panel with zones, two loops, an I/O unit with input and two-stage output
 * cause and effect, a sounder, and panel inputs and outputs. Describe flattens what the transfer
 * carries into text, so two panels compare as strings. The retrieve tests save the panel in a
 * settings file for the simulator to send, and the send test loads the settings file the simulator
 * wrote. RunWithPanel runs one transfer and returns the simulator's standard output after its
 * "ready" line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Lorletor.Devices.Common;
using Lorletor.Panels.FireAll;
using Lorletor.SI.Config;
using Lorletor.SI.FireTrans;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.FireTrans
{
    public class FireConfigTransferTests : IDisposable
    {
        /// <summary>
        /// The same PC version is given to every Retrieve and Send in these tests.
        /// </summary>
        static readonly Version PC = new Version(3, 0, 0, 0);
        /// <summary>
        /// xUnit makes a new instance per test, so each test has its own folder, and so its own
        /// link and .xsi files.
        /// </summary>
        readonly string Dir = Path.Combine(Path.GetTempPath(), "firetrans-" + Guid.NewGuid().ToString("N"));

        public FireConfigTransferTests()
        {
            // As at the program's start: panel and device types are found in the assemblies beside it.
            Manage.Init(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(Dir);
        }

        public void Dispose() { Directory.Delete(Dir, true); }

        /// <summary>A panel with two zones, two loops, an I/O unit with cause and effect, a sounder, panel I/O.</summary>
        static SISettings.FirePanel MakePanel()
        {
            var p = new SISettings.FirePanel { Address = 1, TypeID = DF6000.TYPEID, Text = "Main Building", ZoneBaseAddress = 0 };
            // Each settings object gets its IDs from CreateAllNewIDs before it is added to its
            // parent.
            p.CreateAllNewIDs();
            foreach (var z in new[] { "Reception", "Stairs" })
            {
                // Number is the count plus one, so the zones become 1 Reception and 2 Stairs.
                var fz = new SISettings.FireZone { Number = p.Zones.Count + 1, Text = z };
                fz.CreateAllNewIDs();
                p.Zones.Add(fz);
            }
            for (int n = 1; n <= 2; n++)
            {
                var l = new SISettings.FireLoop { Number = n };
                l.CreateAllNewIDs();
                p.Loops.Add(l);
            }
            // Builds a fire device type from an ID; types 1, 10 and 17 are used below.
            Func<int, Device> type = id => Device.sCreate(typeof(Lorletor.Devices.Fire.FireDevice), id, Device.FAILACTION.ThrowException);
            p.Loops[0].AddDevice(1, 1, "Hall", type(1), 1);
            // AddDevice's result is cast to FireDevice. The lines below rely on type 10 giving at
            // least one input and two outputs.
            var io = (SISettings.FireDevice)p.Loops[0].AddDevice(2, 2, "Plant room", type(10), 10);
            io.Inputs[0].Trigger = 5;
            io.Inputs[0].DayNight = true;
            io.Inputs[0].Allocated.Add(new SISettings.AllocatedEntry { Address = 1 });
            // StageCount is set to 2 before Stages[0] and Stages[1] are filled in, and Describe
            // prints only the first StageCount stages.
            io.Outputs[1].StageCount = 2;
            io.Outputs[1].Stages[0].Trigger = 1;
            io.Outputs[1].Stages[0].Allocated.Add(new SISettings.AllocatedEntry { Zone = 2 });
            io.Outputs[1].Stages[1].Trigger = 4;
            io.Outputs[1].Stages[1].Delay = 3;
            // The second stage has a delay of 3 and is not continuous, so it differs from the
            // first stage in both fields.
            io.Outputs[1].Stages[1].Continuous = false;
            io.Outputs[1].Stages[1].Allocated.Add(new SISettings.AllocatedEntry { Address = 1 });
            var sounder = (SISettings.FireDevice)p.Loops[1].AddDevice(7, 2, "Stairs sounder", type(17), 17);
            sounder.Sounder.Volume = 3;
            sounder.Sounder.Tone = 2;
            var po = new SISettings.FirePanelOutput { Type = 0, Trigger = 1, Continuous = true };
            po.CreateAllNewIDs();
            po.Allocated.Add(new SISettings.AllocatedEntry { Zone = 2 });
            p.Outputs.Add(po);
            var pi = new SISettings.FirePanelInput { Type = 0, Trigger = 5 };
            pi.CreateAllNewIDs();
            // This entry points at the sounder, address 7 on loop 2.
            pi.Allocated.Add(new SISettings.AllocatedEntry { Address = 7, Loop = 2 });
            p.Inputs.Add(pi);
            // The second panel input is type 1 with trigger 0, allocated to zone 2.
            pi = new SISettings.FirePanelInput { Type = 1, Trigger = 0 };
            pi.CreateAllNewIDs();
            pi.Allocated.Add(new SISettings.AllocatedEntry { Zone = 2 });
            p.Inputs.Add(pi);
            return p;
        }

        /// <summary>What the transfer carries, one line per item, for comparing two panels.</summary>
        static string Describe(SISettings.FirePanel p)
        {
            // Formats an allocation entry as Panel/Loop/Address/Zone. An entry set only with Zone
            // = 2 prints its other three fields at their defaults.
            Func<SISettings.AllocatedEntry, string> e = a => string.Format("{0}/{1}/{2}/{3}", a.Panel, a.Loop, a.Address, a.Zone);
            var w = new StringWriter();
            w.WriteLine("panel {0} {1} type {2}", p.Address, p.Text, p.TypeID);
            // Zones, loops, devices, inputs and outputs are sorted, so storage order does not
            // matter. Panel outputs and inputs further down are not sorted, so their order must
            // survive the transfer.
            foreach (var z in p.Zones.OrderBy(z => z.Number))
                w.WriteLine("zone {0} {1}", z.Number, z.Text);
            foreach (var l in p.Loops.OrderBy(l => l.Number))
            {
                w.WriteLine("loop {0}", l.Number);
                foreach (var d in l.Devices.Cast<SISettings.FireDevice>().OrderBy(d => d.Address))
                {
                    w.WriteLine(" device {0} zone {1} type {2} {3} sounder {4}", d.Address, d.ZoneNumber, d.TypeID, d.Text,
                        d.Sounder == null ? "-" : d.Sounder.Volume + "/" + d.Sounder.Tone);
                    foreach (var i in d.Inputs.OrderBy(i => i.Number))
                        w.WriteLine("  input {0} trigger {1} {2} {3} [{4}]", i.Number, i.Trigger, i.DayNight, i.NonLatching,
                            string.Join(" ", i.Allocated.Select(e)));
                    foreach (var o in d.Outputs.OrderBy(o => o.Number))
                        foreach (var s in o.Stages.Take(o.StageCount))
                            w.WriteLine("  output {0}.{1} trigger {2} delay {3} {4} [{5}]", o.Number, s.Number, s.Trigger, s.Delay,
                                s.Continuous, string.Join(" ", s.Allocated.Select(e)));
                }
            }
            foreach (var o in p.Outputs)
                w.WriteLine("panel output {0} trigger {1} {2} [{3}]", o.Type, o.Trigger, o.Continuous, string.Join(" ", o.Allocated.Select(e)));
            foreach (var i in p.Inputs)
                w.WriteLine("panel input {0} trigger {1} [{2}]", i.Type, i.Trigger, string.Join(" ", i.Allocated.Select(e)));
            return w.ToString();
        }

        /// <summary>Runs one transfer against stubs/firepanelsim.py and returns the simulator's report.</summary>
        string RunWithPanel(SerialTransfer task, string simArgs)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "firepanelsim.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string link = Path.Combine(Dir, "ttyFire");
            // Standard output is redirected so the "ready" line and the report can be read.
            var sim = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --once --link \"{1}\" {2}",
                Path.Combine(root, "stubs", "firepanelsim.py"), link, simArgs)) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Blocks until the simulator's first line. Anything other than "ready" fails the
                // test before the transfer starts.
                Assert.Equal("ready", sim.StandardOutput.ReadLine());
                task.SetPort(link);
                task.Start();
                // Polls for at most 600 × 100 ms = 60 s.
                for (int i = 0; i < 600 && task.IsBusy; i++)
                    Thread.Sleep(100);
                Assert.True(sim.WaitForExit(10000));
                // The report is everything the simulator printed after "ready".
                return sim.StandardOutput.ReadToEnd();
            }
            finally
            {
                // Kills the simulator if it is still running, so a failed assertion does not leave
                // it behind.
                if (!sim.HasExited) sim.Kill();
            }
        }

        /// <summary>
        /// Wraps the panel in a new site within new settings and saves them to a uniquely named
        /// .xsi file, whose path the retrieve tests pass to the simulator.
        /// </summary>
        string SaveSite(SISettings.FirePanel panel)
        {
            var settings = new SISettings();
            settings.CreateAllNewIDs();
            var site = new SISettings.FireSite { Name = "Test site" };
            site.CreateAllNewIDs();
            site.Panels.Add(panel);
            settings.FireSites.Add(site);
            string path = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".xsi");
            Settings.sSave(path, settings);
            return path;
        }

        [Fact]
        public void RetrieveGivesThePanelThePanelSent()
        {
            var panel = MakePanel();
            var task = new FireConfigTransfer.Retrieve(PC, "Download");
            string report = RunWithPanel(task, "download \"" + SaveSite(panel) + "\"");
            Assert.Null(task.Result.FailureResult);
            Assert.Contains("done", report);
            // Describe only covers what the transfer carries, so IDs and other fields may differ
            // between the two panels.
            Assert.Equal(Describe(panel), Describe((SISettings.FirePanel)task.Result.SuccessResult));
        }

        [Fact]
        public void SendArrivesIntactAtThePanel()
        {
            var panel = MakePanel();
            var site = new SISettings.FireSite();
            site.Panels.Add(panel);
            string received = Path.Combine(Dir, "received.xsi");
            string report = RunWithPanel(new FireConfigTransfer.Send(PC, "Send", site, panel, false, true), "send \"" + received + "\"");
            // The simulator reports "crc: ok" once the data it received passes its check.
            Assert.Contains("crc: ok", report);
            // The simulator's file holds one site with one panel, which is compared with the panel
            // sent.
            var got = Settings.sLoad<SISettings>(received).FireSites[0].Panels[0];
            Assert.Equal(Describe(panel), Describe(got));
        }

        [Fact]
        public void BlockWithBadChecksumIsAskedForAgain()
        {
            var task = new FireConfigTransfer.Retrieve(PC, "Download");
            // The option makes the simulator corrupt block 3; the transfer must ask for that block
            // again and still end with a correct panel.
            string report = RunWithPanel(task, "--bad-checksum 3 download \"" + SaveSite(MakePanel()) + "\"");
            Assert.Contains("resend: block 3", report);
            Assert.Equal("Reception", ((SISettings.FirePanel)task.Result.SuccessResult).Zones[0].Text);
        }
    }
}
