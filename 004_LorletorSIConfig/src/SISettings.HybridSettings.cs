/*
 * Holds the nested settings types of SISettings: RSSI records (background, received and derived
 * strength for a device and for the hybrid hub), device enums, the HybridSettings container of one
 * hub plus up to 32 device states, floor-view interfaces, and a combined view of all sites. Every
 * settings type overrides the same four hooks in step: xNew gives a blank instance, xCopyFrom and
 * xEquals run the base version first and then handle their own fields, and xHashCode XORs field
 * hashes onto the base hash. HybridSettings persists through XmlSerializer, and loading builds a
 * separate instance, trims and optionally re-IDs it, then copies it into the caller's object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using Lorletor.Devices.Common;
using Lorletor.Panels.Common;
using Lorletor.Utils;
using Lorletor.Devices.Fire;
using System.Windows;


namespace Lorletor.SI.Config
{
	public partial class SISettings : SettingsIdentifiable
    {
        public partial class DeviceState : Settings
        {
            public partial class RSSIInt64 : Settings
            {
                /// <summary>
                /// Derives strength as received minus background, clamped at zero: RecvDevice 40
                /// with BgDevice 15 gives 25, while RecvDevice 10 with BgDevice 15 gives 0 instead
                /// of -15.
                /// </summary>
                public void CalculateStrengths()
                {
                    StrengthDevice = Math.Max(0, RecvDevice - BgDevice);
                    StrengthHybrid = Math.Max(0, RecvHybrid - BgHybrid);
                }

                protected override ISettings xNew()
                {
                    return new RSSIInt64();
                }

                /// <summary>
                /// The base copy runs before the type check, so a wrong-typed argument throws
                /// InvalidCastException only after base-level state has already been overwritten.
                /// Strengths are copied as stored, not recalculated, so the copy matches the source
                /// even if CalculateStrengths was never called on it.
                /// </summary>
                protected override void xCopyFrom(object obj)
                {
                    base.xCopyFrom(obj);

                    RSSIInt64 oth = obj as RSSIInt64;
                    if (oth == null)
                    {
                        throw new InvalidCastException();
                    }

                    BgDevice = oth.BgDevice;
                    BgHybrid = oth.BgHybrid;
                    RecvDevice = oth.RecvDevice;
                    RecvHybrid = oth.RecvHybrid;
                    StrengthDevice = oth.StrengthDevice;
                    StrengthHybrid = oth.StrengthHybrid;
                }

                /// <summary>
                /// Every mismatch, whether in the base, the type or any of the six fields, returns
                /// through xRetNotEqual; the stored strengths take part in the comparison, so two
                /// records that differ only in a stale strength are unequal.
                /// </summary>
                protected override bool xEquals(object obj)
                {
                    if (!base.xEquals(obj))
                    {
                        return xRetNotEqual();
                    }

                    RSSIInt64 oth = obj as RSSIInt64;
                    if (oth == null)
                    {
                        return xRetNotEqual();
                    }

                    if (!BgDevice.Equals(oth.BgDevice) ||
                        !BgHybrid.Equals(oth.BgHybrid) ||
                        !RecvDevice.Equals(oth.RecvDevice) ||
                        !RecvHybrid.Equals(oth.RecvHybrid) ||
                        !StrengthDevice.Equals(oth.StrengthDevice) ||
                        !StrengthHybrid.Equals(oth.StrengthHybrid))
                    {
                        return xRetNotEqual();
                    }

                    return true;
                }

                /// <summary>
                /// XORs the same six fields that xEquals compares onto the base hash, so records
                /// equal under xEquals get equal hash codes.
                /// </summary>
                protected override int xHashCode()
                {
                    int baseHash = base.xHashCode();

                    baseHash = baseHash ^ BgDevice.GetHashCode();
                    baseHash = baseHash ^ BgHybrid.GetHashCode();
                    baseHash = baseHash ^ RecvDevice.GetHashCode();
                    baseHash = baseHash ^ RecvHybrid.GetHashCode();
                    baseHash = baseHash ^ StrengthDevice.GetHashCode();
                    baseHash = baseHash ^ StrengthHybrid.GetHashCode();

                    return baseHash;
                }
            }
            /// <summary>
            /// 32-bit form of the RSSI record that can also be folded into running minimum or
            /// maximum values and turned to and from a comma-separated text line.
            /// </summary>
            public class RSSIInt32 : Settings
            {
                public int BgDevice { get; set; }
                public int BgHybrid { get; set; }
                public int RecvDevice { get; set; }
                public int RecvHybrid { get; set; }
                public int StrengthDevice { get; set; }
                public int StrengthHybrid { get; set; }

                public RSSIInt32()
                {
                    BgDevice = 0;
                    BgHybrid = 0;
                    RecvDevice = 0;
                    RecvHybrid = 0;
                    StrengthDevice = 0;
                    StrengthHybrid = 0;
                }

                /// <summary>
                /// With firstOne set, takes every value of rhs as the starting point; after that
                /// each field keeps its own minimum independently. Example: current Bg 5, Recv 30
                /// and rhs Bg 8, Recv 20 give Bg 5, Recv 20, values taken from different samples,
                /// so the resulting strengths need not equal Recv minus Bg.
                /// </summary>
                public void UpdateMin(RSSIInt32 rhs, bool firstOne)
                {
                    if (firstOne)
                    {
                        BgDevice = rhs.BgDevice;
                        BgHybrid = rhs.BgHybrid;
                        RecvDevice = rhs.RecvDevice;
                        RecvHybrid = rhs.RecvHybrid;
                        StrengthDevice = rhs.StrengthDevice;
                        StrengthHybrid = rhs.StrengthHybrid;
                    }
                    else
                    {
                        BgDevice = Math.Min(BgDevice, rhs.BgDevice);
                        BgHybrid = Math.Min(BgHybrid, rhs.BgHybrid);
                        RecvDevice = Math.Min(RecvDevice, rhs.RecvDevice);
                        RecvHybrid = Math.Min(RecvHybrid, rhs.RecvHybrid);
                        StrengthDevice = Math.Min(StrengthDevice, rhs.StrengthDevice);
                        StrengthHybrid = Math.Min(StrengthHybrid, rhs.StrengthHybrid);
                    }
                }

                /// <summary>
                /// Same pattern as UpdateMin with maxima: the first sample is copied whole, and
                /// each later one raises every field to the larger value on its own, independently
                /// of the other fields.
                /// </summary>
                public void UpdateMax(RSSIInt32 rhs, bool firstOne)
                {
                    if (firstOne)
                    {
                        BgDevice = rhs.BgDevice;
                        BgHybrid = rhs.BgHybrid;
                        RecvDevice = rhs.RecvDevice;
                        RecvHybrid = rhs.RecvHybrid;
                        StrengthDevice = rhs.StrengthDevice;
                        StrengthHybrid = rhs.StrengthHybrid;
                    }
                    else
                    {
                        BgDevice = Math.Max(BgDevice, rhs.BgDevice);
                        BgHybrid = Math.Max(BgHybrid, rhs.BgHybrid);
                        RecvDevice = Math.Max(RecvDevice, rhs.RecvDevice);
                        RecvHybrid = Math.Max(RecvHybrid, rhs.RecvHybrid);
                        StrengthDevice = Math.Max(StrengthDevice, rhs.StrengthDevice);
                        StrengthHybrid = Math.Max(StrengthHybrid, rhs.StrengthHybrid);
                    }
                }

                public void CalculateStrengths()
                {
                    StrengthDevice = Math.Max(0, RecvDevice - BgDevice);
                    StrengthHybrid = Math.Max(0, RecvHybrid - BgHybrid);
                }

                /// <summary>
                /// Writes the six values in the order background, received, strength, each as
                /// device then hybrid, which is the order SetByText reads them back in.
                /// </summary>
                public string GenText()
                {
                    return string.Format("{0},{1},{2},{3},{4},{5}",
                        BgDevice, BgHybrid,
                        RecvDevice, RecvHybrid,
                        StrengthDevice, StrengthHybrid);
                }

                /// <summary>
                /// Splitting on commas means "1,2,,4,5,6" sets RecvDevice to 0 because empty tokens
                /// count as zero; a non-numeric token makes int.Parse throw, fewer than six tokens
                /// throws FormatException, and tokens past the sixth are ignored. A null text
                /// throws when Split is called on it.
                /// </summary>
                public void SetByText(string text)
                {
                    List<int> tokens = new List<int>();
                    foreach (string t in text.Split(','))
                    {
                        if (string.IsNullOrEmpty(t))
                        {
                            tokens.Add(0);
                            continue;
                        }

                        tokens.Add(int.Parse(t));
                    }

                    if (tokens.Count < 6)
                    {
                        throw new FormatException();
                    }

                    BgDevice = tokens[0];
                    BgHybrid = tokens[1];
                    RecvDevice = tokens[2];
                    RecvHybrid = tokens[3];
                    StrengthDevice = tokens[4];
                    StrengthHybrid = tokens[5];
                }

                protected override ISettings xNew()
                {
                    return new RSSIInt32();
                }

                protected override void xCopyFrom(object obj)
                {
                    base.xCopyFrom(obj);

                    RSSIInt32 oth = obj as RSSIInt32;
                    if (oth == null)
                    {
                        throw new InvalidCastException();
                    }

                    BgDevice = oth.BgDevice;
                    BgHybrid = oth.BgHybrid;
                    RecvDevice = oth.RecvDevice;
                    RecvHybrid = oth.RecvHybrid;
                    StrengthDevice = oth.StrengthDevice;
                    StrengthHybrid = oth.StrengthHybrid;
                }

                protected override bool xEquals(object obj)
                {
                    if (!base.xEquals(obj))
                    {
                        return xRetNotEqual();
                    }

                    RSSIInt32 oth = obj as RSSIInt32;
                    if (oth == null)
                    {
                        return xRetNotEqual();
                    }

                    if (!BgDevice.Equals(oth.BgDevice) || 
                        !BgHybrid.Equals(oth.BgHybrid) ||
                        !RecvDevice.Equals(oth.RecvDevice) ||
                        !RecvHybrid.Equals(oth.RecvHybrid) ||
                        !StrengthDevice.Equals(oth.StrengthDevice) ||
                        !StrengthHybrid.Equals(oth.StrengthHybrid))
                    {
                        return xRetNotEqual();
                    }

                    return true;
                }

                protected override int xHashCode()
                {
                    int baseHash = base.xHashCode();

                    baseHash = baseHash ^ BgDevice.GetHashCode();
                    baseHash = baseHash ^ BgHybrid.GetHashCode();
                    baseHash = baseHash ^ RecvDevice.GetHashCode();
                    baseHash = baseHash ^ RecvHybrid.GetHashCode();
                    baseHash = baseHash ^ StrengthDevice.GetHashCode();
                    baseHash = baseHash ^ StrengthHybrid.GetHashCode();

                    return baseHash;
                }
            }
            
            /// <summary>
            /// SounderOnly and BeaconOnly are single bits (128 and 64), and SounderBeacon is both
            /// bits together: 128 + 64 = 192.
            /// </summary>
            public enum SounderControl
            {
                SounderOnly = 128,
                BeaconOnly = 64,
                SounderBeacon = 192
            }

		    /// <summary>
		    /// This enum holds the different values that can be entered into 
            /// the DevDis variable, dependent on the operation to be performed.
		    /// </summary>
		    public enum DISABLESTATE
		    {
			    AddressEnabled,		// Both the device address and its output stage are enabled.
			    InputStageDisabled,	// Only the input stage of the device is disabled.
			    OutputStageDisabled,// Only the output stage of the device is disabled.
			    AddressDisabled,	// Both the device address and its output stage are disabled.
		    }
        }

        /// <summary>
        /// Holds one hybrid hub state and a list of device states, and offers queries over them
        /// plus XML save and load.
        /// </summary>
        public class HybridSettings : SettingsIdentifiable
        {
            /// <summary>
            /// Serves as the device list's initial capacity, the limit that loaded lists are
            /// trimmed to, and the count that CreateDefaultDevices fills up to.
            /// </summary>
            public const int MAX_DEVICES = 32;

            // Hybrid hub settings
            public HybridState Hybrid
            {
                get
                {
                    return mHybrid;
                }
                set
                {
                    mHybrid = value;
                }
            }

            /// <summary>
            /// Has no setter; the list object is only replaced inside this class, by xCopyFrom or
            /// by CreateDefaultDevices when it is null.
            /// </summary>
            public SettingsList<DeviceState> Devices
            {
                get
                {
                    return mDevices;
                }
            }

            /// <summary>
            /// Skips null slots; an empty list or a list with no commissioned device gives false.
            /// </summary>
            [XmlIgnore]
            public bool AnyDeviceCommissioned
            {
                get
                {
                    foreach (DeviceState dev in mDevices)
                    {
                        if (dev != null && dev.IsCommissioned)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Needs the hub and every device slot to be retrieved, and a null slot counts as not
            /// retrieved. With a retrieved hub and an empty device list the result is true.
            /// </summary>
            [XmlIgnore]
            public bool AllRetrieved
            {
                get
                {
                    if (!mHybrid.IsRetrieved)
                    {
                        return false;
                    }

                    foreach (DeviceState dev in mDevices)
                    {
                        if (dev == null)
                        {
                            return false;
                        }

                        if (!dev.IsRetrieved)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            /// <summary>
            /// Only commissioned devices count, and only those whose RFDevices category is
            /// SOUND_SILENCE; null slots are skipped.
            /// </summary>
            [XmlIgnore]
            public bool HasAnyBoosters
            {
                get
                {
                    foreach (DeviceState dev in mDevices)
                    {
                        if (dev != null && dev.IsCommissioned)
                        {
                            if (RFDevices.sGetCategory((int)dev.Type) == RFDevices.DEVITECATEGORY.SOUND_SILENCE)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Counts a commissioned device whose category is either SOUND or SOUND_BEACON; null
            /// slots are skipped.
            /// </summary>
            [XmlIgnore]
            public bool HasAnySounders
            {
                get
                {
                    foreach (DeviceState dev in mDevices)
                    {
                        if (dev != null && dev.IsCommissioned)
                        {
                            RFDevices.DEVITECATEGORY category = RFDevices.sGetCategory((int)dev.Type);
                            if (category == RFDevices.DEVITECATEGORY.SOUND || category == RFDevices.DEVITECATEGORY.SOUND_BEACON)
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Unlike AllRetrieved, one retrieved element is enough, and both a null hub and null
            /// device slots are tolerated.
            /// </summary>
            [XmlIgnore]
            public bool HasAnyData
            {
                get
                {
                    if (mHybrid != null && mHybrid.IsRetrieved)
                    {
                        return true;
                    }

                    foreach (DeviceState device in mDevices)
                    {
                        if (device != null && device.IsRetrieved)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Kept out of the XML, so a loaded file leaves it as it was in the deserialized
            /// object, yet it is still copied, compared and hashed like the other fields.
            /// </summary>
            [XmlIgnore]
            public string Port = string.Empty;

            private HybridState mHybrid = new HybridState();
            /// <summary>
            /// Starts empty with room for MAX_DEVICES; entries appear only through deserialization,
            /// copying or CreateDefaultDevices.
            /// </summary>
            private SettingsList<DeviceState> mDevices = new SettingsList<DeviceState>(HybridSettings.MAX_DEVICES);

            public HybridSettings()
            {
            }

            /// <summary>
            /// File.Create truncates an existing file, and the stream is closed once serialization
            /// returns, even when it throws.
            /// </summary>
            public static void sSave(HybridSettings settings, string path)
            {
                using (FileStream fs = File.Create(path))
                {
                    HybridSettings.sSave(settings, fs);
                }
            }

            /// <summary>
            /// A TextWriter destination is used as is, and any other object is cast to Stream, so a
            /// destination of another type throws InvalidCastException.
            /// </summary>
            public static void sSave(HybridSettings settings, object destination)
            {
                XmlSerializer ser = new XmlSerializer(typeof(HybridSettings));
                TextWriter textWriter = destination as TextWriter;
                if (textWriter != null)
                {
                    ser.Serialize(textWriter, settings);
                }
                else
                {
                    ser.Serialize((Stream)destination, settings);
                }
            }

            /// <summary>
            /// Opens the file read-only and closes it after the stream overload has finished
            /// loading.
            /// </summary>
            public static void sLoad(HybridSettings settings, string path, bool si2xxMode)
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    HybridSettings.sLoad(settings, fs, si2xxMode);
                }
            }

            /// <summary>
            /// Deserializes into a new instance and only at the end copies it into settings, so the
            /// caller's object keeps its identity and any references to it stay valid.
            /// </summary>
            public static void sLoad(HybridSettings settings, object source, bool si2xxMode)
            {
                XmlSerializer ser = new XmlSerializer(typeof(HybridSettings));

                HybridSettings newSettings;
                TextReader textReader = source as TextReader;
                if (textReader != null)
                {
                    newSettings = ser.Deserialize(textReader) as HybridSettings;
                }
                else
                {
                    newSettings = ser.Deserialize((Stream)source) as HybridSettings;
                }

                // Drops Count - 32 entries starting at index 0, so a file with 35 devices loses
                // its first three and keeps the last 32.
                if (newSettings.Devices.Count > HybridSettings.MAX_DEVICES)
                {
                    newSettings.Devices.RemoveRange(0, newSettings.Devices.Count - HybridSettings.MAX_DEVICES);
                }

                // CreateAllNewIDs runs on the loaded copy before the final copy, so the caller's
                // settings receive the result.
                if (si2xxMode)
                {
                    newSettings.CreateAllNewIDs();
                }

                settings.CopyFrom(newSettings);
            }

            /// <summary>
            /// Unlike the query properties, does not skip null slots, so every slot must hold a
            /// device.
            /// </summary>
            public void ResetRSSI()
            {
                foreach (DeviceState device in mDevices)
                {
                    device.ResetRSSI();
                }
            }

            /// <summary>
            /// Touches only the hub; device states keep their status.
            /// </summary>
            public void ResetStatus()
            {
                Hybrid.ResetStatus();
            }

            /// <summary>
            /// Tops the list up to MAX_DEVICES while keeping the existing entries, giving each new
            /// device Address index + 1: with 30 entries present, two devices with addresses 31 and
            /// 32 are added, and a full list is left unchanged.
            /// </summary>
            public void CreateDefaultDevices()
            {
                if (mDevices == null)
                {
                    mDevices = new SettingsList<DeviceState>();
                }

                for (int i = mDevices.Count; i < HybridSettings.MAX_DEVICES; ++i)
                {
                    DeviceState device = new DeviceState();
                    device.Address = (byte)(i + 1);
                    mDevices.Add(device);
                }
            }

            protected override ISettings xNew()
            {
                return new HybridSettings();
            }

            /// <summary>
            /// Port is assigned directly, while the hub and the device list are replaced with what
            /// Settings.sSafeCopy returns for the source's members.
            /// </summary>
            protected override void xCopyFrom(object obj)
            {
                base.xCopyFrom(obj);

                HybridSettings oth = obj as HybridSettings;
                if (oth == null)
                {
                    throw new InvalidCastException();
                }

                Port = oth.Port;

                mHybrid = Settings.sSafeCopy<HybridState>(oth.mHybrid);
                mDevices = Settings.sSafeCopy<DeviceState>(oth.mDevices);
            }

            /// <summary>
            /// The hub is compared with object.Equals, which handles null on either side, and the
            /// device lists are compared element by element through Collections.AllEquals.
            /// </summary>
            protected override bool xEquals(object obj)
            {
                if (!base.xEquals(obj))
                {
                    return xRetNotEqual();
                }

                HybridSettings oth = obj as HybridSettings;
                if (oth == null)
                {
                    return xRetNotEqual();
                }
                
                if (!Port.Equals(oth.Port) ||
                    !object.Equals(mHybrid, oth.mHybrid))
                {
                    return xRetNotEqual();
                }

                if (!Collections.AllEquals(mDevices, oth.mDevices))
                {
                    return xRetNotEqual();
                }

                return true;
            }

            /// <summary>
            /// Hashes the same three members that xEquals compares, with sSafeHash used for Port
            /// and the hub.
            /// </summary>
            protected override int xHashCode()
            {
                int baseHash = base.xHashCode();

                baseHash = baseHash ^ Settings.sSafeHash(Port);
                baseHash = baseHash ^ Settings.sSafeHash(mHybrid);
                baseHash = baseHash ^ Collections.GetHashCode(mDevices);

                return baseHash;
            }

            /// <summary>
            /// Yields the base sub-settings first, then the hub if present, then the devices, so
            /// callers walking the tree see the hub before any device.
            /// </summary>
            protected override IEnumerable<ISettings> xEnumerateSubSettings()
            {
                foreach (ISettings s in base.xEnumerateSubSettings())
                {
                    yield return s;
                }

                if (mHybrid != null)
                {
                    yield return mHybrid;
                }

                foreach (ISettings s in Settings.sSafeEnumerate(mDevices))
                {
                    yield return s;
                }
            }
        }
        
        /// <summary>
        /// Describes an element of a floor view: its colours, border, text and image, and a tree of
        /// sub-elements that can be added and removed.
        /// </summary>
        public interface IFloorElement : ISettingsIdentifiable, IViewModel
        {
            Color BackColor { get; set; }
            Color BorderColor { get; set; }
            int BorderWidth { get; set; }
            Color TextBackColor { get; set; }
            Color TextColor { get; set; }
            string Text { get; set; }
            FloorViewImage Image { get; }

            IEnumerable<IFloorElement> AllSubElements { get; }

            string Description { get; }
            string ChildDescription { get; }

            IFloorElement AddSub();
            void RemoveSub(IFloorElement sub);
        }

        /// <summary>
        /// A floor element that also holds FloorViewDevice children and can create new ones.
        /// </summary>
        public interface IFloorDevices : IFloorElement
        {
            IEnumerable<FloorViewDevice> SubDevices { get; }

            FloorViewDevice AddDevice();
        }
        
        /// <summary>
        /// Groups the automatic zone-group flags with an allocation list and its read-only maximum.
        /// </summary>
        public interface IRequireAutoZGBuild
        {
            bool HasUserChosenAutoZGMode { get; set; }
            bool LastChosenZGWasAutoZGMode { get; set; }
            bool IsUsingAutomaticZoneGroups { get; set; }
            bool AreAutomaticZoneGroupsUnpacked { get; set; }
            SettingsList<AllocatedEntry> Allocated { get; set; }
            int MaxAllocation { get; }
        }
        
        /// <summary>
        /// Lazily yields fire sites and then EC sites, skipping either list when it is null; each
        /// enumeration reads the lists afresh.
        /// </summary>
        public IEnumerable<Site> AllSites
        {
            get
            {
                if (FireSites != null)
                {
                    foreach (FireSite site in FireSites)
                    {
                        yield return site;
                    }
                }

                if (ECSites != null)
                {
                    foreach (ECSite site in ECSites)
                    {
                        yield return site;
                    }
                }
            }
        }
    }
}
