/*
 * Stores a hierarchical location as a FlexLocationType descriptor paired with an int array. Each
 * named coordinate (network, panel, board, loop, device, zone, channel, line, ZA, ZS) reads and
 * writes the array slot given by the matching nullable index on the type. A missing slot reads as
 * -1 and throws on write. For XML, the array is written as one semicolon-joined attribute; on
 * reading, its first number is passed to FlexLocationType.sGet to choose the type, and the value
 * count must match that type. The rest of the class is built on those accessors: nullable
 * wrappers, type predicates, matchers, text rendering and the Settings copy/equality hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using Lorletor.Panels.Common.Properties;
using Lorletor.Utils;

namespace Lorletor.Panels.Common
{
  /// <summary>
  /// The coordinate properties, the Nulled wrappers, Set and the Settings overrides all go through
  /// the two private fields. mType must never be replaced without also replacing mValues with an
  /// array of the layout that type describes. Property-change notifications are raised through
  /// xPropertyChanged from the Settings base.
  /// </summary>
  public class FlexLocation : Settings, IFlexLocation
  {
    #region Constants

    /// <summary>
    /// Matches the -1 that the coordinate getters return when the current type has no slot for that
    /// coordinate, and that the Nulled setters write.
    /// </summary>
    public const int INVALID = -1;

    /// <summary>
    /// These are the lowest values counted as real for each coordinate. Network and board start at
    /// 0 and the others at 1. The Nulled properties, ToString and ToStringLong treat anything lower
    /// as absent. For example, panel 0 reads as null and is left out of the text, but board 0 is
    /// kept.
    /// </summary>
    public const int NETWORK_FIRSTVALUE = 0;
    public const int PANEL_FIRSTVALUE = 1;
    public const int BOARD_FIRSTVALUE = 0;
    public const int LOOP_FIRSTVALUE = 1;
    public const int DEVICE_FIRSTVALUE = 1;
    public const int ZONE_FIRSTVALUE = 1;
    public const int CHANNEL_FIRSTVALUE = 1;
    public const int LINE_FIRSTVALUE = 1;
    public const int ZA_FIRSTVALUE = 1;
    public const int ZS_FIRSTVALUE = 1;

    #endregion


    #region Private members

    /// <summary>
    /// The slot values, laid out by mType. Each *Index property on the type gives the position of
    /// one coordinate, and a null index means that coordinate does not exist for the type.
    /// </summary>
    private int[] mValues;
    /// <summary>
    /// Decides which slots exist and supplies PathMap, the unique-ID calculation and the area
    /// lookup used by IsWithin. It changes only through Set, XMLRaw, the constructors and
    /// xCopyFrom.
    /// </summary>
    private FlexLocationType mType;

    #endregion


    #region XML related

    /// <summary>
    /// The only member that is serialized. It carries the whole array as text such as "4;1;2", and
    /// the type is rebuilt from that text rather than stored on its own.
    /// </summary>
    [XmlAttribute("R")]
    public string XMLRaw
    {
      get { return string.Join(";", mValues); }
      set
      {
        // A null attribute is treated as an empty string. Splitting that gives one empty element,
        // which Convert.ToInt32 rejects with a FormatException. The same happens for non-numeric
        // parts, and an out-of-range number throws OverflowException.
        string[] rawValues = (value ?? string.Empty).Split(';');
        int[] vals = rawValues.Select(r => Convert.ToInt32(r)).ToArray();
        // The first number picks the type, so the count check below can only be made after this
        // lookup.
        mType = FlexLocationType.sGet(vals[0]);
        // For example, "4;1;2" gives three values. If the type returned for 4 does not report
        // Count 3, the text is rejected and mValues and mType from before are kept, although mType
        // was already reassigned on the previous line.
        if (vals.Length != mType.Count)
        {
          throw new FormatException(Resources.UnknownLocationType);
        }
        mValues = vals;
        // Any coordinate may have changed, so every coordinate name is notified without comparing
        // old and new values. The Nulled wrappers, LocType and UniqueID get no notification of
        // their own.
        xPropertyChanged("XMLRaw");
        xPropertyChanged("NetworkAddress");
        xPropertyChanged("PanelAddress");
        xPropertyChanged("LoopNumber");
        xPropertyChanged("ZoneNumber");
        xPropertyChanged("DeviceAddress");
        xPropertyChanged("ZANumber");
        xPropertyChanged("ZSNumber");
        xPropertyChanged("Board");
        xPropertyChanged("ChannelNumber");
        xPropertyChanged("LineNumber");
      }
    }

    #endregion


    #region Properties

    [XmlIgnore]
    public FlexLocationType LocType { get { return mType; } }
    /// <summary>
    /// Calculated on each read from the current type and values; xHashCode uses it too.
    /// </summary>
    [XmlIgnore]
    public long UniqueID { get { return mType.CreateUniqueID(mValues); } }

    /// <summary>
    /// The ten coordinate properties all follow this pattern. The getter returns -1 when the type
    /// has no slot. The setter reads the old value, throws InvalidOperationException when the type
    /// has no slot, writes the slot, and raises a change notification only when the value actually
    /// differs.
    /// </summary>
    [XmlIgnore]
    public int NetworkAddress
    {
      get
      {
        return mType.NetworkIndex == null ? -1 : mValues[mType.NetworkIndex.Value];
      }
      set
      {
        // The old value is read before the slot check. This is harmless because the getter returns
        // -1 instead of indexing when there is no slot.
        int test = NetworkAddress;
        if (mType.NetworkIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.NetworkIndex.Value] = value;
        // Assigning the value the slot already holds raises no notification.
        if (test != value)
        {
          xPropertyChanged("NetworkAddress");
        }
      }
    }

    [XmlIgnore]
    public int PanelAddress
    {
      get
      {
        return mType.PanelIndex == null ? -1 : mValues[mType.PanelIndex.Value];
      }
      set
      {
        int test = PanelAddress;
        if (mType.PanelIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.PanelIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("PanelAddress");
        }
      }
    }
    [XmlIgnore]
    public int Board
    {
      get
      {
        return mType.BoardIndex == null ? -1 : mValues[mType.BoardIndex.Value];
      }
      set
      {
        int test = Board;
        if (mType.BoardIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.BoardIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("Board");
        }
      }
    }


    [XmlIgnore]
    public int LoopNumber
    {
      get
      {
        return mType.LoopIndex == null ? -1 : mValues[mType.LoopIndex.Value];
      }
      set
      {
        int test = LoopNumber;
        if (mType.LoopIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.LoopIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("LoopNumber");
        }
      }
    }

    [XmlIgnore]
    public int DeviceAddress
    {
      get
      {
        return mType.DeviceIndex == null ? -1 : mValues[mType.DeviceIndex.Value];
      }
      set
      {
        int test = DeviceAddress;
        if (mType.DeviceIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.DeviceIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("DeviceAddress");
        }
      }
    }

    [XmlIgnore]
    public int ZoneNumber
    {
      get
      {
        return mType.ZoneIndex == null ? -1 : mValues[mType.ZoneIndex.Value];
      }
      set
      {
        int test = ZoneNumber;
        if (mType.ZoneIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.ZoneIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("ZoneNumber");
        }
      }
    }

    [XmlIgnore]
    public int ChannelNumber
    {
      get
      {
        return mType.ChannelIndex == null ? -1 : mValues[mType.ChannelIndex.Value];
      }
      set
      {
        int test = ChannelNumber;
        if (mType.ChannelIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.ChannelIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("ChannelNumber");
        }
      }
    }
    /// <summary>
    /// Reads the same way as the other coordinates; the catch block only rethrows, so callers see
    /// the original exception unchanged.
    /// </summary>
    [XmlIgnore]
    public int ZANumber
    {
      get
      {
        try
        {
          return mType.ZAIndex == null ? -1 : mValues[mType.ZAIndex.Value];
        }
        catch
        {
          throw;
        }
      }
      set
      {
        int test = ZANumber;
        if (mType.ZAIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.ZAIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("ZANumber");
        }
      }
    }

    [XmlIgnore]
    public int ZSNumber
    {
      get
      {
        return mType.ZSIndex == null ? -1 : mValues[mType.ZSIndex.Value];
      }
      set
      {
        int test = ZSNumber;
        if (mType.ZSIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.ZSIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("ZSNumber");
        }
      }
    }

    [XmlIgnore]
    public int LineNumber
    {
      get
      {
        return mType.LineIndex == null ? -1 : mValues[mType.LineIndex.Value];
      }
      set
      {
        int test = LineNumber;
        if (mType.LineIndex == null)
        {
          throw new InvalidOperationException(Resources.PropertyIsNotValidForLocType);
        }
        mValues[mType.LineIndex.Value] = value;
        if (test != value)
        {
          xPropertyChanged("LineNumber");
        }
      }
    }
    /// <summary>
    /// The Nulled wrappers convert between the -1 convention and nullable ints for callers that
    /// bind to int?. Network uses 0 as its threshold, so network 0 is returned as 0, while -1 comes
    /// back as null.
    /// </summary>
    [XmlIgnore]
    public int? NetworkAddressNulled
    {
      get { return NetworkAddress < 0 ? (int?)null : NetworkAddress; }
      set
      {
        // Null and every negative value are stored as -1. Writing through a wrapper still throws
        // when the type has no network slot, because it goes through the NetworkAddress setter.
        if (value == null || value.Value < 0)
        {
          NetworkAddress = -1;
        }
        else
        {
          NetworkAddress = value.Value;
        }
      }
    }
    /// <summary>
    /// PANEL_FIRSTVALUE is 1, so a stored 0 reads as null, and setting 0 stores -1 instead of 0.
    /// </summary>
    [XmlIgnore]
    public int? PanelAddressNulled
    {
      get { return PanelAddress < PANEL_FIRSTVALUE ? (int?)null : PanelAddress; }
      set
      {
        if (value == null || value.Value < PANEL_FIRSTVALUE)
        {
          PanelAddress = -1;
        }
        else
        {
          PanelAddress = value.Value;
        }
      }
    }
    /// <summary>
    /// Board counts from 0, so board 0 round-trips as 0 and only negative values become null.
    /// </summary>
    [XmlIgnore]
    public int? BoardNulled
    {
      get { return Board < BOARD_FIRSTVALUE ? (int?)null : Board; }
      set
      {
        if (value == null || value.Value < BOARD_FIRSTVALUE)
        {
          Board = -1;
        }
        else
        {
          Board = value.Value;
        }
      }
    }

    [XmlIgnore]
    public int? LoopNumberNulled
    {
      get { return LoopNumber < LOOP_FIRSTVALUE ? (int?)null : LoopNumber; }
      set
      {
        if (value == null || value.Value < LOOP_FIRSTVALUE)
        {
          LoopNumber = -1;
        }
        else
        {
          LoopNumber = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? DeviceAddressNulled
    {
      get { return DeviceAddress < DEVICE_FIRSTVALUE ? (int?)null : DeviceAddress; }
      set
      {
        if (value == null || value.Value < DEVICE_FIRSTVALUE)
        {
          DeviceAddress = -1;
        }
        else
        {
          DeviceAddress = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? ZoneNumberNulled
    {
      get { return ZoneNumber < ZONE_FIRSTVALUE ? (int?)null : ZoneNumber; }
      set
      {
        if (value == null || value.Value < ZONE_FIRSTVALUE)
        {
          ZoneNumber = -1;
        }
        else
        {
          ZoneNumber = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? ChannelNumberNulled
    {
      get { return ChannelNumber < CHANNEL_FIRSTVALUE ? (int?)null : ChannelNumber; }
      set
      {
        if (value == null || value.Value < CHANNEL_FIRSTVALUE)
        {
          ChannelNumber = -1;
        }
        else
        {
          ChannelNumber = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? ZANumberNulled
    {
      get { return ZANumber < ZA_FIRSTVALUE ? (int?)null : ZANumber; }
      set
      {
        if (value == null || value.Value < ZA_FIRSTVALUE)
        {
          ZANumber = -1;
        }
        else
        {
          ZANumber = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? ZSNumberNulled
    {
      get { return ZSNumber < ZS_FIRSTVALUE ? (int?)null : ZSNumber; }
      set
      {
        if (value == null || value.Value < ZS_FIRSTVALUE)
        {
          ZSNumber = -1;
        }
        else
        {
          ZSNumber = value.Value;
        }
      }
    }
    [XmlIgnore]
    public int? LineNumberNulled
    {
      get { return LineNumber < LINE_FIRSTVALUE ? (int?)null : LineNumber; }
      set
      {
        if (value == null || value.Value < LINE_FIRSTVALUE)
        {
          LineNumber = -1;
        }
        else
        {
          LineNumber = value.Value;
        }
      }
    }
    #endregion


    #region Indator properties

    /// <summary>
    /// The IsA* predicates are exact tests: each compares mType.LocType with the LOCTYPE constant
    /// of one nested type class, so a location of a deeper type answers false.
    /// </summary>
    [XmlIgnore]
    public bool IsANetwork { get { return mType.LocType == FlexLocationType.Network.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanel { get { return mType.LocType == FlexLocationType.NetworkPanel.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelChannel { get { return mType.LocType == FlexLocationType.NetworkPanelChannel.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelBoard { get { return mType.LocType == FlexLocationType.NetworkPanelBoard.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelBoardChannel { get { return mType.LocType == FlexLocationType.NetworkPanelBoardChannel.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelBoardLine { get { return mType.LocType == FlexLocationType.NetworkPanelBoardLine.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelBoardZS { get { return mType.LocType == FlexLocationType.NetworkPanelBoardZS.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelBoardLineDevice { get { return mType.LocType == FlexLocationType.NetworkPanelBoardLineDevice.LOCTYPE; } }
    [XmlIgnore]
    public bool IsALoop { get { return mType.LocType == FlexLocationType.NetworkPanelLoop.LOCTYPE; } }
    [XmlIgnore]
    public bool IsADevice { get { return mType.LocType == FlexLocationType.NetworkPanelLoopDevice.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAZone { get { return mType.LocType == FlexLocationType.NetworkZone.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelZone { get { return mType.LocType == FlexLocationType.NetworkPanelZone.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelZA { get { return mType.LocType == FlexLocationType.NetworkPanelZA.LOCTYPE; } }
    [XmlIgnore]
    public bool IsAPanelZS { get { return mType.LocType == FlexLocationType.NetworkPanelZS.LOCTYPE; } }

    /// <summary>
    /// The IsOn* predicates use an `is` test, so they are true for the named type class and for any
    /// class derived from it. That makes them broader than the IsA* tests above.
    /// </summary>
    [XmlIgnore]
    public bool IsOnANetwork { get { return mType is FlexLocationType.Network; } }
    [XmlIgnore]
    public bool IsOnAPanel { get { return mType is FlexLocationType.NetworkPanel; } }
    [XmlIgnore]
    public bool IsOnAPanelChannel { get { return mType is FlexLocationType.NetworkPanelChannel; } }
    [XmlIgnore]
    public bool IsOnAPanelBoard { get { return mType is FlexLocationType.NetworkPanelBoard; } }
    [XmlIgnore]
    public bool IsOnAPanelBoardChannel { get { return mType is FlexLocationType.NetworkPanelBoardChannel; } }
    [XmlIgnore]
    public bool IsOnAPanelBoardLine { get { return mType is FlexLocationType.NetworkPanelBoardLine; } }
    [XmlIgnore]
    public bool IsOnAPanelBoardZS { get { return mType is FlexLocationType.NetworkPanelBoardZS; } }
    [XmlIgnore]
    public bool IsOnAPanelBoardLineDevice { get { return mType is FlexLocationType.NetworkPanelBoardLineDevice; } }
    [XmlIgnore]
    public bool IsOnALoop { get { return mType is FlexLocationType.NetworkPanelLoop; } }
    [XmlIgnore]
    public bool IsOnADevice { get { return mType is FlexLocationType.NetworkPanelLoopDevice; } }
    /// <summary>
    /// Zone, ZA and ZS membership comes from flags on the type rather than from a class test, so it
    /// can cover types outside one inheritance chain.
    /// </summary>
    [XmlIgnore]
    public bool IsOnAZone { get { return mType.IsZoned; } }
    [XmlIgnore]
    public bool IsOnAZA { get { return mType.IsZAed; } }
    [XmlIgnore]
    public bool IsOnAZS { get { return mType.IsZSed; } }
    [XmlIgnore]
    public bool IsOnAPanelZone { get { return mType is FlexLocationType.NetworkPanelZone; } }
    [XmlIgnore]
    public bool IsOnAPanelZA { get { return mType is FlexLocationType.NetworkPanelZA; } }
    [XmlIgnore]
    public bool IsOnAPanelZS { get { return mType is FlexLocationType.NetworkPanelZS; } }

    [XmlIgnore]
    public string AsString { get { return ToString(); } } 
    [XmlIgnore]
    public string AsStringLong { get { return ToStringLong(); } }

    #endregion


    #region Constructors

    /// <summary>
    /// Starts with the None type, and the array comes from that type's CreateArray. xNew relies on
    /// this constructor.
    /// </summary>
    public FlexLocation()
    {
      mType = new FlexLocationType.None();
      mValues = mType.CreateArray();
    }

    /// <summary>
    /// The array layout comes from the supplied type. Its coordinates hold whatever CreateArray
    /// puts in them until they are set.
    /// </summary>
    public FlexLocation(FlexLocationType type)
    {
      mType = type;
      mValues = mType.CreateArray();
    }
    #endregion


    #region Methods
    /// <summary>
    /// Necessary because the Type is actually immutable
    /// </summary>
    /// <param name="type"></param>
    public void Set(FlexLocationType type)
    {
      // A snapshot of the current state is taken before the fields are replaced, so the old values
      // can still be read after mValues and mType change.
      var old = Clone() as FlexLocation;
      // The new array is created before mType is assigned, and both are in place before any
      // property below runs, because the property setters index mValues through mType.
      mValues = type.CreateArray();
      mType = type;
      // A coordinate is copied only when both the old and the new type have a slot for it. Copying
      // goes through the Nulled wrappers, so a value below its first value arrives as -1. For
      // example, moving from a type with panel 3 and loop 2 to one with only a panel keeps panel 3
      // and drops the loop. Notifications fire only where a copied value differs from the fresh
      // array's value.
      if (mType.NetworkIndex != null && old.mType.NetworkIndex != null)
      {
        NetworkAddressNulled = old.NetworkAddressNulled;
      }
      if (mType.PanelIndex != null && old.mType.PanelIndex != null)
      {
        PanelAddressNulled = old.PanelAddressNulled;
      }
      if (mType.LoopIndex != null && old.mType.LoopIndex != null)
      {
        LoopNumberNulled = old.LoopNumberNulled;
      }
      if (mType.BoardIndex != null && old.mType.BoardIndex != null)
      {
        BoardNulled = old.BoardNulled;
      }
      if (mType.DeviceIndex != null && old.mType.DeviceIndex != null)
      {
        DeviceAddressNulled = old.DeviceAddressNulled;
      }
      if (mType.ZoneIndex != null && old.mType.ZoneIndex != null)
      {
        ZoneNumberNulled = old.ZoneNumberNulled;
      }
      if (mType.ChannelIndex != null && old.mType.ChannelIndex != null)
      {
        ChannelNumberNulled = old.ChannelNumberNulled;
      }
      if (mType.ZAIndex != null && old.mType.ZAIndex != null)
      {
        ZANumberNulled = old.ZANumberNulled;
      }
      if (mType.ZSIndex != null && old.mType.ZSIndex != null)
      {
        ZSNumberNulled = old.ZSNumberNulled;
      }
      if (mType.LineIndex != null && old.mType.LineIndex != null)
      {
        LineNumberNulled = old.LineNumberNulled;
      }
    }
    /// <summary>
    /// Reset all values. Useful when re-pointing to a new Panel, so that no
    /// value from the previous panel is accidentally retained
    /// </summary>
    public void ResetValues()
    {
      // Keeps the type and replaces only the values. No property-change notifications are raised.
      mValues = mType.CreateArray();
    }
    /// <summary>
    /// Walks the type's PathMap in order and adds one short label for each coordinate that is at or
    /// above its first value, so unset coordinates are left out. An area not handled here adds
    /// "UNKNOWN-AREA". For example, a map of network, panel, loop with values 0, 2, -1 yields the
    /// network and panel labels joined by Resources.LocationSep.
    /// </summary>
    public override string ToString()
    {
      var text = new List<string>();
      foreach (FlexLocationType.AREATYPE area in mType.PathMap)
      {
        switch (area)
        {
          case FlexLocationType.AREATYPE.Board:
            // Board is tested against 0 directly; this is the same as BOARD_FIRSTVALUE.
            if (Board >= 0)
            {
              text.Add(string.Format(Resources.BNumber, Board));
            }
            break;
          case FlexLocationType.AREATYPE.Channel:
            if (ChannelNumber >= CHANNEL_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.CNumber, ChannelNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Device:
            if (DeviceAddress >= DEVICE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.DNumber, DeviceAddress));
            }
            break;
          case FlexLocationType.AREATYPE.Line:
            if (LineNumber >= LINE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.LNNumber, LineNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Loop:
            if (LoopNumber >= LOOP_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.LNumber, LoopNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Network:
            if (NetworkAddress >= NETWORK_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.NNumber, NetworkAddress));
            }
            break;
          case FlexLocationType.AREATYPE.Panel:
            if (PanelAddress >= PANEL_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.PNumber, PanelAddress));
            }
            break;
          case FlexLocationType.AREATYPE.ZA:
            if (ZANumber >= ZA_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZANumber, ZANumber));
            }
            break;
          case FlexLocationType.AREATYPE.ZS:
            if (ZSNumber >= ZS_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZSNumber, ZSNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Zone:
            if (ZoneNumber >= ZONE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZNumber, ZoneNumber));
            }
            break;
          default:
            text.Add("UNKNOWN-AREA");
            break;
        }
      }
      return string.Join(Resources.LocationSep, text);
    }
    /// <summary>
    /// Same walk and same thresholds as ToString, but with the longer resource formats. It is
    /// virtual so subclasses can change the long form, and GenerateLocationText falls back to it.
    /// </summary>
    public virtual string ToStringLong()
    {
      var text = new List<string>();
      foreach (FlexLocationType.AREATYPE area in mType.PathMap)
      {
        switch (area)
        {
          case FlexLocationType.AREATYPE.Board:
            if (Board >= 0)
            {
              text.Add(string.Format(Resources.BoardNumber, Board));
            }
            break;
          case FlexLocationType.AREATYPE.Channel:
            if (ChannelNumber >= CHANNEL_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ChannelNo, ChannelNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Device:
            if (DeviceAddress >= DEVICE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.DeviceNumber, DeviceAddress));
            }
            break;
          case FlexLocationType.AREATYPE.Line:
            if (LineNumber >= LINE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.LineNumber, LineNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Loop:
            if (LoopNumber >= LOOP_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.LoopNo, LoopNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Network:
            if (NetworkAddress >= NETWORK_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.NetworkNumber, NetworkAddress));
            }
            break;
          case FlexLocationType.AREATYPE.Panel:
            if (PanelAddress >= PANEL_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.PanelNumber, PanelAddress));
            }
            break;
          case FlexLocationType.AREATYPE.ZA:
            if (ZANumber >= ZA_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZANumber, ZANumber));
            }
            break;
          case FlexLocationType.AREATYPE.ZS:
            if (ZSNumber >= ZS_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZSNumber, ZSNumber));
            }
            break;
          case FlexLocationType.AREATYPE.Zone:
            if (ZoneNumber >= ZONE_FIRSTVALUE)
            {
              text.Add(string.Format(Resources.ZoneNo, ZoneNumber));
            }
            break;
          default:
            text.Add("UNKNOWN-AREA");
            break;
        }
      }
      return string.Join(Resources.LocationSep, text);

    }
    /// <summary>
    /// Each Is* matcher needs the exact type (IsA*) and equal values for the listed coordinates. A
    /// coordinate missing from this type reads as -1, so it only matches an argument of -1.
    /// </summary>
    public bool IsNetwork(int network) { return IsANetwork && NetworkAddress == network; }
    /// <summary>
    /// The overloads that take an IFlexLocation only read the coordinates from rhs and never check
    /// its type, so rhs can be a location of any kind.
    /// </summary>
    public bool IsNetwork(IFlexLocation rhs) { return IsNetwork(rhs.NetworkAddress); }
    public bool IsPanel(int panel) { return IsAPanel && PanelAddress == panel; }
    public bool IsPanel(IFlexLocation rhs) { return IsPanel(rhs.PanelAddress); }
    public bool IsPanelChannel(int panel, int channel)
    {
      return IsAPanelChannel && PanelAddress == panel && ChannelNumber == channel;
    }
    public bool IsPanelChannel(IFlexLocation rhs)
    {
      return IsPanelChannel(rhs.PanelAddress, rhs.ChannelNumber);
    }
    public bool IsPanelBoard(int panel, int board)
    {
      return IsAPanelBoard && PanelAddress == panel && Board == board;
    }
    public bool IsPanelBoard(IFlexLocation rhs)
    {
      return IsPanelBoard(rhs.PanelAddress, rhs.Board);
    }
    public bool IsPanelBoardChannel(int panel, int board, int channel)
    {
      return IsAPanelBoardChannel && PanelAddress == panel && Board == board && ChannelNumber == channel;
    }
    public bool IsPanelBoardChannel(IFlexLocation rhs)
    {
      return IsPanelBoardChannel(rhs.PanelAddress, rhs.Board, rhs.ChannelNumber);
    }
    public bool IsPanelBoardLineDevice(int panel, int board, int line, int device)
    {
      return IsAPanelBoardLineDevice && PanelAddress == panel && Board == board && LineNumber == line && DeviceAddress == device;
    }
    public bool IsPanelBoardLineDevice(IFlexLocation rhs)
    {
      return IsPanelBoardLineDevice(rhs.PanelAddress, rhs.Board, rhs.LineNumber, rhs.DeviceAddress);
    }
    public bool IsPanelBoardLine(int panel, int board, int line)
    {
      return IsAPanelBoardLine && PanelAddress == panel && Board == board && LineNumber == line;
    }
    public bool IsPanelBoardLine(IFlexLocation rhs)
    {
      return IsPanelBoardLine(rhs.PanelAddress, rhs.Board, rhs.LineNumber);
    }
    public bool IsPanelBoardZS(int panel, int board, int zs)
    {
      return IsAPanelBoardZS && PanelAddress == panel && Board == board && ZSNumber == zs;
    }
    public bool IsPanelBoardZS(IFlexLocation rhs)
    {
      return IsPanelBoardZS(rhs.PanelAddress, rhs.Board, rhs.ZSNumber);
    }
    public bool IsLoop(int panel, int loop) { return IsALoop && PanelAddress == panel && LoopNumber == loop; }
    public bool IsLoop(IFlexLocation rhs) { return IsLoop(rhs.PanelAddress, rhs.LoopNumber); }
    public bool IsDevice(int panel, int loop, int address)
    {
      return IsADevice && PanelAddress == panel && LoopNumber == loop && DeviceAddress == address;
    }
    public bool IsDevice(IFlexLocation rhs) { return IsDevice(rhs.PanelAddress, rhs.LoopNumber, rhs.DeviceAddress); }
    public bool IsZone(int zoneNo) { return IsAZone && ZoneNumber == zoneNo; }
    public bool IsZone(IFlexLocation rhs) { return IsZone(rhs.ZoneNumber); }
    public bool IsPanelZone(int panel, int zoneNo) { return IsAPanelZone && PanelAddress == panel && ZoneNumber == zoneNo; }
    public bool IsPanelZone(IFlexLocation rhs) { return IsPanelZone(rhs.PanelAddress, rhs.ZoneNumber); }
    public bool IsPanelZA(int panel, int zaNo) { return IsAPanelZA && PanelAddress == panel && ZANumber == zaNo; }
    public bool IsPanelZA(IFlexLocation rhs) { return IsPanelZA(rhs.PanelAddress, rhs.ZANumber); }
    public bool IsPanelZS(int panel, int zsNo) { return IsAPanelZS && PanelAddress == panel && ZSNumber == zsNo; }
    public bool IsPanelZS(IFlexLocation rhs) { return IsPanelZS(rhs.PanelAddress, rhs.ZSNumber); }


    /// <summary>
    /// The IsOn* matchers pair the broader IsOn* type tests with value comparisons on the
    /// coordinates each one lists in its body.
    /// </summary>
    public bool IsOnNetwork(int network) { return IsOnANetwork && NetworkAddress == network; }
    public bool IsOnNetwork(IFlexLocation rhs) { return IsOnNetwork(rhs.NetworkAddress); }
    public bool IsOnPanel(int panel) { return IsOnAPanel && PanelAddress == panel; }
    public bool IsOnPanel(IFlexLocation rhs) { return IsOnPanel(rhs.PanelAddress); }
    public bool IsOnPanelChannel(int network, int panel, int channel)
    {
      return IsOnAPanelChannel && PanelAddress == panel && ChannelNumber == channel;
    }
    public bool IsOnPanelChannel(IFlexLocation rhs)
    {
      return IsOnPanelChannel(rhs.NetworkAddress, rhs.PanelAddress, rhs.ChannelNumber);
    }
    public bool IsOnPanelBoard(int network, int panel, int board)
    {
      return IsOnAPanelBoard && PanelAddress == panel && Board == board;
    }
    public bool IsOnPanelBoard(IFlexLocation rhs)
    {
      return IsOnPanelBoard(rhs.NetworkAddress, rhs.PanelAddress, rhs.Board);
    }
    public bool IsOnPanelBoardChannel(int network, int panel, int board, int channel)
    {
      return IsOnAPanelBoardChannel && PanelAddress == panel && Board == board && ChannelNumber == channel;
    }
    public bool IsOnPanelBoardChannel(IFlexLocation rhs)
    {
      return IsOnPanelBoardChannel(rhs.NetworkAddress, rhs.PanelAddress, rhs.Board, rhs.ChannelNumber);
    }
    public bool IsOnPanelBoardLine(int network, int panel, int board, int line)
    {
      return IsOnAPanelBoardLine && PanelAddress == panel && Board == board && LineNumber == line;
    }
    public bool IsOnPanelBoardLine(IFlexLocation rhs)
    {
      return IsOnPanelBoardLine(rhs.NetworkAddress, rhs.PanelAddress, rhs.Board, rhs.LineNumber);
    }
    public bool IsOnPanelBoardZS(int network, int panel, int board, int zs)
    {
      return IsOnAPanelBoardZS && PanelAddress == panel && Board == board && ZSNumber == zs;
    }
    public bool IsOnPanelBoardZS(IFlexLocation rhs)
    {
      return IsOnPanelBoardZS(rhs.NetworkAddress, rhs.PanelAddress, rhs.Board, rhs.ZSNumber);
    }
    public bool IsOnPanelBoardLineDevice(int network, int panel, int board, int line, int device)
    {
      return IsOnAPanelBoardLineDevice && PanelAddress == panel && Board == board && LineNumber == line && DeviceAddress == device;
    }
    public bool IsOnPanelBoardLineDevice(IFlexLocation rhs)
    {
      return IsOnPanelBoardLineDevice(rhs.NetworkAddress, rhs.PanelAddress,
        rhs.Board, rhs.LineNumber, rhs.DeviceAddress);
    }
    public bool IsOnPanelZone(int network, int panel, int zone)
    {
      return IsOnAPanelZone && PanelAddress == panel && ZoneNumber == zone;
    }
    public bool IsOnPanelZone(IFlexLocation rhs)
    {
      return IsOnPanelZone(rhs.NetworkAddress, rhs.PanelAddress, rhs.ZoneNumber);
    }
    public bool IsOnPanelZA(int network, int panel, int za)
    {
      return IsOnAPanelZA && PanelAddress == panel && ZANumber == za;
    }
    public bool IsOnPanelZA(IFlexLocation rhs)
    {
      return IsOnPanelZA(rhs.NetworkAddress, rhs.PanelAddress, rhs.ZANumber);
    }
    public bool IsOnPanelZS(int network, int panel, int zs)
    {
      return IsOnAPanelZS && PanelAddress == panel && ZSNumber == zs;
    }
    public bool IsOnPanelZS(IFlexLocation rhs)
    {
      return IsOnPanelZS(rhs.NetworkAddress, rhs.PanelAddress, rhs.ZSNumber);
    }
    public bool IsOnZone(int network, int zoneNo) { return IsOnAZone && ZoneNumber == zoneNo; }
    public bool IsOnZone(IFlexLocation rhs) { return IsOnZone(rhs.NetworkAddress, rhs.ZoneNumber); }
    public bool IsOnZA(int network, int zaNo) { return IsOnAZA && ZANumber == zaNo; }
    public bool IsOnZA(IFlexLocation rhs) { return IsOnZA(rhs.NetworkAddress, rhs.ZANumber); }
    public bool IsOnZS(int network, int zsNo) { return IsOnAZS && ZSNumber == zsNo; }
    public bool IsOnZS(IFlexLocation rhs) { return IsOnZS(rhs.NetworkAddress, rhs.ZSNumber); }
    public bool IsOnLoop(int network, int panel, int loop) { return IsOnALoop && PanelAddress == panel && LoopNumber == loop; }
    public bool IsOnLoop(IFlexLocation rhs) { return IsOnLoop(rhs.NetworkAddress, rhs.PanelAddress, rhs.LoopNumber); }
    public bool IsOnDevice(int network, int panel, int loop, int device)
    {
      return IsOnADevice && PanelAddress == panel && LoopNumber == loop && DeviceAddress == device;
    }
    public bool IsOnDevice(IFlexLocation rhs) { return IsOnDevice(rhs.NetworkAddress, rhs.PanelAddress, rhs.LoopNumber, rhs.DeviceAddress); }
    /// <summary>
    /// Returns true when rhs's PathMap is a prefix of this location's PathMap and every area in
    /// that prefix holds an equal value. For example, a panel-loop-device location is within a
    /// network-panel location only if both maps start with network, panel and the two addresses
    /// agree. Equal paths with equal values also count as within.
    /// </summary>
    public bool IsWithin(FlexLocation rhs)
    {
      var mine = mType.PathMap;
      var theirs = rhs.mType.PathMap;
      // An empty path on either side never counts as containing or being contained.
      if (theirs.Length == 0 || mine.Length == 0)
      {
        return false;
      }
      if (theirs.Length > mine.Length)
      {
        // the thing we are in is larger than us
        return false;
      }
      // Only rhs's length is walked; the extra trailing areas of this location do not affect the
      // result.
      for (var ix = 0; ix < theirs.Length; ix++)
      {
        var area = mine[ix];
        if (area != theirs[ix])
        {
          return false;
        }
        // GetAreaValue is called on each side's own type with that side's own array, because the
        // two arrays can have different layouts. The results are compared with object.Equals.
        if (!Equals(mType.GetAreaValue(area, mValues), rhs.mType.GetAreaValue(theirs[ix], rhs.mValues)))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Builds display text by trying one exact type test after another. Because each test also
    /// requires text == null, only the first matching branch runs. includeFinalText chooses between
    /// a format that includes the item's text from status and a shorter NoText format. Loop and
    /// network-zone locations ignore it and always use their full formats. When status has no
    /// matching panel, device or zone item, an empty string takes the place of its text.
    /// </summary>
    public string GenerateLocationText(NetworkStatus status, bool includeFinalText)
    {
      // Starts as null so that the first matching branch sets it and the `text == null` guards
      // skip the rest.
      var text = (string)null;
      if (text == null && IsAPanel)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelPath, PanelAddress, panel == null ? string.Empty : panel.Text);
        }
        else
        {
          text = string.Format(Resources.PanelPathNoText, PanelAddress);
        }
      }
      if (text == null && IsAPanelChannel)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelChannelPath, PanelAddress, panel == null ? string.Empty : panel.Text,
            ChannelNumber);
        }
        else
        {
          text = string.Format(Resources.PanelChannelPathNoText, PanelAddress, ChannelNumber);
        }
      }
      if (text == null && IsAPanelBoard)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelIOBoardPath, PanelAddress, panel == null ? string.Empty : panel.Text, Board);
        }
        else
        {
          text = string.Format(Resources.PanelIOBoardPathNoText, PanelAddress, Board);
        }
      }
      if (text == null && IsAPanelBoardChannel)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelIOBoardChannelPath,
            PanelAddress, panel == null ? string.Empty : panel.Text, Board, ChannelNumber);
        }
        else
        {
          text = string.Format(Resources.PanelIOBoardChannelPathNoText,
            PanelAddress, Board, ChannelNumber);
        }
      }
      if (text == null && IsAPanelBoardLineDevice)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelIOBoardLineDevicePath,
            PanelAddress, panel == null ? string.Empty : panel.Text, Board, LineNumber, DeviceAddress);
        }
        else
        {
          text = string.Format(Resources.PanelIOBoardLineDevicePathNoText,
            PanelAddress, Board, LineNumber, DeviceAddress);
        }
      }
      if (text == null && IsAPanelBoardLine)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelIOBoardLinePath,
            PanelAddress, panel == null ? string.Empty : panel.Text, Board, LineNumber);
        }
        else
        {
          text = string.Format(Resources.PanelIOBoardLinePathNoText,
            PanelAddress, Board, LineNumber);
        }
      }
      if (text == null && IsAPanelBoardZS)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelIOBoardZSPath,
            PanelAddress, panel == null ? string.Empty : panel.Text, Board, ZSNumber);
        }
        else
        {
          text = string.Format(Resources.PanelIOBoardZSPathNoText,
            PanelAddress, Board, ZSNumber);
        }
      }
      if (text == null && IsALoop)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        text = string.Format(Resources.LoopPath, PanelAddress, panel == null ? string.Empty : panel.Text, LoopNumber);
      }
      // The device branch looks up both the panel and the device. Even its NoText format still
      // receives the panel text.
      if (text == null && IsADevice)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        var device = status.FindDeviceItem(NetworkAddress, PanelAddress, LoopNumber, DeviceAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.DevicePath, PanelAddress, panel == null ? string.Empty : panel.Text,
            LoopNumber, DeviceAddress, device == null ? string.Empty : device.Text);
        }
        else
        {
          text = string.Format(Resources.DevicePathNoText, PanelAddress, panel == null ? string.Empty : panel.Text,
            LoopNumber, DeviceAddress);
        }
      }
      // A network zone has no panel, so only the zone lookup is used.
      if (text == null && IsAZone)
      {
        var zone = status.FindZoneItem(NetworkAddress, ZoneNumber);
        text = string.Format(Resources.ZonePath, ZoneNumber, zone == null ? string.Empty : zone.Text);
      }
      if (text == null && IsAPanelZone)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        var zone = status.FindZoneItem(NetworkAddress, ZoneNumber);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelZonePath,
            PanelAddress, panel == null ? string.Empty : panel.Text, ZoneNumber, zone == null ? string.Empty : zone.Text);
        }
        else
        {
          text = string.Format(Resources.PanelZonePathNoText,
            PanelAddress, panel == null ? string.Empty : panel.Text, ZoneNumber);
        }
      }
      if (text == null && IsAPanelZA)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelZAPath, PanelAddress, panel == null ? string.Empty : panel.Text,
            ZANumber);
        }
        else
        {
          text = string.Format(Resources.PanelZAPathNoText, PanelAddress, ZANumber);
        }
      }
      if (text == null && IsAPanelZS)
      {
        var panel = status.FindPanelItem(NetworkAddress, PanelAddress);
        if (includeFinalText)
        {
          text = string.Format(Resources.PanelZSPath,
            PanelAddress, panel == null ? string.Empty : panel.Text, ZSNumber);
        }
        else
        {
          text = string.Format(Resources.PanelZSPathNoText, PanelAddress, ZSNumber);
        }
      }
      // A network prefix is added only when status knows at least one network. It uses the bare
      // network text only when there is exactly one network, that network is found, and its text
      // is not empty. In every other case the address is formatted in with
      // NetworkLocationNetworkOnly.
      if (status.Networks.Count > 0)
      {
        var network = status.FindNetworkItem(NetworkAddress);
        string netText = null;
        if (status.Networks.Count > 1 || network == null || string.IsNullOrEmpty(network.Text))
        {
          netText = string.Format(Resources.NetworkLocationNetworkOnly, NetworkAddress, network == null ? string.Empty : network.Text);
        }
        else
        {
          netText = network.Text;
        }
        // If no type branch matched, the network part on its own becomes the result.
        if (text != null)
        {
          text = string.Format(Resources.TextSlashText, netText, text);
        }
        else
        {
          text = netText;
        }
      }
      // When nothing was produced (no branch matched and no networks), or the result is empty, the
      // long coordinate form is used instead.
      if (!string.IsNullOrEmpty(text))
      {
        return text;
      }
      return ToStringLong();
    }
    #endregion


    #region Settings overrides

    /// <summary>
    /// Used by the Settings base to create a blank instance; it starts from the default None-typed
    /// constructor.
    /// </summary>
    protected override ISettings xNew()
    {
      return new FlexLocation();
    }

    /// <summary>
    /// The base copy runs first. A source that is not a FlexLocation then raises
    /// InvalidCastException, after the base state has already been copied.
    /// </summary>
    protected override void xCopyFrom(object obj)
    {
      base.xCopyFrom(obj);
      var rhs = obj as FlexLocation;
      if (rhs == null)
      {
        throw new InvalidCastException();
      }
      // Copying through ToList().ToArray() gives this instance its own array, so later coordinate
      // writes on either object do not affect the other.
      mValues = rhs.mValues.ToList().ToArray();
      // The type object is shared rather than copied; this works only while FlexLocationType
      // instances are never changed in place.
      mType = rhs.mType;
    }

    /// <summary>
    /// Equality requires the base state to match and then compares the two value arrays with
    /// Utils.Collections.AllEquals. mType is not compared on its own.
    /// </summary>
    protected override bool xEquals(object obj)
    {
      if (!base.xEquals(obj))
      {
        return false;
      }
      var rhs = obj as FlexLocation;
      if (rhs == null)
      {
        return xRetNotEqual();
      }
      return Utils.Collections.AllEquals(mValues, rhs.mValues) || xRetNotEqual();
    }

    /// <summary>
    /// Mixes the base hash with the hash of UniqueID, which mType.CreateUniqueID calculates from
    /// the current values. Changing a coordinate therefore changes the hash of an instance that is
    /// already stored in a hashed collection.
    /// </summary>
    protected override int xHashCode()
    {
      var calc = base.xHashCode();
      calc ^= UniqueID.GetHashCode();
      return calc;
    }

    #endregion
  }
}
