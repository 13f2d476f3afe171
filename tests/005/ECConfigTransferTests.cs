/*
 * Runs the EasiCheck configuration transfer against a Python simulator on a pseudo-terminal and
 * checks that a panel survives both directions. Build makes one fixed panel, and Lines flattens
 * any panel into the simulator's text format so two panels compare as string arrays. Retrieve
 * writes those lines to a temporary file for the simulator to serve. Run starts the simulator on a
 * fresh link path, points the transfer at it, waits for the transfer to finish and returns its
 * success result. The send test reads back the file the simulator wrote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Lorletor.SI.Config;
using Lorletor.SI.EasiCheckTrans;
using Lorletor.Utils;
using Xunit;

namespace Lorletor.Tests.EasiCheckTrans
{
    // Transfers with stubs/easichecksim.py, the simulated EasiCheck panel on a pseudo-terminal.
    public class ECConfigTransferTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public ECConfigTransferTests()
        {
            // Retrieve finds the EasiCheck panel type among the assemblies of the program's folder.
            Reflection.InitReflection(AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public void RetrieveGivesThePanelItSent()
        {
            string[] config = Lines(Build());
            // Every field that Lines prints must come back unchanged, because both sides go
            // through the same flattening.
            Assert.Equal(config, Lines(Retrieve(config)));
        }

        [Fact]
        public void SendArrivesIntact()
        {
            // A unique name per run keeps repeated or parallel runs apart, and the simulator
            // writes what it received to this path.
            string received = Path.Combine(Path.GetTempPath(), "ec005-" + Guid.NewGuid().ToString("N") + ".txt");
            // The expected lines come from a second Build() call, which matches because Build
            // always produces the same panel.
            var send = new ECConfigTransfer.Send(new ECConfigTransfer.SendSettings(Build(), 1), "Send");
            Run(send, "send " + received);
            Assert.Equal(Lines(Build()), File.ReadAllLines(received));
            File.Delete(received);
        }

        [Fact]
        public void RepeatedFrameIsAcknowledgedAndDropped()
        {
            // The device packet comes before the general settings, and once more with the same
            // number, as after a lost ack.
            string[] config = Lines(Build());
            var panel = Retrieve(new[] { config[1], config[0] }, "--repeat 1 ");
            // Lines always writes the general settings first, so the expected array restores the
            // usual order.
            Assert.Equal(new[] { config[0], config[1] }, Lines(panel));
            // If the repeated device frame had been taken as new, a loop number would appear twice
            // and this count would fall short.
            Assert.Equal(panel.Loops.Count, panel.Loops.Select(l => l.Number).Distinct().Count());
        }

        static SISettings.ECPanel Retrieve(string[] config, string options = "")
        {
            string file = Path.Combine(Path.GetTempPath(), "ec005-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, config);
            // Run returns a plain object, so the cast fails if the result is anything other than
            // an ECPanel.
            var panel = (SISettings.ECPanel)Run(new ECConfigTransfer.Retrieve("Download"), options + "download " + file);
            File.Delete(file);
            return panel;
        }

        static object Run(SerialTransfer task, string simArgs)
        {
            // Walks up from the program folder until stubs/easichecksim.py is found. TrimEnd
            // matters because BaseDirectory ends in a separator: "/x/bin/Debug/" gives "/x/bin" on
            // the first pass.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "easichecksim.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string link = Path.Combine(Path.GetTempPath(), "ttyEC005-" + Guid.NewGuid().ToString("N"));
            using (var sim = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --link \"{1}\" {2}", Path.Combine(root, "stubs", "easichecksim.py"), link, simArgs)) { UseShellExecute = false }))
            {
                // Waits at most 100 × 100 ms = 10 s for the simulator to create the link, then
                // carries on either way.
                for (int i = 0; i < 100 && !File.Exists(link); i++)
                    Thread.Sleep(100);
                task.SetPort(link);
                task.Start();
                // Polls for at most 600 × 100 ms = 60 s.
                for (int i = 0; i < 600 && task.IsBusy; i++)
                    Thread.Sleep(100);
                Assert.True(sim.WaitForExit(10000));
                // The transfer's failure result becomes the assertion message.
                Assert.True(task.Result.SuccessResult != null, task.Result.FailureResult as string);
                return task.Result.SuccessResult;
            }
        }

        // The panel in the simulator's text format: general settings, devices by loop, tests.
        static string[] Lines(SISettings.ECPanel p)
        {
            var lines = new List<string> { $"panel address={p.Address} inputmode={p.InputMode} typeid={p.TypeID} rfserial={p.RFSerial} rffreq={p.RFSystemFreq} rfsystemid={p.RFSystemID} rssical={p.RFOffsetCalibrationRSSI} freqcal={p.RFOffsetCalibrationFreq} name={p.Text}" };
            // Devices are listed loop by loop in the order the enumerators give, so both panels
            // being compared are walked the same way.
            foreach (var loop in p.EnumerateECLoops(true))
                foreach (var d in loop.EnumerateECDevices(true))
                    lines.Add(d.IsScael
                        ? $"scael loop={loop.Number} address={d.Address} zone={d.ZoneNumber} celltype={d.CellTypeID} cells={d.Cells} power={d.Power} typeid={d.TypeID} rfserial={d.RFSerial} text={d.Text}"
                        : $"slave loop={loop.Number} address={d.Address} zone={d.ZoneNumber} current={d.Current} ignorecurrent={(d.IgnoreCurrent ? 1 : 0)} typeid={d.TypeID} text={d.Text}");
            // The test time uses the invariant culture with quoted separators, so the machine's
            // culture cannot change the text. Seconds are dropped.
            foreach (var t in p.ECTests)
                lines.Add($"test zone={t.ZoneNumber} time={t.Time.ToString("yyyy'-'MM'-'dd'T'HH':'mm", CultureInfo.InvariantCulture)} interval={t.Interval} mode={t.IntervalMode} duration={t.Duration}");
            return lines.ToArray();
        }

        static SISettings.ECPanel Build()
        {
            // The panel address is not read back by Retrieve, so it stays 0; system ID 0xff is sent escaped.
            var panel = new SISettings.ECPanel { Address = 0, Text = "Main Building", TypeID = 4, InputMode = 2, RFSerial = 0x030201, RFSystemFreq = 3, RFSystemID = 255, RFOffsetCalibrationRSSI = 2, RFOffsetCalibrationFreq = 5 };
            // One loop, numbered 1, holds a scael device at address 1 and a slave device at
            // address 2.
            var loop = new SISettings.ECLoop { Number = 1 };
            loop.Devices.Add(new SISettings.ECDevice { IsScael = true, Address = 1, ZoneNumber = 1, CellTypeID = 2, Cells = 4, Power = 120, TypeID = 1, RFSerial = 0x010203, Text = "Exit Stair 1" });
            loop.Devices.Add(new SISettings.ECDevice { Address = 2, ZoneNumber = 2, Current = 300, IgnoreCurrent = true, TypeID = 2, Text = "Corridor" });
            panel.Loops.Add(loop);
            // A single scheduled test for zone 0.
            panel.ECTests.Add(new SISettings.ECTest { ZoneNumber = 0, Time = new DateTime(2024, 5, 1, 10, 30, 0), Interval = 2, IntervalMode = 2, Duration = 30 });
            return panel;
        }
    }
}
