/*
 * Writes a complete HTML status report for the loop in a single pass. The first table lists each
 * device's current state and analogue values, followed by how many logged transitions took it into
 * the normal, fault, pre-alarm and alarm states. The summary table then sets the number of devices
 * currently in each state beside the number of logged transitions into it. Every count rescans
 * Log.Events under its lock, so the device table alone scans the log four times per device. Locks
 * are always taken with Devices first and Log.Events second.
 */
using System;
using System.IO;
using Lorletor.Devices.Common;
using System.Collections.Generic;

namespace Lorletor.LoopTester
{
    public class StatusWriter
    {
        protected StreamWriter File;
        protected Log Log;
        protected List<Device> Devices;

        public StatusWriter( StreamWriter file, Log log, List<Device> devs )
        {
            File = file;
            Log = log;
            Devices = devs;
            return;
        }

        /// <summary>
        /// Any state other than normal, pre-alarm or alarm, fault included, is shown in light blue.
        /// </summary>
        public static string StateColour( Device.DeviceState ds )
        {
            switch (ds)
            {
                case Device.DeviceState.DeviceNormal: return "white";
                case Device.DeviceState.DevicePreAlarm: return "orange";
                case Device.DeviceState.DeviceAlarm: return "red";
                default: return "lightblue"; // all other states
            }
        }

