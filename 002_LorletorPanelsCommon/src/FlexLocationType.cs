/*
 * Describes location layouts, each a subclass that lists the area kinds forming a location path
 * (PathMap), the extra area values carried with it (PathExtras), and the slot in an int array
 * where each area's value is stored. A values array holds the layout's LocType in slot 0, then the
 * path slots in PathMap order, then the extras; CreateArray builds one of that length with the
 * other slots set to -1. The static constructor makes one instance of each subclass found by
 * reflection and keys it by LocType, so sGet turns a stored slot-0 value back into its layout.
 * CreateUniqueID combines a subclass-specific bit packing of chosen slots with the low 24 bits of
 * slot 0 into one long.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lorletor.Utils;

namespace Lorletor.Panels.Common
{
  /// <summary>
  /// Subclasses nest by inheritance, so a deeper layout inherits its parent's index overrides
  /// (NetworkIndex 1, PanelIndex 2) and only overrides the indices that move or appear. Every index
  /// property left at the base default is null, meaning that area has no slot in this layout.
  /// </summary>
  public abstract class FlexLocationType
    : IThreadSafe
  {
    /// <summary>
    /// The kinds of area that can appear in PathMap or PathExtras; GetAreaIndex maps each one to
    /// its index property.
    /// </summary>
    public enum AREATYPE
    {
      Network = 0,
      Panel,
      Loop,
      Zone,
      Device,
      Board,
      Channel,
      ZA,
      ZS,
      Line,
    }

    /// <summary>
    /// The empty layout: with no path or extras, Count is 1 and CreateArray yields a single slot
    /// holding 0.
    /// </summary>
    public class None
      : FlexLocationType
    {
      #region constants
      public const int LOCTYPE = 0;
      #endregion

      #region member variables
      public static readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { };
      #endregion

      #region properties
      /// <summary>
      /// Static fields are not virtual, so every subclass overrides PathMap, PathExtras and LocType
      /// to return its own static arrays and constant; without these overrides an instance would
      /// report its parent's layout.
      /// </summary>
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }
      #endregion

      public static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      /// <summary>
      /// Always 0, so the ID of a None location is just its LOCTYPE, which is 0.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return 0;
      }
      #endregion
    }

    /// <summary>
    /// Slot 1 holds the network value; Count is 2.
    /// </summary>
    public class Network
      : FlexLocationType
    {
      #region constants
      public const int LOCTYPE = 11000000;
      #endregion

      #region member variables
      public static readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      /// <summary>
      /// Every subclass below derives from Network and inherits this slot, so the network value is
      /// always at index 1 in their arrays.
      /// </summary>
      public override int? NetworkIndex
      {
        get
        {
          return 1;
        }
      }
      #endregion

      public static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      /// <summary>
      /// Only the low 8 bits of the network value are kept, so a network value of 300 contributes
      /// 300 &amp; 0xff = 44.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return values[NetworkIndex.Value] & 0xff;
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, zone}; Count is 3.
    /// </summary>
    public class NetworkZone
      : Network
    {
      #region constants
      public const int LOCTYPE = 11100000;
      #endregion

      #region member variables
      /// <summary>
      /// Declared new to hide Network.PATHMAP; code naming the class gets that class's array, while
      /// instances reach the right one through the PathMap override.
      /// </summary>
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Zone
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 2;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      /// <summary>
      /// The zone keeps 16 bits, above the 8 network bits. Example: values {11100000, 1, 300} give
      /// 1 | (300 &lt;&lt; 8) = 0x12C01.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[ZoneIndex.Value] & 0xffff) << 8);
      }
      #endregion
    }

    /// <summary>
    /// Slot 2 holds the panel value; every panel-based layout below inherits PanelIndex 2.
    /// </summary>
    public class NetworkPanel
      : Network
    {
      #region constants
      public const int LOCTYPE = 11200000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? PanelIndex
      {
        get
        {
          return 2;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, loop}; Count is 4.
    /// </summary>
    public class NetworkPanelLoop
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11210000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Loop
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? LoopIndex
      {
        get
        {
          return 3;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      /// <summary>
      /// Three 8-bit fields, network lowest. Example: values {11210000, 1, 2, 5} give 0x01 | 0x0200
      /// | 0x050000 = 0x050201.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[LoopIndex.Value] & 0xff) << 16);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, loop, device, zone}; the zone is an extra at slot 5,
    /// so Count is 4 + 1 + 1 = 6.
    /// </summary>
    public class NetworkPanelLoopDevice
      : NetworkPanelLoop
    {
      #region constants
      public const int LOCTYPE = 11211000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Loop,
          AREATYPE.Device
        };

      /// <summary>
      /// The zone rides along with the device path but is not part of the path itself, so IsZoned
      /// is true while the ID ignores it.
      /// </summary>
      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? DeviceIndex
      {
        get
        {
          return 4;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 5;
        }
      }
      #endregion

      #region xCreateUniqueID
      /// <summary>
      /// The zone extra at slot 5 is not packed, so two devices that differ only in zone get the
      /// same ID; the device occupies bits 24 to 31.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[LoopIndex.Value] & 0xff) << 16) |
          ((values[DeviceIndex.Value] & 0xff) << 24);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, zone}; the zone is part of the path here, not an
    /// extra.
    /// </summary>
    public class NetworkPanelZone
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11220000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Zone
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 3;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        // The zone keeps 16 bits starting at bit 16, so this subclass ID uses at most 32 bits.
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[ZoneIndex.Value] & 0xffff) << 16);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, channel, zone, ZA, ZS}; the three extras take slots 4
    /// to 6, so Count is 7.
    /// </summary>
    public class NetworkPanelChannel
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11230000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Channel
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ChannelIndex
      {
        get
        {
          return 3;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 4;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return 5;
        }
      }

      public override int? ZSIndex
      {
        get
        {
          return 6;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone,
          AREATYPE.ZA,
          AREATYPE.ZS
        };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        // Only network, panel and channel are packed; the Zone, ZA and ZS extras do not affect the
        // ID.
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[ChannelIndex.Value] & 0xff) << 16);
      }
      #endregion
    }

    /// <summary>
    /// Board sits at slot 3 with the Zone, ZA and ZS extras at 4 to 6; subclasses that add a path
    /// level override these extras to move one slot further along.
    /// </summary>
    public class NetworkPanelBoard
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11240000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Board
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? BoardIndex
      {
        get
        {
          return 3;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 4;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return 5;
        }
      }

      public override int? ZSIndex
      {
        get
        {
          return 6;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone,
          AREATYPE.ZA,
          AREATYPE.ZS
        };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[BoardIndex.Value] & 0xff) << 16);
      }
      #endregion
    }

    /// <summary>
    /// Channel takes slot 4 after the board, pushing the extras to slots 5 to 7; Count is 8.
    /// </summary>
    public class NetworkPanelBoardChannel
      : NetworkPanelBoard
    {
      #region constants
      public const int LOCTYPE = 11241000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Board,
          AREATYPE.Channel
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ChannelIndex
      {
        get
        {
          return 4;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 5;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return 6;
        }
      }

      public override int? ZSIndex
      {
        get
        {
          return 7;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone,
          AREATYPE.ZA,
          AREATYPE.ZS
        };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[BoardIndex.Value] & 0xff) << 16) |
          ((values[ChannelIndex.Value] & 0xff) << 24);
      }
      #endregion
    }

    /// <summary>
    /// Line takes slot 4 after the board, pushing the extras to slots 5 to 7; Count is 8.
    /// </summary>
    public class NetworkPanelBoardLine
      : NetworkPanelBoard
    {
      #region constants
      public const int LOCTYPE = 11242000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Board,
          AREATYPE.Line
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? LineIndex
      {
        get
        {
          return 4;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 5;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return 6;
        }
      }

      public override int? ZSIndex
      {
        get
        {
          return 7;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone,
          AREATYPE.ZA,
          AREATYPE.ZS
        };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[BoardIndex.Value] & 0xff) << 16) |
          ((values[LineIndex.Value] & 0xff) << 24);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, board, line, device, zone, ZA, ZS}; Count is 5 + 3 +
    /// 1 = 9.
    /// </summary>
    public class NetworkPanelBoardLineDevice
      : NetworkPanelBoardLine
    {
      #region constants
      public const int LOCTYPE = 11242100;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Board,
          AREATYPE.Line,
          AREATYPE.Device
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? DeviceIndex
      {
        get
        {
          return 5;
        }
      }

      public override int? ZoneIndex
      {
        get
        {
          return 6;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return 7;
        }
      }

      public override int? ZSIndex
      {
        get
        {
          return 8;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { 
          AREATYPE.Zone,
          AREATYPE.ZA,
          AREATYPE.ZS
        };

      #region xCreateUniqueID
      /// <summary>
      /// The casts make the last two shifts happen in 64 bits; an int shifted by 32 has its shift
      /// count taken mod 32, so the device would land in the low bits instead of bits 32 to 39.
      /// </summary>
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[BoardIndex.Value] & 0xff) << 16) |
          ((long)(values[LineIndex.Value] & 0xff) << 24) |
          ((long)(values[DeviceIndex.Value] & 0xff) << 32);
      }
      #endregion
    }

    /// <summary>
    /// ZS is part of the path at slot 4 and there are no extras, so Count is 5.
    /// </summary>
    public class NetworkPanelBoardZS
      : NetworkPanelBoard
    {
      #region constants
      public const int LOCTYPE = 11243000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.Board,
          AREATYPE.ZS
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ZSIndex
      {
        get
        {
          return 4;
        }
      }

      /// <summary>
      /// Reset to null because NetworkPanelBoard maps Zone to slot 4, which is the ZS slot here;
      /// without this, GetAreaIndex(Zone) would return the ZS value.
      /// </summary>
      public override int? ZoneIndex
      {
        get
        {
          return null;
        }
      }

      public override int? ZAIndex
      {
        get
        {
          return null;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[BoardIndex.Value] & 0xff) << 16) |
          ((values[ZSIndex.Value] & 0xff) << 24);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, ZA}; the ZA value is packed with 16 bits at bit 16.
    /// </summary>
    public class NetworkPanelZA
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11250000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.ZA
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ZAIndex
      {
        get
        {
          return 3;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[ZAIndex.Value] & 0xffff) << 16);
      }
      #endregion
    }

    /// <summary>
    /// Array layout {LocType, network, panel, ZS}; the ZS value is packed with 16 bits at bit 16.
    /// </summary>
    public class NetworkPanelZS
      : NetworkPanel
    {
      #region constants
      public const int LOCTYPE = 11260000;
      #endregion

      #region member variables
      public static new readonly AREATYPE[] PATHMAP =
        new AREATYPE[] { 
          AREATYPE.Network,
          AREATYPE.Panel,
          AREATYPE.ZS
        };
      #endregion

      #region properties
      public override AREATYPE[] PathMap
      {
        get { return PATHMAP; }
      }

      public override AREATYPE[] PathExtras
      {
        get { return PATHEXTRA; }
      }

      public override int LocType
      {
        get { return LOCTYPE; }
      }

      public override int? ZSIndex
      {
        get
        {
          return 3;
        }
      }
      #endregion

      public new static readonly AREATYPE[] PATHEXTRA =
        new AREATYPE[] { };

      #region xCreateUniqueID
      protected override long xCreateUniqueID56Bit(int[] values)
      {
        return (values[NetworkIndex.Value] & 0xff) |
          ((values[PanelIndex.Value] & 0xff) << 8) |
          ((values[ZSIndex.Value] & 0xffff) << 16);
      }
      #endregion
    }
    
    #region member variables
    /// <summary>
    /// Registry from LocType to the single instance of each layout; filled once by the static
    /// constructor and only read afterwards by sGet.
    /// </summary>
    private static Dictionary<int, FlexLocationType> msTypes;
    #endregion

    #region construction
    /// <summary>
    /// Builds the registry in a local dictionary and only then publishes it with
    /// Interlocked.Exchange, so msTypes is never seen half-filled. If two subclasses share a
    /// LocType, Dictionary.Add throws and the type fails to initialise; if Reflection.Create
    /// returns something that is not a FlexLocationType, the as cast gives null and reading LocType
    /// throws.
    /// </summary>
    static FlexLocationType()
    {
      var types = new Dictionary<int, FlexLocationType>();

      foreach (Type itype in 
        Reflection.ImplementorsOf(
        typeof(FlexLocationType)))
      {
        FlexLocationType loc = Reflection.Create(itype)
          as FlexLocationType;

        types.Add(loc.LocType, loc);
      }

      System.Threading.Interlocked.Exchange(ref msTypes, types);
    }
    #endregion

    #region abstract interface
    /// <summary>
    /// The value stored in slot 0 of every values array of this layout and the key under which sGet
    /// finds it.
    /// </summary>
    public abstract int LocType { get; }

    /// <summary>
    /// Area kinds of the location path in slot order; slot 1 holds the first entry.
    /// </summary>
    public abstract AREATYPE[] PathMap { get; }

    /// <summary>
    /// Extra area kinds stored after the path slots, in this order.
    /// </summary>
    public abstract AREATYPE[] PathExtras { get; }
    #endregion

    #region virtual interface
    /// <summary>
    /// One slot for LocType plus one per path entry and extra. Example: NetworkPanelBoardLineDevice
    /// gives 5 + 3 + 1 = 9.
    /// </summary>
    public virtual int Count
    {
      get
      {
        return PathMap.Length+PathExtras.Length+1;
      }
    }

    /// <summary>
    /// Each index property returns the array slot of its area in this layout, or null when the
    /// layout has no such area; the base returns null and subclasses override.
    /// </summary>
    public virtual int? NetworkIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? PanelIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? ZoneIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? LoopIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? DeviceIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? BoardIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? ChannelIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? ZAIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? ZSIndex
    {
      get
      {
        return null;
      }
    }

    public virtual int? LineIndex
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// True when Zone appears in either the path or the extras, so a zone carried only as an extra
    /// still counts.
    /// </summary>
    public virtual bool IsZoned
    {
      get
      {
        if (PathMap.Any(r => r == AREATYPE.Zone))
          return true;

        return PathExtras.Any(r =>
          r == AREATYPE.Zone);
      }
    }

    public virtual bool IsZAed
    {
      get
      {
        if (PathMap.Any(r => r == AREATYPE.ZA))
          return true;

        return PathExtras.Any(r =>
          r == AREATYPE.ZA);
      }
    }

    public virtual bool IsZSed
    {
      get
      {
        if (PathMap.Any(r => r == AREATYPE.ZS))
          return true;

        return PathExtras.Any(r =>
          r == AREATYPE.ZS);
      }
    }
    #endregion

    #region public methods
    /// <summary>
    /// Resolves a slot-0 value back to its layout instance; an unregistered value throws
    /// NotImplementedException with a resource message rather than returning null.
    /// </summary>
    public static FlexLocationType sGet(int locType)
    {
      FlexLocationType r;

      if (!msTypes.TryGetValue(locType, out r))
        throw new NotImplementedException(
          Panels.Common.Properties.Resources.UnknownLocationType);

      return r;
    }
    
    /// <summary>
    /// Returns a new array sized for this layout with slot 0 set to LocType, so sGet(r[0]) finds
    /// this layout again.
    /// </summary>
    public int[] CreateArray()
    {
      var r = new int[Count];

      r[0] = LocType;

      // Every area slot starts at -1, which GetAreaValue passes back unchanged rather than as
      // null.
      for (int i = 1; i < Count; i++)
        r[i] = -1;

      return r;
    }
    #endregion

    #region xCreateUniqueID
    /// <summary>
    /// Receives the whole values array, slot 0 included, and reads area slots through the index
    /// properties; the result is shifted left 24 bits by CreateUniqueID.
    /// </summary>
    protected abstract long xCreateUniqueID56Bit(int[] values);
    #endregion

    #region CreateUniqueID
    public long CreateUniqueID(int[] values)
    {
      // The subclass ID is shifted left 24 bits to make room for the whole location type in slot
      // 0, which is below 2^24, so two location types never share an ID. No subclass uses more
      // than 40 bits, so none is lost. Example: NetworkPanel with values {11200000, 1, 3} gives a
      // subclass ID of 0x0301, shifted to 0x0301000000, and OR'd with 11200000 = 0xAAE600, giving
      // 0x0301AAE600.
      long r = xCreateUniqueID56Bit(values) << 24;
      // Keeps only the low 24 bits of slot 0, which fill the bits the shift left free.
      long m = values[0] & 0xffffff;

      return r | m;
    }
    #endregion

    #region GetAreaIndex
    /// <summary>
    /// Maps an area kind to this layout's slot for it by calling the matching index property, so
    /// subclass overrides decide the answer.
    /// </summary>
    public int? GetAreaIndex(AREATYPE type)
    {
      switch(type)
      {
        case AREATYPE.Board:
          return BoardIndex;
        case AREATYPE.Channel:
          return ChannelIndex;
        case AREATYPE.Device:
          return DeviceIndex;
        case AREATYPE.Line:
          return LineIndex;
        case AREATYPE.Loop:
          return LoopIndex;
        case AREATYPE.Network:
          return NetworkIndex;
        case AREATYPE.Panel:
          return PanelIndex;
        case AREATYPE.ZA:
          return ZAIndex;
        case AREATYPE.ZS:
          return ZSIndex;
        case AREATYPE.Zone:
          return ZoneIndex;
      }

      // Every named AREATYPE value returns from the switch, so only a value outside the enum's
      // named members reaches here.
      return null;
    }
    #endregion

    #region GetAreaValue
    /// <summary>
    /// Looks up the slot with GetAreaIndex and reads it from values, which must be laid out for
    /// this layout; null means the layout has no such area.
    /// </summary>
    public int? GetAreaValue(AREATYPE type, int[] values)
    {
      var r = GetAreaIndex(type);

      // A slot still holding -1 from CreateArray is returned as -1, so callers must tell an unset
      // slot from a missing area themselves.
      if (r != null)
        return values[r.Value];

      return null;
    }
    #endregion
  }
}
