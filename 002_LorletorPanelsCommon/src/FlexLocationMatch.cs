/*
 * Holds a location pattern of ten integer parts: network, panel, board, loop, device, zone,
 * channel, ZA, ZS and line. A part below its threshold counts as unset. XML serialization and the
 * settings base class copy, compare and hash only the raw integers. The Nulled, Use and IsOn
 * members are views computed from those integers, and each setter announces its own change and its
 * Use flag's, which keeps the editor built by GenerateUIMap in step. IsWithin and the IsOn methods
 * compare locations, GenerateFlexLocation turns the pattern into a typed FlexLocation, and the
 * nested MatchSet pairs FlexLocation keys with items and yields those that fit a criteria
 * location.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lorletor.Utils;
using Utils = Lorletor.Utils;

namespace Lorletor.Panels.Common
{
    /// <summary>
    /// Serialized as a NetworkLocation element whose parts are attributes. Every derived view is
    /// XmlIgnore, so only the ten raw integers round-trip through XML.
    /// </summary>
    [XmlRoot("NetworkLocation")]
    public class FlexLocationMatch: Settings, ISettingsUIMap, IFlexLocation
    {
        /// <summary>
        /// A new instance selects network 0 and sets every other part to -1, so UseNetworkAddress
        /// starts true and IsWithin against a fresh instance reduces to a network comparison. The
        /// assignments go through the setters, so xPropertyChanged runs for every part except the
        /// network, whose field already holds 0.
        /// </summary>
        public FlexLocationMatch()
        {
            NetworkAddress = 0;
            PanelAddress = -1;
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }


        #region Members
        /// <summary>
        /// Backing fields for the ten parts. The code writes -1 for unset. Network and board count
        /// as set from 0 and every other part from 1, and these thresholds recur in the Nulled,
        /// Use, IsOn, ToString and editor members.
        /// </summary>
        int mNetworkAddress;
        int mPanelAddress;
        int mBoard;
        int mLoopNumber;
        int mDeviceAddress;
        int mZoneNumber;
        int mChannelNumber;
        int mZANumber;
        int mZSNumber;
        int mLineNumber;
        #endregion

        #region Properties
        /// <summary>
        /// Each raw property is serialized under a short attribute name. The setter returns without
        /// calling xPropertyChanged when the value is unchanged. Otherwise it stores the value and
        /// announces both this property and UseNetworkAddress, because the Use flag is computed
        /// from it.
        /// </summary>
        [XmlAttribute("Network")]
        public int NetworkAddress {
            get { return mNetworkAddress; }
            set {
                if (mNetworkAddress == value) return;
                mNetworkAddress = value;
                xPropertyChanged("NetworkAddress");
                xPropertyChanged("UseNetworkAddress");
            }
        }

        /// <summary>
        /// A PanelAddress of 0 is stored as given but counts as unset everywhere, because panel
        /// parts start at 1.
        /// </summary>
        [XmlAttribute("Panel")]
        public int PanelAddress {
            get { return mPanelAddress; }
            set {
                if (mPanelAddress == value)
                    return;

                mPanelAddress = value;
                xPropertyChanged("PanelAddress");
                xPropertyChanged("UsePanelAddress");
            }
        }

        /// <summary>
        /// Board shares the network's threshold of 0, so board 0 is a real, set board.
        /// </summary>
        [XmlAttribute("Board")]
        public int Board {
            get { return mBoard; }
            set {
                if (mBoard == value) return;
                mBoard = value;
                xPropertyChanged("Board");
                xPropertyChanged("UseBoard");
            }
        }

        [XmlAttribute("Loop")]
        public int LoopNumber {
            get { return mLoopNumber; }
            set {
                if (mLoopNumber == value) return;
                mLoopNumber = value;
                xPropertyChanged("LoopNumber");
                xPropertyChanged("UseLoopNumber");
            }
        }

        /// <summary>
        /// DeviceAddress belongs to two chains: IsOnDevice pairs it with a loop, and
        /// IsOnPanelBoardLineDevice pairs it with a board and line.
        /// </summary>
        [XmlAttribute("Device")]
        public int DeviceAddress {
            get { return mDeviceAddress; }
            set {
                if (mDeviceAddress == value) return;
                mDeviceAddress = value;
                xPropertyChanged("DeviceAddress");
                xPropertyChanged("UseDeviceAddress");
            }
        }

        [XmlAttribute("Zone")]
        public int ZoneNumber {
            get { return mZoneNumber; }
            set {
                if (mZoneNumber == value) return;
                mZoneNumber = value;
                xPropertyChanged("ZoneNumber");
                xPropertyChanged("UseZoneNumber");
            }
        }

        [XmlAttribute("Channel")]
        public int ChannelNumber {
            get { return mChannelNumber; }
            set {
                if (mChannelNumber == value) return;
                mChannelNumber = value;
                xPropertyChanged("ChannelNumber");
                xPropertyChanged("UseChannelNumber");
            }
        }

        [XmlAttribute("ZA")]
        public int ZANumber {
            get { return mZANumber; }
            set {
                if (mZANumber == value) return;
                mZANumber = value;
                xPropertyChanged("ZANumber");
                xPropertyChanged("UseZANumber");
            }
        }

        [XmlAttribute("ZS")]
        public int ZSNumber {
            get { return mZSNumber; }
            set {
                if (mZSNumber == value) return;
                mZSNumber = value;
                xPropertyChanged("ZSNumber");
                xPropertyChanged("UseZSNumber");
            }
        }

        /// <summary>
        /// LineNumber is last in the text forms and the editor, but the XML attribute order follows
        /// property order.
        /// </summary>
        [XmlAttribute("Line")]
        public int LineNumber {
            get { return mLineNumber; }
            set {
                if (mLineNumber == value) return;
                mLineNumber = value;
                xPropertyChanged("LineNumber");
                xPropertyChanged("UseLineNumber");
            }
        }

        /// <summary>
        /// Nullable view for editors: a value below 0 reads as null, and writing null or a negative
        /// value stores -1. Example: NetworkAddress 3 reads 3; writing -5 stores -1, which then
        /// reads null.
        /// </summary>
        [XmlIgnore]
        public int? NetworkAddressNulled {
            get { return NetworkAddress < 0 ? null : (int?)NetworkAddress; }
            set {
                if (value == null || value < 0) NetworkAddress = -1;
                else NetworkAddress = (int)value;
            }
        }

        /// <summary>
        /// Panel uses threshold 1, so PanelAddress 0 reads as null and writing 0 stores -1. A round
        /// trip through this view therefore turns 0 into -1.
        /// </summary>
        [XmlIgnore]
        public int? PanelAddressNulled {
            get { return PanelAddress < 1 ? null : (int?)PanelAddress; }
            set {
                if (value == null || value < 1) PanelAddress = -1;
                else PanelAddress = (int)value;
            }
        }

        /// <summary>
        /// Board uses the network's threshold of 0, so board 0 survives a round trip through this
        /// view.
        /// </summary>
        [XmlIgnore]
        public int? BoardNulled {
            get { return Board < 0 ? null : (int?)Board; }
            set {
                if (value == null || value < 0) Board = -1;
                else Board = (int)value;
            }
        }

        /// <summary>
        /// Loop and every part after it use threshold 1, like the panel.
        /// </summary>
        [XmlIgnore]
        public int? LoopNumberNulled {
            get { return LoopNumber < 1 ? null : (int?)LoopNumber; }
            set {
                if (value == null || value < 1) LoopNumber = -1;
                else LoopNumber = (int)value;
            }
        }

        [XmlIgnore]
        public int? DeviceAddressNulled {
            // GenerateFlexLocation copies parts through these views, so a device below 1 reaches
            // the FlexLocation as null rather than as its raw value.
            get { return DeviceAddress < 1 ? null : (int?)DeviceAddress; }
            set {
                if (value == null || value < 1) DeviceAddress = -1;
                else DeviceAddress = (int)value;
            }
        }

        [XmlIgnore]
        public int? ZoneNumberNulled {
            get { return ZoneNumber < 1 ? null : (int?)ZoneNumber; }
            set {
                if (value == null || value < 1) ZoneNumber = -1;
                else ZoneNumber = (int)value;
            }
        }

        [XmlIgnore]
        public int? ChannelNumberNulled {
            get { return ChannelNumber < 1 ? null : (int?)ChannelNumber; }
            set {
                if (value == null || value < 1) ChannelNumber = -1;
                else ChannelNumber = (int)value;
            }
        }

        [XmlIgnore]
        public int? ZANumberNulled {
            get { return ZANumber < 1 ? null : (int?)ZANumber; }
            set {
                if (value == null || value < 1) ZANumber = -1;
                else ZANumber = (int)value;
            }
        }

        [XmlIgnore]
        public int? ZSNumberNulled {
            get { return ZSNumber < 1 ? null : (int?)ZSNumber; }
            set {
                if (value == null || value < 1) ZSNumber = -1;
                else ZSNumber = (int)value;
            }
        }

        [XmlIgnore]
        public int? LineNumberNulled {
            get { return LineNumber < 1 ? null : (int?)LineNumber; }
            set {
                if (value == null || value < 1) LineNumber = -1;
                else LineNumber = (int)value;
            }
        }

        /// <summary>
        /// Checkbox view of the network part: true when NetworkAddress is 0 or more. Setting the
        /// flag to its current value does nothing, so an existing address survives re-checking.
        /// Switching it on stores 0 and switching it off stores -1. Example: with address 4,
        /// setting false gives -1, and setting true again gives 0, not 4.
        /// </summary>
        [XmlIgnore]
        public bool UseNetworkAddress {
            get { return NetworkAddress >= 0; }
            set {
                if (value == UseNetworkAddress) return;
                if (value == true)
                    NetworkAddress = 0;
                else
                    NetworkAddress = -1;
            }
        }

        /// <summary>
        /// Same pattern with threshold 1: switching on stores 1, the lowest valid panel, and a
        /// PanelAddress of 0 reads as off.
        /// </summary>
        [XmlIgnore]
        public bool UsePanelAddress {
            get { return PanelAddress >= 1; }
            set {
                if (value == UsePanelAddress) return;
                if (value == true)
                    PanelAddress = 1;
                else
                    PanelAddress = -1;
            }
        }

        /// <summary>
        /// Switching the board on stores 0, because board 0 is valid.
        /// </summary>
        [XmlIgnore]
        public bool UseBoard {
            get { return Board >= 0; }
            set {
                if (value == UseBoard) return;
                if (value == true)
                    Board = 0;
                else
                    Board = -1;
            }
        }

        /// <summary>
        /// Loop and the parts after it switch on to 1 and off to -1, and read as on from 1 upward.
        /// </summary>
        [XmlIgnore]
        public bool UseLoopNumber {
            get { return LoopNumber >= 1; }
            set {
                if (value == UseLoopNumber) return;
                if (value == true)
                    LoopNumber = 1;
                else
                    LoopNumber = -1;
            }
        }

        [XmlIgnore]
        public bool UseDeviceAddress {
            get { return DeviceAddress >= 1; }
            set {
                if (value == UseDeviceAddress) return;
                if (value == true)
                    DeviceAddress = 1;
                else
                    DeviceAddress = -1;
            }
        }

        [XmlIgnore]
        public bool UseZoneNumber {
            get { return ZoneNumber >= 1; }
            set {
                if (value == UseZoneNumber) return;
                if (value == true)
                    ZoneNumber = 1;
                else
                    ZoneNumber = -1;
            }
        }
        [XmlIgnore]
        public bool UseChannelNumber {
            get { return ChannelNumber >= 1; }
            set {
                if (value == UseChannelNumber) return;
                if (value == true)
                    ChannelNumber = 1;
                else
                    ChannelNumber = -1;
            }
        }

        [XmlIgnore]
        public bool UseZANumber {
            get { return ZANumber >= 1; }
            set {
                if (value == UseZANumber) return;
                if (value == true)
                    ZANumber = 1;
                else
                    ZANumber = -1;
            }
        }

        [XmlIgnore]
        public bool UseZSNumber {
            get { return ZSNumber >= 1; }
            set {
                if (value == UseZSNumber) return;
                if (value == true)
                    ZSNumber = 1;
                else
                    ZSNumber = -1;
            }
        }

        [XmlIgnore]
        public bool UseLineNumber {
            get { return LineNumber >= 1; }
            set {
                if (value == UseLineNumber) return;
                if (value == true)
                    LineNumber = 1;
                else
                    LineNumber = -1;
            }
        }

        /// <summary>
        /// Shape predicates used by IsWithin, GenerateFlexLocation and MatchSet. They test only
        /// which parts are set, never the network, and every combined form also needs the panel to
        /// be 1 or more.
        /// </summary>
        [XmlIgnore]
        public bool IsOnAPanel { get { return PanelAddress >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelChannel { get { return PanelAddress >= 1 && ChannelNumber >= 1; } }
        /// <summary>
        /// Example: panel 2 with board 0 passes IsOnAPanelBoard, because the board threshold is 0.
        /// </summary>
        [XmlIgnore]
        public bool IsOnAPanelBoard { get { return PanelAddress >= 1 && Board >= 0; } }
        [XmlIgnore]
        public bool IsOnAPanelBoardChannel { get { return PanelAddress >= 1 && Board >= 0 && ChannelNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelBoardLine { get { return PanelAddress >= 1 && Board >= 0 && LineNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelBoardZS { get { return PanelAddress >= 1 && Board >= 0 && ZSNumber >= 1; } }
        /// <summary>
        /// Line-based shapes require a board, while the loop-based shapes below do not.
        /// </summary>
        [XmlIgnore]
        public bool IsOnAPanelBoardLineDevice { get { return PanelAddress >= 1 && Board >= 0 && LineNumber >= 1 && DeviceAddress >= 1; } }
        /// <summary>
        /// IsOnALoop ignores the board. IsOnADevice adds the device, so any location passing
        /// IsOnADevice also passes IsOnALoop and IsOnAPanel.
        /// </summary>
        [XmlIgnore]
        public bool IsOnALoop { get { return PanelAddress >= 1 && LoopNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnADevice { get { return PanelAddress >= 1 && LoopNumber >= 1 && DeviceAddress >= 1; } }

        /// <summary>
        /// These three need no panel. A location with panel -1 and zone 5 passes IsOnAZone but not
        /// IsOnAPanelZone.
        /// </summary>
        [XmlIgnore]
        public bool IsOnAZone { get { return ZoneNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAZA { get { return ZANumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAZS { get { return ZSNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelZone { get { return PanelAddress >= 1 && ZoneNumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelZA { get { return PanelAddress >= 1 && ZANumber >= 1; } }
        [XmlIgnore]
        public bool IsOnAPanelZS { get { return PanelAddress >= 1 && ZSNumber >= 1; } }

        /// <summary>
        /// Read-only string views for binding or display. AsStringLong goes through the virtual
        /// ToStringLong, so a derived type changes the long text there.
        /// </summary>
        [XmlIgnore]
        public string AsString { get { return ToString(); } }

        [XmlIgnore]
        public string AsStringLong { get { return ToStringLong(); } }

        #endregion

        #region Functions

        /// <summary>
        /// The IsOn methods compare raw values for exact equality, so unset parts take part as
        /// their stored value. Two locations that both hold -1 for a part agree on it.
        /// </summary>
        public bool IsOnNetwork(int network) {
            return NetworkAddress == network;
        }
        /// <summary>
        /// The IFlexLocation overloads read the same parts from rhs without a null check, so rhs
        /// must not be null.
        /// </summary>
        public bool IsOnNetwork(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress;
        }

        /// <summary>
        /// Network and panel must both match, and nothing else is compared, so any board, loop or
        /// device on that panel passes.
        /// </summary>
        public bool IsOnPanel(int network, int panel) {
            return NetworkAddress == network
                && PanelAddress == panel;
        }
        public bool IsOnPanel(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress;
        }

        /// <summary>
        /// Example: IsOnPanelChannel(0, 3, -1) holds for network 0, panel 3 with the channel unset
        /// at -1.
        /// </summary>
        public bool IsOnPanelChannel(int network, int panel, int channel) {
            return NetworkAddress == network
                && PanelAddress == panel
                && ChannelNumber == channel;
        }
        public bool IsOnPanelChannel(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && ChannelNumber == rhs.ChannelNumber;
        }

        /// <summary>
        /// Board alone under a panel. Loop, channel and the other parts are ignored.
        /// </summary>
        public bool IsOnPanelBoard(int network, int panel, int board) {
            return NetworkAddress == network
                && PanelAddress == panel
                && Board == board;
        }
        public bool IsOnPanelBoard(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && Board == rhs.Board;
        }

        public bool IsOnPanelBoardChannel(int network, int panel, int board, int channel) {
            return NetworkAddress == network
                && PanelAddress == panel
                && Board == board
                && ChannelNumber == channel;
        }
        public bool IsOnPanelBoardChannel(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && Board == rhs.Board
                && ChannelNumber == rhs.ChannelNumber;
        }

        /// <summary>
        /// Line-based chain of panel, board and line, with no loop involved.
        /// </summary>
        public bool IsOnPanelBoardLine(int network, int panel, int board, int line) {
            return NetworkAddress == network
                && PanelAddress == panel
                && Board == board
                && LineNumber == line;
        }
        public bool IsOnPanelBoardLine(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && Board == rhs.Board
                && LineNumber == rhs.LineNumber;
        }

        public bool IsOnPanelBoardZS(int network, int panel, int board, int zs) {
            return NetworkAddress == network
                && PanelAddress == panel
                && Board == board
                && ZSNumber == zs;
        }
        public bool IsOnPanelBoardZS(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && Board == rhs.Board
                && ZSNumber == rhs.ZSNumber;
        }

        /// <summary>
        /// Extends the line chain with the device. Only the parent differs from the loop chain in
        /// IsOnDevice.
        /// </summary>
        public bool IsOnPanelBoardLineDevice(int network, int panel, int board, int line, int device) {
            return NetworkAddress == network
                && PanelAddress == panel
                && Board == board
                && LineNumber == line
                && DeviceAddress == device;
        }
        public bool IsOnPanelBoardLineDevice(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && Board == rhs.Board
                && LineNumber == rhs.LineNumber
                && DeviceAddress == rhs.DeviceAddress;
        }

        /// <summary>
        /// The panel forms of ZA, ZS and zone compare the network, the panel and that one number.
        /// </summary>
        public bool IsOnPanelZA(int network, int panel, int za) {
            return NetworkAddress == network
                && PanelAddress == panel
                && ZANumber == za;
        }
        public bool IsOnPanelZA(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && ZANumber == rhs.ZANumber;
        }

        public bool IsOnPanelZS(int network, int panel, int zs) {
            return NetworkAddress == network
                && PanelAddress == panel
                && ZSNumber == zs;
        }
        public bool IsOnPanelZS(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && ZSNumber == rhs.ZSNumber;
        }

        public bool IsOnPanelZone(int network, int panel, int zone) {
            return NetworkAddress == network
                && PanelAddress == panel
                && ZoneNumber == zone;
        }
        public bool IsOnPanelZone(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && ZoneNumber == rhs.ZoneNumber;
        }

        /// <summary>
        /// The zone, ZA and ZS forms skip the panel, so the same number on two panels of one
        /// network matches.
        /// </summary>
        public bool IsOnZone(int network, int zoneNo) {
            return NetworkAddress == network
                && ZoneNumber == zoneNo;
        }
        public bool IsOnZone(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && ZoneNumber == rhs.ZoneNumber;
        }

        public bool IsOnZA(int network, int zaNo) {
            return NetworkAddress == network
                && ZANumber == zaNo;
        }
        public bool IsOnZA(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && ZANumber == rhs.ZANumber;
        }

        public bool IsOnZS(int network, int zsNo) {
            return NetworkAddress == network
                && ZSNumber == zsNo;
        }
        public bool IsOnZS(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && ZSNumber == rhs.ZSNumber;
        }

        /// <summary>
        /// IsOnLoop ignores the board, so a loop is identified by network, panel and loop number
        /// alone.
        /// </summary>
        public bool IsOnLoop(int network, int panel, int loop) {
            return NetworkAddress == network
                && PanelAddress == panel
                && LoopNumber == loop;
        }
        public bool IsOnLoop(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && LoopNumber == rhs.LoopNumber;
        }

        /// <summary>
        /// Adds the device to the loop comparison. A location whose device matches but whose loop
        /// differs fails.
        /// </summary>
        public bool IsOnDevice(int network, int panel, int loop, int device) {
            return NetworkAddress == network
                && PanelAddress == panel
                && LoopNumber == loop
                && DeviceAddress == device;
        }
        public bool IsOnDevice(IFlexLocation rhs) {
            return NetworkAddress == rhs.NetworkAddress
                && PanelAddress == rhs.PanelAddress
                && LoopNumber == rhs.LoopNumber
                && DeviceAddress == rhs.DeviceAddress;
        }

        /// <summary>
        /// Tests whether this location falls inside the pattern rhs. The network must match first.
        /// Then the first shape rhs passes, in the order written, decides which parts are compared,
        /// and parts of this location beyond that shape are ignored. Example: rhs at network 0,
        /// panel 2, loop 3 fails IsOnADevice and passes IsOnALoop, so a location at network 0,
        /// panel 2, loop 3, device 5 is within it. A rhs with nothing set past the network accepts
        /// every location on that network.
        /// </summary>
        public bool IsWithin(FlexLocationMatch rhs) {
            if (NetworkAddress != rhs.NetworkAddress)
                return false;

            // The order matters when rhs has several parts set. A rhs with panel, loop and channel
            // takes the loop branch, and its channel is never compared. Board-channel is tested
            // before board-line-device, so a rhs with board, channel, line and device is compared
            // on the channel only. The panel-zone branch compares panel and zone directly because
            // the network was checked above.
            if(rhs.IsOnADevice) return IsOnDevice(rhs);
            else if(rhs.IsOnALoop) return IsOnLoop(rhs);
            else if(rhs.IsOnAPanelBoardChannel) return IsOnPanelBoardChannel(rhs);
            else if(rhs.IsOnAPanelBoardLineDevice) return IsOnPanelBoardLineDevice(rhs);
            else if(rhs.IsOnAPanelBoardLine) return IsOnPanelBoardLine(rhs);
            else if(rhs.IsOnAPanelBoardZS) return IsOnPanelBoardZS(rhs);
            else if(rhs.IsOnAPanelChannel) return IsOnPanelChannel(rhs);
            else if(rhs.IsOnAPanelBoard) return IsOnPanelBoard(rhs);
            else if(rhs.IsOnAPanelZone) return PanelAddress == rhs.PanelAddress && ZoneNumber == rhs.ZoneNumber;
            else if(rhs.IsOnAPanelZA) return IsOnPanelZA(rhs);
            else if(rhs.IsOnAPanelZS) return IsOnPanelZS(rhs);
            else if(rhs.IsOnAPanel) return IsOnPanel(rhs);
            else if(rhs.IsOnAZone) return ZoneNumber == rhs.ZoneNumber;
            else if(rhs.IsOnAZA) return ZANumber == rhs.ZANumber;
            else if(rhs.IsOnAZS) return ZSNumber == rhs.ZSNumber;
            else return true;
        }

        /// <summary>
        /// The Set…Only methods narrow the location to one shape by writing -1 to every part
        /// outside it and leaving the named parts untouched. Each write goes through a setter, so
        /// changed parts raise notices. SetNetworkOnly keeps only the network.
        /// </summary>
        public void SetNetworkOnly() {
            PanelAddress = -1;
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network and panel.
        /// </summary>
        public void SetPanelOnly() {
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel and channel.
        /// </summary>
        public void SetPanelChannelOnly() {
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel and board.
        /// </summary>
        public void SetPanelBoardOnly() {
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel, board and channel.
        /// </summary>
        public void SetPanelBoardChannelOnly() {
            LoopNumber = -1;
            DeviceAddress = -1;
            ZoneNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel, board and loop. The board is left as it is, so a board set
        /// earlier stays alongside the loop.
        /// </summary>
        public void SetLoopOnly() {
            DeviceAddress = -1;
            ChannelNumber = -1;
            ZoneNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel, board, loop and device.
        /// </summary>
        public void SetDeviceOnly() {
            ZoneNumber = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network and zone, and drops the panel so the zone stands without one.
        /// </summary>
        public void SetZoneOnly() {
            PanelAddress = -1;
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        /// <summary>
        /// Keeps the network, panel and zone.
        /// </summary>
        public void SetPanelZoneOnly() {
            Board = -1;
            LoopNumber = -1;
            DeviceAddress = -1;
            ChannelNumber = -1;
            LineNumber = -1;
            ZANumber = -1;
            ZSNumber = -1;
        }

        #region String Status

        /// <summary>
        /// Short text form. Each part that is set, judged by the same thresholds as the Use flags,
        /// is formatted with its resource pattern. The pieces are joined with the resource
        /// separator in the fixed order network, panel, board, loop, channel, device, zone, ZA, ZS,
        /// line. With nothing set, string.Join returns an empty string. Example: network 0, panel
        /// 2, loop 3 gives three pieces, and network 0 is included because its threshold is 0.
        /// </summary>
        public override string ToString() {
            var l = new List<String>();
            if (NetworkAddress >= 0)
                l.Add(string.Format(Properties.Resources.NNumber, NetworkAddress));
            if (PanelAddress >= 1)
                l.Add(string.Format(Properties.Resources.PNumber, PanelAddress));
            if (Board >= 0)
                l.Add(string.Format(Properties.Resources.BNumber, Board));
            if (LoopNumber >= 1)
                l.Add(string.Format(Properties.Resources.LNumber, LoopNumber));
            if (ChannelNumber >= 1)
                l.Add(string.Format(Properties.Resources.CNumber, ChannelNumber));
            if (DeviceAddress >= 1)
                l.Add(string.Format(Properties.Resources.DNumber, DeviceAddress));
            if (ZoneNumber >= 1)
                l.Add(string.Format(Properties.Resources.ZNumber, ZoneNumber));
            if (ZANumber >= 1)
                l.Add(string.Format(Properties.Resources.ZANumber, ZANumber));
            if (ZSNumber >= 1)
                l.Add(string.Format(Properties.Resources.ZSNumber, ZSNumber));
            if (LineNumber >= 1)
                l.Add(string.Format(Properties.Resources.LNNumber, LineNumber));

            return string.Join(Properties.Resources.LocationSep, l);
        }

        /// <summary>
        /// Same walk and order as ToString, but with the longer resource patterns. It is virtual
        /// and feeds AsStringLong.
        /// </summary>
        public virtual string ToStringLong() {
            var l = new List<String>();
            if (NetworkAddress >= 0)
                l.Add(string.Format(Properties.Resources.NetworkNumber, NetworkAddress));
            if (PanelAddress >= 1)
                l.Add(string.Format(Properties.Resources.PanelNumber, PanelAddress));
            if (Board >= 0)
                l.Add(string.Format(Properties.Resources.Board, Board));
            if (LoopNumber >= 1)
                l.Add(string.Format(Properties.Resources.LoopNo, LoopNumber));
            if (ChannelNumber >= 1)
                l.Add(string.Format(Properties.Resources.ChannelNo, ChannelNumber));
            if (DeviceAddress >= 1)
                l.Add(string.Format(Properties.Resources.DeviceNumber, DeviceAddress));
            if (ZoneNumber >= 1)
                l.Add(string.Format(Properties.Resources.ZoneNo, ZoneNumber));
            if (ZANumber >= 1)
                l.Add(string.Format(Properties.Resources.ZANumber, ZANumber));
            if (ZSNumber >= 1)
                l.Add(string.Format(Properties.Resources.ZSNumber, ZSNumber));
            if (LineNumber >= 1)
                l.Add(string.Format(Properties.Resources.LineNumber, LineNumber));

            return string.Join(Properties.Resources.LocationSep, l);
        }

        #endregion

        /// <summary>
        /// Builds a FlexLocation typed by the first shape this location passes, in the order
        /// written, and copies only the parts that shape names, through the Nulled views. This
        /// order differs from IsWithin: here board comes before channel, and panel-ZA and panel-ZS
        /// come before panel-zone. Example: panel 2 with loop 3 and channel 1 becomes
        /// NetworkPanelLoop, and the channel is not copied.
        /// </summary>
        public FlexLocation GenerateFlexLocation() {
            var l = new FlexLocation();

            // IsOnADevice must be tested before IsOnALoop, because every device location also
            // passes the loop test.
            if (IsOnADevice) {
                l.Set(new FlexLocationType.NetworkPanelLoopDevice());
                l.PanelAddressNulled = PanelAddressNulled;
                l.LoopNumberNulled = LoopNumberNulled;
                l.DeviceAddressNulled = DeviceAddressNulled;
            } else if (IsOnALoop) {
                l.Set(new FlexLocationType.NetworkPanelLoop());
                l.PanelAddressNulled = PanelAddressNulled;
                l.LoopNumberNulled = LoopNumberNulled;
            } else if (IsOnAPanelBoardChannel) {
                l.Set(new FlexLocationType.NetworkPanelBoardChannel());
                l.PanelAddressNulled = PanelAddressNulled;
                l.BoardNulled = BoardNulled;
                l.ChannelNumberNulled = ChannelNumberNulled;
            } else if (IsOnAPanelBoardLineDevice) {
                l.Set(new FlexLocationType.NetworkPanelBoardLineDevice());
                l.PanelAddressNulled = PanelAddressNulled;
                l.BoardNulled = BoardNulled;
                l.LineNumberNulled = LineNumberNulled;
                l.DeviceAddressNulled = DeviceAddressNulled;
            } else if (IsOnAPanelBoardLine) {
                l.Set(new FlexLocationType.NetworkPanelBoardLine());
                l.PanelAddressNulled = PanelAddressNulled;
                l.BoardNulled = BoardNulled;
                l.LineNumberNulled = LineNumberNulled;
            } else if (IsOnAPanelBoardZS) {
                l.Set(new FlexLocationType.NetworkPanelBoardZS());
                l.PanelAddressNulled = PanelAddressNulled;
                l.BoardNulled = BoardNulled;
                l.ZSNumberNulled = ZSNumberNulled;
            } else if (IsOnAPanelBoard) {
                l.Set(new FlexLocationType.NetworkPanelBoard());
                l.PanelAddressNulled = PanelAddressNulled;
                l.BoardNulled = BoardNulled;
            } else if (IsOnAPanelChannel) {
                l.Set(new FlexLocationType.NetworkPanelChannel());
                l.PanelAddressNulled = PanelAddressNulled;
                l.ChannelNumberNulled = ChannelNumberNulled;
            } else if (IsOnAPanelZA) {
                l.Set(new FlexLocationType.NetworkPanelZA());
                l.PanelAddressNulled = PanelAddressNulled;
            } else if (IsOnAPanelZS) {
                l.Set(new FlexLocationType.NetworkPanelZS());
                l.PanelAddressNulled = PanelAddressNulled;
            } else if (IsOnAPanelZone) {
                l.Set(new FlexLocationType.NetworkPanelZone());
                l.PanelAddressNulled = PanelAddressNulled;
            } else if (IsOnAPanel) {
                l.Set(new FlexLocationType.NetworkPanel());
                l.PanelAddressNulled = PanelAddressNulled;
            } else if (IsOnAZone) {
                // A zone with no panel gets the NetworkZone type. Its zone number also comes from
                // the flag checks below.
                l.Set(new FlexLocationType.NetworkZone());
            } else {
                // Anything else, including a location with no part past the network set, falls
                // back to the Network type.
                l.Set(new FlexLocationType.Network());
            }

            // The network is copied for every type, as null when it is below 0. Set has already
            // run, so LocType reflects the chosen type when its IsZoned, IsZAed and IsZSed flags
            // decide whether the zone, ZA and ZS numbers are copied.
            l.NetworkAddressNulled = NetworkAddressNulled;
            if (l.LocType.IsZoned)
                l.ZoneNumberNulled = ZoneNumberNulled;
            if (l.LocType.IsZAed)
                l.ZANumberNulled = ZANumberNulled;
            if (l.LocType.IsZSed)
                l.ZSNumberNulled = ZSNumberNulled;

            return l;
        }

        #endregion

        #region ISettingsUIMap Members

        /// <summary>
        /// Describes the editor for this location: one checkbox per part, bound to that part's Use
        /// flag, containing an integer box bound to the raw property. parentPropPath is passed to
        /// every control so each binding resolves from the owner of this location. Ticking a box
        /// runs the Use setter, which seeds 0 or 1, and unticking writes -1.
        /// </summary>
        public void GenerateUIMap(object data, String parentPropPath, 
        ISettingsUIMapFramepartMulti map) {
            var l = map.Children;

            // The network and board boxes allow 0 to 255, matching their threshold of 0. The other
            // boxes with a minimum start at 1.
            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Network,
                TargetProperty = "UseNetworkAddress",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "NetworkAddress",
                    MinValue = 0,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Panel,
                TargetProperty = "UsePanelAddress",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "PanelAddress",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Board,
                TargetProperty = "UseBoard",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "Board",
                    MinValue = 0,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Loop,
                TargetProperty = "UseLoopNumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "LoopNumber",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Channel,
                TargetProperty = "UseChannelNumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "ChannelNumber",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Device,
                TargetProperty = "UseDeviceAddress",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "DeviceAddress",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Zone,
                TargetProperty = "UseZoneNumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "ZoneNumber",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.ZA,
                TargetProperty = "UseZANumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "ZANumber",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.ZS,
                TargetProperty = "UseZSNumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "ZSNumber",
                    MinValue = 1,
                    MaxValue = 255
                }
            });

            l.Add(new SettingsUIMap.CheckSetting(parentPropPath) {
                Label = Properties.Resources.Line,
                TargetProperty = "UseLineNumber",
                Content = new SettingsUIMap.ValueInt(parentPropPath) {
                    TargetProperty = "LineNumber",
                    MaxValue = 255
                }
            });
        }

        #endregion

        #region Settings Implementation
        /// <summary>
        /// Factory for the settings base class. The new instance carries the constructor defaults:
        /// network 0 and every other part -1.
        /// </summary>
        protected override ISettings xNew() {
            return new FlexLocationMatch();
        }

        /// <summary>
        /// The base state is copied first. Then obj must be a FlexLocationMatch, or
        /// InvalidCastException is thrown after the base copy has already run. Parts are copied
        /// through the setters, so notices are raised only for parts whose values differ.
        /// </summary>
        protected override void xCopyFrom(object obj) {
            base.xCopyFrom(obj);
            var rhs = obj as FlexLocationMatch;
            if (rhs == null) throw new System.InvalidCastException();

            NetworkAddress = rhs.NetworkAddress;
            PanelAddress = rhs.PanelAddress;
            Board = rhs.Board;
            LoopNumber = rhs.LoopNumber;
            DeviceAddress = rhs.DeviceAddress;

            ZoneNumber = rhs.ZoneNumber;
            ChannelNumber = rhs.ChannelNumber;
            ZANumber = rhs.ZANumber;
            ZSNumber = rhs.ZSNumber;
            LineNumber = rhs.LineNumber;
        }

        /// <summary>
        /// Runs the base check, then compares all ten raw parts. Unset parts must hold the same
        /// value: PanelAddress 0 and -1 both read as unset, yet they make two instances unequal.
        /// </summary>
        protected override bool xEquals(object obj) {
            if (!base.xEquals(obj))
                return false;

            var rhs = obj as FlexLocationMatch;
            // An object of another type gets its result from xRetNotEqual.
            if (rhs == null) return xRetNotEqual();

            if (NetworkAddress != rhs.NetworkAddress
                || PanelAddress != rhs.PanelAddress
                || Board != rhs.Board
                || LoopNumber != rhs.LoopNumber
                || DeviceAddress != rhs.DeviceAddress

                || ZoneNumber != rhs.ZoneNumber 
                || ChannelNumber != rhs.ChannelNumber 
                || ZANumber != rhs.ZANumber 
                || ZSNumber != rhs.ZSNumber 
                || LineNumber != rhs.LineNumber
            ) return xRetNotEqual();

            return true;
        }

        /// <summary>
        /// XORs the base hash with a hash over the same ten parts that xEquals compares, so
        /// instances that xEquals treats as equal get equal hashes.
        /// </summary>
        protected override int xHashCode() {
            var r = base.xHashCode();
            r ^= Utils.Hashing.sGenHashCode(
                NetworkAddress,
                PanelAddress,
                Board,
                LoopNumber,
                DeviceAddress,
                ZoneNumber,
                ChannelNumber,
                ZANumber,
                ZSNumber,
                LineNumber
            );
            return r;
        }
        #endregion


        #region Match Set

        //Note: Don't inherit from "FlexLocation" now
        public class MatchSet<T>
        {
            /// <summary>
            /// Pairs one FlexLocation key with its item. Entries are never merged, so one location
            /// can appear several times with different items.
            /// </summary>
            class Entry
            {
                public FlexLocation Location { get; set; }
                public T Item { get; set; }
            }

            /// <summary>
            /// Entries in insertion order, which is also the order in which GetBestMatches yields
            /// them.
            /// </summary>
            List<Entry> mSource = new List<Entry>();

            /// <summary>
            /// Appends the pair without any check or de-duplication.
            /// </summary>
            public void Add(FlexLocation loc, T item) {
                mSource.Add(new Entry { Location = loc, Item = item });
            }

            /// <summary>
            /// Lazily yields, in insertion order, every item whose location passes at least one
            /// branch for the criteria. It does not rank results or stop at the first hit. Each
            /// entry is yielded at most once because the branches form one else-if chain. Work
            /// happens only as the caller enumerates, and calling Add during that enumeration makes
            /// the List enumerator throw.
            /// </summary>
            public IEnumerable<T> GetBestMatches(IFlexLocation criteria) {
                // In the broader branches, the null checks on the entry shut out sibling parts. An
                // entry at device 7 of the criteria's loop fails the device branch, and because
                // its device is set it is barred from the loop and panel branches.
                foreach (var item in mSource) {
                    // Branches run from specific to broad. When the criteria is a
                    // FlexLocationMatch, a device criteria also passes IsOnALoop and IsOnAPanel,
                    // so entries keyed at its loop or panel alone can also match. Example: for
                    // criteria network 0, panel 2, loop 3, device 5, an entry at that device
                    // passes the first branch. An entry at panel 2, loop 3 with no device can pass
                    // the loop branch.
                    if (criteria.IsOnADevice && item.Location.IsOnDevice(criteria))
                        yield return item.Item;
                    else if (criteria.IsOnALoop 
                    && item.Location.IsOnLoop(criteria) 
                    && item.Location.DeviceAddressNulled == null)
                        yield return item.Item;

                    else if (criteria.IsOnAPanelBoardLineDevice 
                    && item.Location.IsOnPanelBoardLineDevice(criteria))
                        yield return item.Item;
                    else if (criteria.IsOnAPanelBoardLine 
                    && item.Location.IsOnPanelBoardLine(criteria)
                    && item.Location.DeviceAddressNulled == null)
                        yield return item.Item;

                    else if (criteria.IsOnAPanelBoardZS 
                    && item.Location.IsOnPanelBoardZS(criteria))
                        yield return item.Item;

                    else if (criteria.IsOnAPanelBoardChannel 
                    && item.Location.IsOnPanelBoardChannel(criteria))
                        yield return item.Item;
                    else if (criteria.IsOnAPanelBoard 
                    && item.Location.IsOnPanelBoard(criteria)
                    && item.Location.ChannelNumberNulled == null
                    && item.Location.ZSNumberNulled == null
                    && item.Location.LineNumberNulled == null)
                        yield return item.Item;

                    else if (criteria.IsOnAPanelChannel 
                    && item.Location.IsOnPanelChannel(criteria))
                        yield return item.Item;

                    else if (criteria.IsOnAPanelZone 
                    && item.Location.IsOnPanelZone(criteria))
                        yield return item.Item;

                    else if (criteria.IsOnAPanelZA 
                    && item.Location.IsOnPanelZA(criteria))
                        yield return item.Item;

                    else if (criteria.IsOnAPanelZS 
                    && item.Location.IsOnPanelZS(criteria))
                        yield return item.Item;

                    else if (criteria.IsOnAPanel 
                    && item.Location.IsOnPanel(criteria)
                    && item.Location.ZSNumberNulled == null
                    && item.Location.ZANumberNulled == null
                    && item.Location.ZoneNumberNulled == null
                    && item.Location.ChannelNumberNulled == null
                    && item.Location.BoardNulled == null
                    && item.Location.LoopNumberNulled == null
                    && item.Location.DeviceAddressNulled == null
                    && item.Location.LineNumberNulled == null)
                        yield return item.Item;

                    else if (criteria.IsOnAZone 
                    && item.Location.IsZone(criteria))
                        yield return item.Item;

                    else if (item.Location.IsOnNetwork(criteria) 
                    && item.Location.IsANetwork)
                        yield return item.Item;
                }
            }
        }
        #endregion
    }
}
