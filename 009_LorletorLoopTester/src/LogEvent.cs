using System;
using static Lorletor.Devices.Common.LoopConnector;
using Lorletor.Devices.Common;

namespace Lorletor.LoopTester
{
    /// <summary>
    /// Base type for log entries. Each entry gives a short Event text and an optional Detail; the
    /// HTML writer uses them as table columns.
    /// </summary>
    public abstract class LogEvent
    {
        /// <summary>
        /// Set when the entry is constructed, not when it is written to the log.
        /// </summary>
        public readonly DateTime Stamp = DateTime.Now;

        /// <summary>
        /// A short description of the event.
        /// </summary>
        public abstract string Event
        {
            get;
        }

        /// <summary>
        /// Further details of the event, or null if there are none.
        /// </summary>
        public abstract string Detail
        {
            get;
        }

        /// <summary>
        /// Represent an IO event on the loop connector.
        /// </summary>
        public class CommIo : LogEvent
        {
            public readonly CommDirection Dir;
            public readonly byte Data;
            public CommIo(CommDirection dir, byte data)
            {
                Dir = dir;
                Data = data;
                return;
            }

            public override string Detail
            {
                get
                {
                    // Two upper-case hex digits, e.g. data 10 gives "0x0A".
                    return string.Format("0x{0:X2}", Data);
                }
            }

            public override string Event
            {
                get
                {
                    return Dir.ToString();
                }
            }

            public override string ToString()
            {
                return string.Format("{0} : {1}\t0x{2:X2}", Stamp, Dir, Data);
            }
        }

        /// <summary>
        /// Represent a general informational log entry.
        /// </summary>
        public class General : LogEvent
        {
            public readonly string Text;
            public General(string text)
            {
                Text = text;
                return;
            }

            public override string Event
            {
                get
                {
                    return Text;
                }
            }

            /// <summary>
            /// A general event has no details.
            /// </summary>
            public override string Detail
            {
                get 
                {
                    // A null Detail makes the HTML writer merge the event and detail cells into
                    // one.
                    return null;
                }
            }

            public override string ToString()
            {
                return string.Format("{0} : {1}", Stamp, Text);
            }
        }

        /// <summary>
        /// Log a device state change.
        /// </summary>
        public class DeviceStateChange : LogEvent
        {
            public readonly Device.DeviceState NewState;
            public readonly Device Device;
            public DeviceStateChange(Device dev)
            {
                Device = dev;
                // The state is copied when the entry is created, so later state changes do not
                // alter this entry. The device itself is kept as a reference, so its address and
                // type name are read when the entry is output.
                NewState = dev.State;
                return;
            }

            /// <summary>
            /// A standard message describes the address that has changed state.
            /// </summary>
            public override string Event
            {
                get 
                {
                    return string.Format(Lorletor.LoopTester.Properties.ReportContent.LoopHistoryStateEvent,
                        Device.Address);
                }
            }

            /// <summary>
            /// The new state of the device
            /// </summary>
            public override string Detail
            {
                get 
                {
                    return NewState.ToString();
                }
            }

            public override string ToString()
            {
                return string.Format(Lorletor.LoopTester.Properties.ReportContent.LoopHistoryStateMessage,
                    Stamp,
                    Device.Address,
                    Device.DeviceTypeName,
                    Device.sGetStatusText(NewState)
                    );
            }
        }
    }
}
