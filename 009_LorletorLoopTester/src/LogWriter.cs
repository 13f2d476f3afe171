/*
 * Serialises a Log's events to a caller-supplied StreamWriter. Write runs in a fixed order:
 * WriteHeader, then WriteEvent for each event matching the filter, then WriteFooter. Subclasses
 * supply only those three steps. Html builds a three-column table of time, event and detail. Write
 * neither flushes nor closes the writer, so that is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lorletor.LoopTester
{
    /// <summary>
    /// A mechanism to serialise a <see cref="Log"/> to a file.
    /// </summary>
    public abstract class LogWriter
    {
        protected StreamWriter File;
        protected Log Log;

        /// <summary>
        /// Because the constructor is private, only types nested in LogWriter, such as Html, can
        /// derive from it.
        /// </summary>
        private LogWriter( StreamWriter file, Log log )
        {
            File = file;
            Log = log;
            return;
        }

        protected abstract void WriteHeader();

        /// <summary>
        /// Filter output based on:
        /// any of matching System.Type entries
        /// </summary>
        /// <param name="filter">The types of events to write out</param>
        public void Write( List<Type> filter )
        {
            WriteHeader();
            // This is the same list object Log.WriteEntry locks, so no entries can be added while
            // the loop runs.
            lock( Log.Events )
            {
                foreach( LogEvent le in Log.Events )
                {
                    // The break writes each event at most once, even if it matches several types.
                    // An empty filter outputs only the header and footer. A filter holding
                    // typeof(LogEvent) matches every entry, and one holding
                    // typeof(LogEvent.General) writes only general entries.
                    foreach( Type t in filter )
                    {
                        if (t.IsInstanceOfType( le ) )
                        {
                            WriteEvent(le);
                            break;
                        }
                    }
                }
            }
            WriteFooter();
            return;
        }

        protected abstract void WriteEvent(LogEvent le);

        protected abstract void WriteFooter();
        
        public class Html : LogWriter
        {
            public Html( StreamWriter file, Log log )
                : base( file, log )
            {
                return;
            }

            /// <summary>
            /// Opens html, head, body and the table, and writes its column headings. These are left
            /// open for WriteEvent's rows and closed by WriteFooter. The date appears only in the
            /// title, through StartTime.
            /// </summary>
            protected override void WriteHeader()
            {
                File.WriteLine( "<html xmlns=\"http://www.w3.org/1999/xhtml\">" );

                File.WriteLine( "<head>" );
                File.WriteLine( "<title>{0} - {1}</title>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopHistoryTitle,
                    Log.StartTime.ToString() );
                File.WriteLine( "<style type=\"text/css\"><!--\r\n{0}\r\n--></style>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopHistoryStyles );
                File.WriteLine( "</head>" );

                File.WriteLine( "<body>" );

                File.WriteLine( "<table class=\"loopHistory\">" );

                File.WriteLine( "<tr>" );
                File.WriteLine( "<th>{0}</th>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopHistoryLogTime );
                File.WriteLine( "<th>{0}</th>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopHistoryLogEvent );
                File.WriteLine( "<th>{0}</th>",
                    Lorletor.LoopTester.Properties.ReportContent.LoopHistoryLogDetail );
                File.WriteLine( "</tr>" );
                return;
            }

            protected override void WriteEvent(LogEvent le)
            {
                File.WriteLine( "<tr>" );
                // Only the short time is shown, so entries from different days can't be told apart
                // in this column.
                File.WriteLine( "<td class=\"time\">{0}</td>",
                    le.Stamp.ToShortTimeString() );

                string ev = le.Event;
                string detail = le.Detail;

                // General events return a null Detail. Spanning two columns keeps every row at
                // three cells.
                if (detail == null)
                {
                    // fewer columns
                    File.WriteLine( "<td colspan=\"2\" class=\"event\">{0}</td>",
                        ev );
                }
                else
                {
                    File.WriteLine( "<td class=\"event\">{0}</td>",
                        ev );
                    File.WriteLine( "<td class=\"detail\">{0}</td>",
                        detail );
                }

                File.WriteLine( "</tr>" );
            }

            protected override void WriteFooter()
            {
                File.WriteLine( "</table>" );
                File.WriteLine( "</body>" );
                File.WriteLine( "</html>" );
            }
        }
    }
}
