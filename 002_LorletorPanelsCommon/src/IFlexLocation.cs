/*
 * Declares a location in a panel network as ten numbered coordinates: network, panel, board, loop,
 * device, zone, channel, ZA, ZS and line. Each coordinate is exposed both as a plain int and as a
 * nullable int. Read-only flags then report which combination of coordinates the location refers
 * to.
 */
using System;

namespace Lorletor.Panels.Common
{
    public interface IFlexLocation
    {
        int NetworkAddress { get; set; }
        int PanelAddress { get; set; }
        int Board { get; set; }
        int LoopNumber { get; set; }
        int DeviceAddress { get; set; }
        int ZoneNumber { get; set; }
        int ChannelNumber { get; set; }
        int ZANumber { get; set; }
        int ZSNumber { get; set; }
        int LineNumber { get; set; }


        /// <summary>
        /// Nullable counterparts of the ten int properties above, in the same order; how each pair
        /// relates is left to the implementer.
        /// </summary>
        Nullable<int> NetworkAddressNulled { get; set; }
        Nullable<int> PanelAddressNulled { get; set; }
        Nullable<int> BoardNulled { get; set; }
        Nullable<int> LoopNumberNulled { get; set; }
        Nullable<int> DeviceAddressNulled { get; set; }
        Nullable<int> ZoneNumberNulled { get; set; }
        Nullable<int> ChannelNumberNulled { get; set; }
        Nullable<int> ZANumberNulled { get; set; }
        Nullable<int> ZSNumberNulled { get; set; }
        Nullable<int> LineNumberNulled { get; set; }


        /// <summary>
        /// Read-only tests naming the kind of location, from a whole panel down to a device on a
        /// board line; the interface fixes only their names.
        /// </summary>
        Boolean IsOnAPanel { get; }
        Boolean IsOnAPanelChannel { get; }
        Boolean IsOnAPanelBoard { get; }
        Boolean IsOnAPanelBoardChannel { get; }
        Boolean IsOnAPanelBoardLine { get; }
        Boolean IsOnAPanelBoardZS { get; }
        Boolean IsOnAPanelBoardLineDevice { get; }
        Boolean IsOnALoop { get; }
        Boolean IsOnADevice { get; }
        Boolean IsOnAZone { get; }
        Boolean IsOnAZA { get; }
        Boolean IsOnAZS { get; }
        Boolean IsOnAPanelZone { get; }
        Boolean IsOnAPanelZA { get; }
        Boolean IsOnAPanelZS { get; }
    }
}
