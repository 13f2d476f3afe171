using System;
using System.Collections.Generic;
using static Lorletor.Devices.Common.LoopConnector;
using Lorletor.Devices.Common;

namespace Lorletor.LoopTester
{
    /// <summary>
    /// An event stamped log of IO events/device events that can be viewed
    /// or saved as a number of different report formats.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Fixed when the log is created. The report titles show it.
        /// </summary>
        public readonly DateTime StartTime = DateTime.Now;

        /// <summary>
        /// Write a log entry.
        /// </summary>
        /// <param name="le">The log event of type <see cref="LogEvent"/> to write.</param>
        public void WriteEntry(LogEvent le)
        {
            // Writers and StatusWriter lock this same list while they enumerate it. Taking the
            // lock here keeps an entry from being added while a report is being written.
            lock (events)
            {
                events.Add(le);
            }
            return;
        }

        /// <summary>
        /// The current log size in events/state change entries
        /// </summary>
        public int LogSize
        {
            get
            {
                // Read without the lock, so the value can be out of date by the time it is used.
                return events.Count;
            }
        }

        /// <summary>
        /// Retrieve the log events/state changes.
        /// This access is provided for writer classes only.
        /// </summary>
        public List<LogEvent> Events
        {
            // This hands out the live list, not a copy. Callers must lock it, as WriteEntry does,
            // before enumerating it.
            get
            {
                return events;
            }
        }
               
        private List<LogEvent> events = new List<LogEvent>();
    }
}
