/*
 * Tests the loop tester's HTML reports and two of its forms. Display makes sure an X display
 * exists for the Windows Forms tests, starting Xvfb at most once per process. Html runs a writer
 * on a memory stream and returns the text. The report tests fill a Log and look for HTML
 * fragments. The form tests drive LedCycle against a simulated LP800 through its private click
 * handlers, and AnalogueRanges through controls found by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Lorletor.Devices.Common;
using Lorletor.Devices.Fire;
using Lorletor.LoopTester;
using Lorletor.Tests.LP800;
using Xunit;

namespace Lorletor.Tests.LoopTester
{
    /// <summary>Windows Forms under Mono needs an X display: starts Xvfb once when there is none.</summary>
    static class Display
    {
        private static Process msXvfb;

        public static void Ensure()
        {
            // The lock means parallel tests start one server: a later caller finds DISPLAY already
            // set and returns.
            lock (typeof(Display))
            {
                // A DISPLAY that is already set, whether from the environment or from an earlier
                // call, means no server is started.
                if (Environment.GetEnvironmentVariable("DISPLAY") != null)
                    return;
                // -displayfd writes the display number once the server is ready.
                msXvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
                // The server is killed when the application domain unloads.
                AppDomain.CurrentDomain.DomainUnload += (s, e) => msXvfb.Kill();
                // ReadLine blocks until the server is ready; a printed "0" becomes DISPLAY=":0".
                Environment.SetEnvironmentVariable("DISPLAY", ":" + msXvfb.StandardOutput.ReadLine());
            }
        }
    }

    public class LoopTesterTests
    {
        private static string Html(Action<StreamWriter> write)
        {
            var mem = new MemoryStream();
            // Disposing the writer flushes it before the bytes are read; MemoryStream.ToArray
            // still works after the stream is closed.
            using (var w = new StreamWriter(mem, Encoding.UTF8))
                write(w);
            return Encoding.UTF8.GetString(mem.ToArray());
        }

        private static Device Detector(byte address, byte value)
        {
            return new OpticalDetector() { Address = address, AnalogueValue0 = value };
        }

        [Fact]
        public void LoopStatusReportShowsStatesAndLoggedCounts()
        {
            // With values 25 and 60, the tests expect the first detector in the normal state and
            // the second in alarm.
            var normal = Detector(1, 25);
            var alarm = Detector(2, 60);
            var log = new Log();
            // Two state-change entries for the alarmed detector give its alarm count of 2.
            log.WriteEntry(new LogEvent.DeviceStateChange(alarm));
            log.WriteEntry(new LogEvent.DeviceStateChange(alarm));
            log.WriteEntry(new LogEvent.DeviceStateChange(normal));
            log.WriteEntry(new LogEvent.General("Connected"));

            string html = Html(w => new StatusWriter(w, log, new List<Device> { normal, alarm }).Write());

            // Line endings are normalised so the multi-line fragments match whatever newline the
            // writer used.
            html = html.Replace("\r\n", "\n");
            Assert.Contains("<tr style=\"background-color: white;\">\n<td class=\"address\">1</td>", html);
            Assert.Contains("<tr style=\"background-color: red;\">\n<td class=\"address\">2</td>", html);
            Assert.Contains("<td class=\"alarmcount\">2</td>", html);
            // the total counts every device and every state change, not the general entry
            Assert.Contains("<td class=\"value\">2</td><td class=\"value\">3</td></tr>", html);
        }

        [Fact]
        public void HistoryLogExportNamesDevicesAndWritesOnlyTheChosenKinds()
        {
            var log = new Log();
            log.WriteEntry(new LogEvent.General("Connected to LP800"));
            // A comm entry carrying 0x46, of a kind not chosen, so its absence from the output is
            // checked below.
            log.WriteEntry(new LogEvent.CommIo(LoopConnector.CommDirection.TX, 0x46));
            log.WriteEntry(new LogEvent.DeviceStateChange(Detector(3, 60)));

            // Only General and DeviceStateChange entries are asked for.
            string html = Html(w => new LogWriter.Html(w, log).Write(new List<Type> { typeof(LogEvent.General), typeof(LogEvent.DeviceStateChange) }));

            Assert.Contains("<td colspan=\"2\" class=\"event\">Connected to LP800</td>", html);
            Assert.Contains("<td class=\"event\">Device at address 3</td>", html);
            Assert.Contains("<td class=\"detail\">" + Device.DeviceState.DeviceAlarm + "</td>", html);
            Assert.DoesNotContain("0x46", html);
            Assert.EndsWith("</html>", html.TrimEnd());
        }

        [Fact]
        public void LedCycleStepsThroughTheLoopAndWraps()
        {
            Display.Ensure();
            // The simulated loop has three devices, as the three-element TestLED arrays below
            // show.
            using (var sim = new SimulatedLP800("1:25 2:30 4:16"))
            {
                sim.LP.Connect(null);
                sim.LP.PreAddress();
                using (var cycle = new LedCycle(sim.LP))
                {
                    // The private handlers are called by reflection with a null sender; a renamed
                    // handler makes GetMethod return null and the call throw.
                    Action<string> click = name => typeof(LedCycle).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cycle, new object[] { null, EventArgs.Empty });
                    click("btnPrev_Click");             // none lit yet: back to the last device
                    Assert.Equal(new[] { false, false, true }, sim.LP.Devices.Select(d => d.TestLED));
                    click("btnNext_Click");             // past the last: the first, and the last goes off
                    Assert.Equal(new[] { true, false, false }, sim.LP.Devices.Select(d => d.TestLED));
                }
            }
        }

        [Fact]
        public void AnalogueRangesKeepsTickBoxesUsableAndWritesBackOnClose()
        {
            Display.Ensure();
            var device = new OpticalDetector() { Address = 1, AnalogueValue0 = 50 };
            using (var dlg = new AnalogueRanges(device))
            {
                // The recursive search finds controls nested inside group boxes.
                var controls = dlg.Controls.Find("chkPreAlarm", true);
                var tick = (CheckBox)controls[0];
                tick.Checked = false;
                Assert.True(tick.Enabled);          // its group is disabled, the box is not
                ((NumericUpDown)dlg.Controls.Find("numAlarmMin", true)[0]).Value = 45;
                // Show then Close triggers the write-back into the device that the asserts below
                // check.
                dlg.Show();
                dlg.Close();
            }
            Assert.Null(device.PreAlarm);
            // The minimum typed into numAlarmMin reaches the device's alarm range.
            Assert.Equal(45, device.Alarm.Min);
            // The device, with value 50 and an alarm minimum of 45, now reads as alarm.
            Assert.Equal(Device.DeviceState.DeviceAlarm, device.State);
        }
    }
}