        /// <summary>
        /// Counts the logged transitions of this one device into ds, not the time it spent there.
        /// For example, a history of Normal, Fault, Normal gives an OK count of 2 and a fault count
        /// of 1.
        /// </summary>
        private int DeviceStatusCount(Device d, Device.DeviceState ds)
        {
            int count = 0;
            // Write calls this while already holding the Devices lock, which sets the
            // Devices-then-Events lock order.
            lock (Log.Events)
            {
                foreach (LogEvent le in Log.Events)
                {
                    LogEvent.DeviceStateChange ds_le = le as LogEvent.DeviceStateChange;
                    if ((ds_le != null) && ds_le.Device == d && ds_le.NewState == ds)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts transitions into ds across all devices, for the summary's events column.
        /// </summary>
        private int EventCount(Device.DeviceState ds)
        {
            int count = 0;
            lock (Log.Events)
            {
                foreach (LogEvent le in Log.Events)
                {
                    LogEvent.DeviceStateChange ds_le = le as LogEvent.DeviceStateChange;
                    if ((ds_le != null) && ds_le.NewState == ds)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Counts every state-change entry whatever its new state; general and IO entries are
        /// excluded. This feeds the Total row.
        /// </summary>
        private int EventCount()
        {
            int count = 0;
            lock (Log.Events)
            {
                foreach (LogEvent le in Log.Events)
                {
                    LogEvent.DeviceStateChange ds_le = le as LogEvent.DeviceStateChange;
                    if (ds_le != null)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Uses each device's current State, not the log, for the summary's devices column.
        /// </summary>
        private int StatusCount(Device.DeviceState ds)
        {
            int count = 0;
            lock (Devices)
            {
                foreach (Device d in Devices)
                {
                    if (d.State == ds)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public void Write()
        {
            // The head and styles come first. The device table and the summary table follow, and
            // the document is closed at the end.
            File.WriteLine("<html xmlns=\"http://www.w3.org/1999/xhtml\">");
            File.WriteLine("<head>");
            File.WriteLine("<title>{0} - {1}</title>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopStatusTitle,
                    Log.StartTime.ToString());
            File.WriteLine("<style type=\"text/css\"><!--\r\n{0}\r\n--></style>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopStatusStyles);
            File.WriteLine("</head>");

            File.WriteLine("<body>");

            File.WriteLine("<table class=\"deviceTable\">");

            File.WriteLine("<caption>{0}</caption>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesCaption );
            File.WriteLine("<tr>");
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesAddress );
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesType );
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesAV0 );
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesAV1);
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesState );
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesOkCount );
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesFaultCount);
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesPreAlarmCount);
            File.WriteLine("<th>{0}</th>", Lorletor.LoopTester.Properties.ReportContent.LoopStatusDevicesAlarmCount );
            File.WriteLine("</tr>");

            // The Devices lock is held for the whole device table, including the log scans made
            // for each row.
            lock (Devices)
            {
                foreach (Device d in Devices)
                {
                    // If working out the row colour throws, because reading State failed, the row
                    // falls back to a silver background.
                    try
                    {
                        File.WriteLine("<tr style=\"background-color: {0};\">", StateColour(d.State));
                    }
                    catch
                    {
                        File.WriteLine("<tr style=\"background-color: silver;\">");
                    }
                    File.WriteLine("<td class=\"address\">{0}</td>", d.Address);
                    File.WriteLine("<td class=\"type\">{0}</td>", d.DeviceTypeName);
                    File.WriteLine("<td class=\"av0\">{0}</td>",
                        d.AnalogueValue0Display);
                    File.WriteLine("<td class=\"av1\">{0}</td>",
                        d.AnalogueValue1Display);
                    try
                    {
                        File.WriteLine("<td class=\"state\">{0}</td>", d.State);
                    }
                    catch
                    {
                        // do nothing, device is an unknown state.
                    }
                    // The four count cells follow the heading order: OK, fault, pre-alarm, alarm.
                    File.WriteLine("<td class=\"okcount\">{0}</td>",
                        DeviceStatusCount(d, Device.DeviceState.DeviceNormal));
                    File.WriteLine("<td class=\"faultcount\">{0}</td>",
                        DeviceStatusCount(d, Device.DeviceState.DeviceFault));
                    File.WriteLine("<td class=\"prealarmcount\">{0}</td>",
                        DeviceStatusCount(d, Device.DeviceState.DevicePreAlarm));
                    File.WriteLine("<td class=\"alarmcount\">{0}</td>",
                        DeviceStatusCount(d, Device.DeviceState.DeviceAlarm));
                    File.WriteLine("</tr>");
                }
            }
            File.WriteLine("</table>");

            // Each row sets the number of devices now in a state beside the number of logged
            // transitions into it.
            File.WriteLine("<table class=\"loopsummary\">");
            File.WriteLine("<caption>{0}</caption>",
                Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryCaption);
            File.WriteLine(
                    "<tr><th>{0}</th><th>{1}</th><th>{2}</th></tr>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryState,
                    Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryDevices,
                    Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryEvents);
            summaryRow(Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryOK,
                        StatusCount(Device.DeviceState.DeviceNormal),
                        EventCount(Device.DeviceState.DeviceNormal));
            summaryRow(Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryFault,
                        StatusCount(Device.DeviceState.DeviceFault),
                        EventCount(Device.DeviceState.DeviceFault));
            summaryRow(Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryPreAlarm,
                        StatusCount(Device.DeviceState.DevicePreAlarm),
                        EventCount(Device.DeviceState.DevicePreAlarm));
            summaryRow(Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryAlarm,
                        StatusCount(Device.DeviceState.DeviceAlarm),
                        EventCount(Device.DeviceState.DeviceAlarm));
            // Devices.Count includes devices in states outside the four rows, so the total can
            // exceed their sum. With 10 devices, 7 normal, 1 in fault and 2 in some other state,
            // the rows read 7, 1, 0, 0 and the total reads 10.
            summaryRow(Lorletor.LoopTester.Properties.ReportContent.LoopStatusSummaryTotal,
                        Devices.Count,
                        EventCount());
            File.WriteLine("</table>");

            File.WriteLine("</body>");
            File.WriteLine("</html>");
        }

        /// <summary>
        /// Writes one row of three cells: the label, the device count and the event count.
        /// </summary>
        private void summaryRow(string attrib, int devs, int evs )
        {
            File.WriteLine(
                    "<tr><td class=\"attrib\">{0}</td><td class=\"value\">{1}</td><td class=\"value\">{2}</td></tr>",
                    attrib,
                    devs,
                    evs);
        }
    }
}
