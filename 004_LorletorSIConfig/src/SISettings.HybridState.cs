/*
 * Holds the state read back from a hybrid unit (HybridState) and from each of its devices
 * (DeviceState), and turns mode, address and status bytes into localized text from Resources.
 * HybridState keeps the current mode and its target address, version and system details, latched
 * flags, global sounder settings and two status bytes. DeviceState keeps per-device identity,
 * commissioning source, status, disable state, RSSI statistics, packet and frequency errors,
 * firmware versions and sounder settings. Both plug into the Settings base through xNew,
 * xCopyFrom, xEquals, xHashCode and xEnumerateSubSettings, each calling the base first. A field
 * added to either class must be added to all of these overrides in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorletor.Devices.Common;
using Lorletor.Utils;
using Lorletor.Devices.Fire;
using Lorletor.SI.Config.Properties;

namespace Lorletor.SI.Config {
   public partial class SISettings : SettingsIdentifiable {

      public partial class HybridState:Settings {
         /// <summary>
         /// Members take consecutive values from 0 (Quienscent) to 13 (FrequencyError), while
         /// HardReset and SounderProgramming are pinned to 240 and 241. Inserting or reordering a
         /// member above FrequencyError shifts the values of every member after it.
         /// </summary>
         public enum MODE {
            Quienscent,
            Commission,
            Decommission,
            SystemRescan,
            TestOn,
            TestOff,
            RSSIDiagnostics,
            PacketErrorCount,
            ClearPacketErrorCount,
            DeviceFirmware,
            Enable,
            Disable,
            WirelessSync,
            FrequencyError,
            HardReset = 240,
            SounderProgramming = 241
         }

         /// <summary>
         /// Values run from 0 (OneHzSweep) to 7 (BellTone) in declaration order, so reordering
         /// members changes their numeric values.
         /// </summary>
         public enum SounderTone {
            OneHzSweep,
            Continuous,
            PulsedBeep,
            TwoTone,
            DINTone,
            SlowWhoop,
            Temporal,
            BellTone
         }

         /// <summary>
         /// The values step by 0x08, so each volume is a combination of bits 3 and 4 of a byte
         /// (0x00, 0x08, 0x10, 0x18) and leaves the other bits clear.
         /// </summary>
         public enum SounderVolume {
            db70 = 0x00,
            db80 = 0x08,
            db90 = 0x10,
            db100 = 0x18
         }

         public HybridState()
            : base() {

            // A new state starts as not retrieved, in Quiescent mode at address 0, with zero IDs,
            // frequencies and status bytes and default (0.0) versions. The sounder defaults are
            // the Continuous tone at db90.
            this.IsRetrieved = false;
            this.Mode = MODE.Quienscent;
            this.ModeAddress = 0;
            this.HybridSerial = new RFSerial();
            this.LoopVersion = new Version();
            this.DisplayVersion = new Version();
            this.RFVersion = new Version();
            this.SystemID = 0;
            this.SystemFreq = 0;
            this.LatchedFaults = false;
            this.LatchedFires = false;
            this.GlobalTone = SounderTone.Continuous;
            this.GlobalVolume = SounderVolume.db90;
            this.SyncID = 0;
            this.SyncFreq = 0;
            this.Status1 = 0;
            this.Status2 = 0;

         }

         /// <summary>
         /// Returns only the mode, its address and both status bytes to their constructor defaults.
         /// Serial, versions, system and sync details, latched flags and sounder settings are kept.
         /// </summary>
         public void ResetStatus() {

            this.Mode = MODE.Quienscent;
            this.ModeAddress = 0;
            this.Status1 = 0;
            this.Status2 = 0;

         }

         #region BackEnd Implementation


         /// <summary>
         /// Builds the text for a mode and its target address. Addresses are zero-based and shown
         /// one-based through xsFormatForIndex. Some addresses have fixed meanings: for Commission
         /// and Decommission any value from 32 up means the hybrid or all devices. For the
         /// diagnostic and test modes, exactly 32 means global. For Enable and Disable, 255 means
         /// all, 32 means sounders and 33 means outputs. Example: Commission with address 5 gives
         /// CommissionToBooster formatted with address number 6.
         /// </summary>
         public static string sGenModeDescription(MODE mode, byte modeAddress) {

            switch (mode) {

               case MODE.Quienscent:
                  return Resources.Quiescent;

               case MODE.Commission:
                  // This covers 32 through 255, so no address in that range is ever shown as a
                  // booster number.
                  if (modeAddress >= 32) {

                     return Resources.CommissionToHybrid;

                  }
                  else {

                     // Only addresses 0 to 31 reach this branch, and they appear as 1 to 32.
                     return xsFormatForIndex(Resources.CommissionToBooster, modeAddress);

                  }

               case MODE.Decommission:
                  if (modeAddress >= 32) {

                     return Resources.DecommissionAll;

                  }
                  else {

                     return xsFormatForIndex(Resources.DecommissionDevice, modeAddress);

                  }

               case MODE.SystemRescan:
                  return Resources.SystemRescan;

               case MODE.TestOn:

                  // Only exactly 32 counts as global here. Address 33 or higher falls through to
                  // the per-address text, so 33 is shown as address 34.
                  if (modeAddress == 32) {

                     // The test text and the word Global are combined through the TextBracketText
                     // format, the same wrapper xsFormatForIndex uses for an address number.
                     return string.Format(Resources.TextBracketText, Resources.TestLEDOn, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.TestLEDOn, modeAddress);

                  }

               case MODE.TestOff:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.TestLEDOff, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.TestLEDOff, modeAddress);

                  }

               case MODE.RSSIDiagnostics:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.RSSIDiagnostic, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.RSSIDiagnostic, modeAddress);

                  }

               case MODE.PacketErrorCount:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.PacketErrorDiagnostic, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.PacketErrorDiagnostic, modeAddress);

                  }

               case MODE.ClearPacketErrorCount:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.ClearPacketErrorDiagnostic, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.ClearPacketErrorDiagnostic, modeAddress);

                  }

               case MODE.DeviceFirmware:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.FirmwareDiagnostic, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.FirmwareDiagnostic, modeAddress);

                  }

               case MODE.Enable:

                  // The order of checks matters only for readability, since 255, 32 and 33 are
                  // distinct. Any other value, including 34 to 254, is treated as a single device.
                  if (modeAddress == 255) {

                     return Resources.EnableAll;

                  }
                  else if (modeAddress == 32) {

                     return Resources.EnableSounders;

                  }
                  else if (modeAddress == 33) {

                     return Resources.EnableOutputs;

                  }
                  else {

                     return xsFormatForIndex(Resources.EnableDevice, modeAddress);

                  }

               case MODE.Disable:

                  if (modeAddress == 255) {

                     return Resources.DisableAll;

                  }
                  else if (modeAddress == 32) {

                     return Resources.DisableSounders;

                  }
                  else if (modeAddress == 33) {

                     return Resources.DisableOutputs;

                  }
                  else {

                     return xsFormatForIndex(Resources.DisableDevice, modeAddress);

                  }

               case MODE.WirelessSync:
                  // The address is ignored for this mode, as it is for Quiescent, SystemRescan,
                  // HardReset and SounderProgramming.
                  return  Resources.WirelessSync;

               case MODE.FrequencyError:

                  if (modeAddress == 32) {

                     return string.Format(Resources.TextBracketText, Resources.FrequencyErrorDiagnostic, Resources.Global);

                  }
                  else {

                     return xsFormatForIndex(Resources.FrequencyErrorDiagnostic, modeAddress);

                  }

               case MODE.HardReset:
                  return Resources.HardReset;

               case MODE.SounderProgramming:
                  return Resources.SounderProgramming;


               // Any value that is not a named member reaches this branch, for example a mode byte
               // of 14 or 242 cast to MODE.
               default:
                  return Resources.Unknown;

            }
         }

         /// <summary>
         /// Decodes status1 bit by bit; status2 is not read. Bit 0x08 means healthy and, when set,
         /// suppresses the fault bits 0x01 and 0x02. Bit 0x80 (alarms) is checked on its own.
         /// Examples: 0x83 gives DeviceFaults / RFToSPFFault - DeviceAlarms, 0x88 gives Healthy -
         /// DeviceAlarms, and 0x00 gives an empty string.
         /// </summary>
         public static string sGenStatusDescription(byte status1, byte status2) {

            StringBuilder statusDescription = new StringBuilder();

            if ((status1 & 0x08) > 0) {         

               // healthy
               statusDescription.Append(Resources.Healthy);

            }
            else {

               if ((status1 & 0x01) > 0) {

                  // device faults
                  statusDescription.Append(Resources.DeviceFaults);

               }

               if ((status1 & 0x02) > 0) {

                  // The separator is written only when something precedes it, so a lone RF fault
                  // (status1 = 0x02) has no leading " / ".
                  if (statusDescription.Length > 0) {

                     statusDescription.Append(" / ");

                  }

                  statusDescription.Append(Resources.RFToSPFFault);

               }

            }

            // This check sits outside the healthy branch, so alarms are reported whether or not
            // the healthy bit is set.
            if ((status1 & 0x80) > 0) {

               if (statusDescription.Length > 0) {

                  statusDescription.Append(" - ");

               }

               // device alarms
               statusDescription.Append(Resources.DeviceAlarms);

            }



            return statusDescription.ToString();

         }


         #endregion


         #region CopyTo Implementation 

         /// <summary>
         /// Supplies a fresh default instance of this exact type to the Settings base.
         /// </summary>
         protected override ISettings xNew() {

            return new HybridState();
         }

         /// <summary>
         /// The base copies its own fields first. If obj is not a HybridState, InvalidCastException
         /// is thrown after that base copy has already happened. HybridSerial is duplicated through
         /// sSafeCopy, while the three Version references are shared; System.Version is immutable.
         /// </summary>
         protected override void xCopyFrom(object obj) {

            base.xCopyFrom(obj);

            HybridState objFrom = obj as HybridState;

            if (objFrom == null) {

               throw new InvalidCastException();

            }

            this.IsRetrieved = objFrom.IsRetrieved;
            this.Mode = objFrom.Mode;
            this.ModeAddress = objFrom.ModeAddress;
            this.HybridSerial = sSafeCopy(objFrom.HybridSerial);
            this.LoopVersion = objFrom.LoopVersion;
            this.DisplayVersion = objFrom.DisplayVersion;
            this.RFVersion = objFrom.RFVersion;
            this.SystemID = objFrom.SystemID;
            this.SystemFreq = objFrom.SystemFreq;
            this.LatchedFaults = objFrom.LatchedFaults;
            this.LatchedFires = objFrom.LatchedFires;
            this.GlobalTone = objFrom.GlobalTone;
            this.GlobalVolume = objFrom.GlobalVolume;
            this.SyncID = objFrom.SyncID;
            this.SyncFreq = objFrom.SyncFreq;
            this.Status1 = objFrom.Status1;
            this.Status2 = objFrom.Status2;
         }

         /// <summary>
         /// The base comparison runs first, and every mismatch is returned through xRetNotEqual.
         /// Reference-typed fields use the static object.Equals, so two null values count as equal
         /// and a null value never matches a non-null one. This list must match the fields copied
         /// in xCopyFrom and hashed in xHashCode.
         /// </summary>
         protected override bool xEquals(object obj) {

            if (!base.xEquals(obj)) {

               return xRetNotEqual();
            }

            HybridState objEquals = obj as HybridState;

            if (objEquals == null) {

               return xRetNotEqual();
            }

            if (this.IsRetrieved.Equals(objEquals.IsRetrieved) &&
                this.Mode.Equals(objEquals.Mode) &&
                this.ModeAddress.Equals(objEquals.ModeAddress) &&
                object.Equals(this.HybridSerial, objEquals.HybridSerial) &&
                object.Equals(this.LoopVersion, objEquals.LoopVersion) &&
                object.Equals(this.DisplayVersion, objEquals.DisplayVersion) &&
                object.Equals(this.RFVersion, objEquals.RFVersion) &&
                this.SystemID.Equals(objEquals.SystemID) &&
                this.SystemFreq.Equals(objEquals.SystemFreq) &&
                this.LatchedFaults.Equals(objEquals.LatchedFaults) &&
                this.LatchedFires.Equals(objEquals.LatchedFires) &&
                this.GlobalTone.Equals(objEquals.GlobalTone) &&
                this.GlobalVolume.Equals(objEquals.GlobalVolume) &&
                this.SyncID.Equals(objEquals.SyncID) &&
                this.SyncFreq.Equals(objEquals.SyncFreq) &&
                this.Status1.Equals(objEquals.Status1) &&
                this.Status2.Equals(objEquals.Status2)
               ) {

               return true;

            }


            return xRetNotEqual();

         }

         /// <summary>
         /// Every field compared in xEquals is XOR-folded onto the base hash, so equal objects
         /// produce equal hashes. Reference-typed fields go through sSafeHash rather than a direct
         /// GetHashCode call.
         /// </summary>
         protected override int xHashCode() {
            int r = base.xHashCode();

            r ^= this.IsRetrieved.GetHashCode();
            r ^= this.Mode.GetHashCode();
            r ^= this.ModeAddress.GetHashCode();
            r ^= sSafeHash(this.HybridSerial);
            r ^= sSafeHash(this.LoopVersion);
            r ^= sSafeHash(this.DisplayVersion);
            r ^= sSafeHash(this.RFVersion);
            r ^= this.SystemID.GetHashCode();
            r ^= this.SystemFreq.GetHashCode();
            r ^= this.LatchedFaults.GetHashCode();
            r ^= this.LatchedFires.GetHashCode();
            r ^= this.GlobalTone.GetHashCode();
            r ^= this.GlobalVolume.GetHashCode();
            r ^= this.SyncID.GetHashCode();
            r ^= this.SyncFreq.GetHashCode();
            r ^= this.Status1.GetHashCode();
            r ^= this.Status2.GetHashCode();

            return r;
         }

         /// <summary>
         /// Yields the base sub-settings, then HybridSerial when it is set. The Version fields are
         /// not ISettings and are not yielded.
         /// </summary>
         protected override IEnumerable<ISettings> xEnumerateSubSettings() {

            foreach (ISettings subIs in base.xEnumerateSubSettings()) {

               yield return subIs;
            }

            if (this.HybridSerial != null) {

               yield return this.HybridSerial;

            }

         }

         #endregion

         /// <summary>
         /// Wraps the message and a one-based address number in TextBracketText. Adding 1 promotes
         /// the byte to int, so index 255 becomes 256 instead of wrapping to 0.
         /// </summary>
         protected static string xsFormatForIndex(string message, byte index) {

            return string.Format(
                 Resources.TextBracketText,
                 message,
                 string.Format(Resources.AddressNumber, index + 1)
              );

         }
      }




      public partial class DeviceState : Settings {

         #region Properties

         /// <summary>
         /// Enable or disable state of the device, as described by sGenDes. A new state starts as
         /// AddressDisabled.
         /// </summary>
         public DISABLESTATE DisableState { get; set; }
         public bool IsRetrieved { get; set; }
         public byte Index { get; set; }
         public byte Address { get; set; }
         public byte Type { get; set; }
         /// <summary>
         /// Source is the commissioning path: 0 means the hybrid, 1 to 32 a booster, and 255 not
         /// commissioned. PathDescription, IsCommissioned and IsOnBooster all read it.
         /// </summary>
         public byte Source { get; set; }
         public RFSerial Serial { get; set; }
         public byte Status1 { get; set; }
         public byte Status2 { get; set; }
         /// <summary>
         /// Each Got flag records whether the matching group of readings (RSSI, packet errors,
         /// firmware, frequency error) has been filled in. The values beside a flag keep their
         /// defaults until it is set.
         /// </summary>
         public bool GotRSSI { get; set; }
         public RSSIInt32 CurrentRSSI { get; set; }
         public RSSIInt32 MinRSSI { get; set; }
         public RSSIInt32 MaxRSSI { get; set; }
         /// <summary>
         /// Running sum of RSSI samples, paired with AverageCountRSSI below.
         /// RSSIInt64.UpdateAverage divides the sum by the count.
         /// </summary>
         public RSSIInt64 AverageSumRSSI { get; set; }
         public long AverageCountRSSI { get; set; }
         public bool GotPacketErrorCount { get; set; }
         public int DevicePacketErrors { get; set; }
         public int HybridPacketErrors { get; set; }
         public bool GotFirmwareStatus { get; set; }
         /// <summary>
         /// HostSoftwareVersion itself is XmlIgnore, so XML serialization carries it through this
         /// string. The default 0.0 version becomes "0.0" and parses back to the same value.
         /// </summary>
         public string HostSoftwareVersionText {
            get {
               if (this.HostSoftwareVersion != null) {

                  return this.HostSoftwareVersion.ToString();

               }

               return string.Empty;

            }
            set {

               // Null or empty text clears the version to null. Any other text goes to the Version
               // constructor, which throws on text it cannot parse, such as "abc" or a single
               // number like "3".
               if (string.IsNullOrEmpty(value)) {

                  this.HostSoftwareVersion = null;

               }
               else {

                  this.HostSoftwareVersion = new Version(value);

               }

            }
         }

         public string RFVersionText {
            get {
               if (this.RFVersion != null) {

                  return this.RFVersion.ToString();
               }

               return string.Empty;

            }
            // The same rules as HostSoftwareVersionText: null or empty clears the value, and text
            // that does not parse throws.
            set {

               if (string.IsNullOrEmpty(value)) {

                  this.RFVersion = null;

               }
               else {


                  this.RFVersion = new Version(value);

               }


            }
         }

         /// <summary>
         /// Excluded from XML; HostSoftwareVersionText stands in for it.
         /// </summary>
         [System.Xml.Serialization.XmlIgnore]

         public Version HostSoftwareVersion { get; set; }
         /// <summary>
         /// Excluded from XML; RFVersionText stands in for it.
         /// </summary>
         [System.Xml.Serialization.XmlIgnore]
         public Version RFVersion { get; set; }
         public bool GotFreqError { get; set; }
         public int DeviceFreqError { get; set; }
         public int HybridFreqError { get; set; }
         /// <summary>
         /// Reuses the hybrid's SounderVolume values; a new state defaults to db90.
         /// </summary>
         public HybridState.SounderVolume Volume { get; set; }
         public SounderControl DeviceSounderControl { get; set; }



         /// <summary>
         /// Maps Source to text: 0 gives the hybrid, 1 to 32 a booster, and 255 not commissioned.
         /// Values 33 to 254 give Unknown, for example a Source of 40.
         /// </summary>
         [System.Xml.Serialization.XmlIgnore]
         public string PathDescription {
            get {
               if (this.Source == 0) {

                  return Resources.CommissionedToHybrid;

               }
               else if (this.Source <= 32) {

                  return Resources.CommissionedToBooster;

               }
               else if (this.Source == 255) {

                  return Resources.NotCommissioned;

               }
               else {

                  return Resources.Unknown;

               }

            }

         }



         /// <summary>
         /// True only after the device has been retrieved and Source is 0 to 32. The default Source
         /// of 255 therefore reads as not commissioned.
         /// </summary>
         [System.Xml.Serialization.XmlIgnore]
         public bool IsCommissioned {

            get {

               return this.IsRetrieved && (this.Source <= 32);

            }
         }


         /// <summary>
         /// Like IsCommissioned but excludes Source 0, so a device commissioned directly to the
         /// hybrid gives false.
         /// </summary>
         [System.Xml.Serialization.XmlIgnore]
         public bool IsOnBooster {

            get {

               return this.IsRetrieved && this.Source > 0 && this.Source <= 32;

            }
         }



         #endregion

         #region Constructors

         /// <summary>
         /// Source 255 and AddressDisabled make a new state read as an uncommissioned, disabled
         /// device. The serial starts as RFSerial(0).
         /// </summary>
         public DeviceState() {

            this.IsRetrieved = false;
            this.Index = 0;
            this.Address = 0;
            this.Type = 0;
            this.Source = 255;
            this.Serial = new RFSerial(0);
            this.Status1 = 0;
            this.Status2 = 0;
            this.DisableState = DISABLESTATE.AddressDisabled;
            this.GotRSSI = false;
            this.CurrentRSSI = new RSSIInt32();
            this.MinRSSI = new RSSIInt32();
            this.MaxRSSI = new RSSIInt32();
            this.AverageSumRSSI = new RSSIInt64();
            this.AverageCountRSSI = 0;
            this.GotPacketErrorCount = false;
            this.DevicePacketErrors = 0;
            this.HybridPacketErrors = 0;
            this.GotFirmwareStatus = false;
            this.HostSoftwareVersion = new Version();
            this.RFVersion = new Version();
            this.GotFreqError = false;
            this.DeviceFreqError = 0;
            this.HybridFreqError = 0;
            this.Volume = HybridState.SounderVolume.db90;
            this.DeviceSounderControl = SounderControl.SounderBeacon;
         }

         #endregion

         /// <summary>
         /// Copies only the status bytes and the disable state; identity, RSSI and version fields
         /// stay as they are. A null rhs throws NullReferenceException.
         /// </summary>
         public void CopyStatus(DeviceState rhs) {

            this.Status1 = rhs.Status1;
            this.Status2 = rhs.Status2;
            this.DisableState = rhs.DisableState;
         }

         /// <summary>
         /// The old index, address and retrieved flag are captured first, because CopyFrom from a
         /// freshly constructed DeviceState overwrites them with defaults. Each flag then restores
         /// only its own group, so passing false for both gives a fully default state with Source
         /// 255.
         /// </summary>
         public void ResetToUncommissioned(bool preserveIndexAddress, bool preserveRetrieved) {

            byte oldIndex = this.Index;
            byte oldAddress = this.Address;
            bool oldRetrieved = this.IsRetrieved;

            this.CopyFrom(new DeviceState());

            if (preserveIndexAddress) {

               this.Index = oldIndex;
               this.Address = oldAddress;

            }

            if (preserveRetrieved) {

               this.IsRetrieved = oldRetrieved;

            }

         }

         /// <summary>
         /// Clears the RSSI readings together with the running sum and count, so later averages
         /// start from zero samples. Fresh objects are assigned rather than zeroing the old ones,
         /// so any references already handed out keep their previous values.
         /// </summary>
         public void ResetRSSI() {

            this.GotRSSI = false;
            this.CurrentRSSI = new RSSIInt32();
            this.MinRSSI = new RSSIInt32();
            this.MaxRSSI = new RSSIInt32();
            this.AverageSumRSSI = new RSSIInt64();
            this.AverageCountRSSI = 0;


         }

         /// <summary>
         /// Creates a device object of FireDevice kind from the raw Type byte. failAction is passed
         /// through to decide what Device.sCreate does when the type cannot be created.
         /// </summary>
         public Lorletor.Devices.Common.Device CreateDeviceType(Lorletor.Devices.Common.Device.FAILACTION failAction) {

            return Lorletor.Devices.Common.Device.sCreate (typeof(Lorletor.Devices.Fire.FireDevice), this.Type, failAction);

         }

         /// <summary>
         /// Inputs-disabled and outputs-disabled states are still described as Enabled, with the
         /// disabled stage joined through TextDashText. Any other DISABLESTATE value throws.
         /// </summary>
         public static string sGenDes(DISABLESTATE state) {

            switch (state) {

               case DISABLESTATE.AddressDisabled:
                  return Resources.Disabled;

               case DISABLESTATE.AddressEnabled:
                  return Resources.Enabled;

               case DISABLESTATE.InputStageDisabled:
                  return string.Format(Resources.TextDashText, 
                     Resources.Enabled, 
                     Resources.InputsDisabled);

               case DISABLESTATE.OutputStageDisabled:
                  return string.Format(Resources.TextDashText, 
                     Resources.Enabled,
                     Resources.OutputsDisabled);

               default:
                  throw new Exception("Unknown type.");

            }

         }

         #region Copy and Equals Implementation 

         protected override ISettings xNew() {

            return new DeviceState();
         }

         /// <summary>
         /// Follows the same order as HybridState.xCopyFrom: the base is copied first, then a wrong
         /// type throws InvalidCastException. Serial and the four RSSI objects are duplicated
         /// through sSafeCopy, so later changes such as AddToTotal on the copy leave the source
         /// alone. The Version references are shared.
         /// </summary>
         protected override void xCopyFrom(object obj) {

            base.xCopyFrom(obj);

            DeviceState objFrom = obj as DeviceState;

            if (objFrom == null) {

               throw new InvalidCastException();

            }

            this.IsRetrieved = objFrom.IsRetrieved;
            this.Index = objFrom.Index;
            this.Address = objFrom.Address;
            this.Type = objFrom.Type;
            this.Source = objFrom.Source;
            this.Serial = sSafeCopy(objFrom.Serial);
            this.Status1 = objFrom.Status1;
            this.Status2 = objFrom.Status2;
            this.DisableState = objFrom.DisableState;
            this.GotRSSI = objFrom.GotRSSI;
            this.CurrentRSSI = sSafeCopy(objFrom.CurrentRSSI);
            this.MinRSSI = sSafeCopy(objFrom.MinRSSI);
            this.MaxRSSI = sSafeCopy(objFrom.MaxRSSI);
            this.AverageSumRSSI = sSafeCopy(objFrom.AverageSumRSSI);
            this.AverageCountRSSI = objFrom.AverageCountRSSI;
            this.GotPacketErrorCount = objFrom.GotPacketErrorCount;
            this.DevicePacketErrors = objFrom.DevicePacketErrors;
            this.HybridPacketErrors = objFrom.HybridPacketErrors;
            this.GotFirmwareStatus = objFrom.GotFirmwareStatus;
            this.HostSoftwareVersion = objFrom.HostSoftwareVersion;
            this.RFVersion = objFrom.RFVersion;
            this.GotFreqError = objFrom.GotFreqError;
            this.DeviceFreqError = objFrom.DeviceFreqError;
            this.HybridFreqError = objFrom.HybridFreqError;
            this.Volume = objFrom.Volume;
            this.DeviceSounderControl = objFrom.DeviceSounderControl;
         }

         /// <summary>
         /// The base comparison comes first, then every field, in the same set as xCopyFrom and
         /// xHashCode. Reference-typed fields use object.Equals, so two null values compare equal.
         /// </summary>
         protected override bool xEquals(object obj) {

            if (!base.xEquals(obj)) {

               return xRetNotEqual();
            }

            DeviceState objEquals = obj as DeviceState;

            if (objEquals == null) {

               return xRetNotEqual();
            }

            if (this.IsRetrieved.Equals(objEquals.IsRetrieved) &&
                this.Index.Equals(objEquals.Index) &&
                this.Address.Equals(objEquals.Address) &&
                this.Type.Equals(objEquals.Type) &&
                this.Source.Equals(objEquals.Source) &&
                object.Equals(this.Serial, objEquals.Serial) &&
                this.Status1.Equals(objEquals.Status1) &&
                this.Status2.Equals(objEquals.Status2) &&
                this.DisableState.Equals(objEquals.DisableState) &&
                this.GotRSSI.Equals(objEquals.GotRSSI) &&
                object.Equals(this.CurrentRSSI, objEquals.CurrentRSSI) &&
                object.Equals(this.MinRSSI, objEquals.MinRSSI) &&
                object.Equals(this.MaxRSSI, objEquals.MaxRSSI) &&
                object.Equals(this.AverageSumRSSI, objEquals.AverageSumRSSI) &&
                this.AverageCountRSSI.Equals(objEquals.AverageCountRSSI) &&
                this.GotPacketErrorCount.Equals(objEquals.GotPacketErrorCount) &&
                this.DevicePacketErrors.Equals(objEquals.DevicePacketErrors) &&
                this.HybridPacketErrors.Equals(objEquals.HybridPacketErrors) &&
                this.GotFirmwareStatus.Equals(objEquals.GotFirmwareStatus) &&
                object.Equals(this.HostSoftwareVersion, objEquals.HostSoftwareVersion) &&
                object.Equals(this.RFVersion, objEquals.RFVersion) &&
                this.GotFreqError.Equals(objEquals.GotFreqError) &&
                this.DeviceFreqError.Equals(objEquals.DeviceFreqError) &&
                this.HybridFreqError.Equals(objEquals.HybridFreqError) &&
                this.Volume.Equals(objEquals.Volume) &&
                this.DeviceSounderControl.Equals(objEquals.DeviceSounderControl)
               ) {

               return true;

            }


            return xRetNotEqual();

         }

         /// <summary>
         /// XOR-folds every field compared in xEquals onto the base hash, using sSafeHash for the
         /// reference-typed fields.
         /// </summary>
         protected override int xHashCode() {
            int r = base.xHashCode();

            r ^= this.IsRetrieved.GetHashCode();
            r ^= this.Index.GetHashCode();
            r ^= this.Address.GetHashCode();
            r ^= this.Type.GetHashCode();
            r ^= this.Source.GetHashCode();
            r ^= sSafeHash(this.Serial);
            r ^= this.Status1.GetHashCode();
            r ^= this.Status2.GetHashCode();
            r ^= this.DisableState.GetHashCode();
            r ^= this.GotRSSI.GetHashCode();
            r ^= sSafeHash(this.CurrentRSSI);
            r ^= sSafeHash(this.MinRSSI);
            r ^= sSafeHash(this.MaxRSSI);
            r ^= sSafeHash(this.AverageSumRSSI);
            r ^= this.AverageCountRSSI.GetHashCode();
            r ^= this.GotPacketErrorCount.GetHashCode();
            r ^= this.DevicePacketErrors.GetHashCode();
            r ^= this.HybridPacketErrors.GetHashCode();
            r ^= this.GotFirmwareStatus.GetHashCode();
            r ^= sSafeHash(this.HostSoftwareVersion);
            r ^= sSafeHash(this.RFVersion);
            r ^= this.GotFreqError.GetHashCode();
            r ^= this.DeviceFreqError.GetHashCode();
            r ^= this.HybridFreqError.GetHashCode();
            r ^= this.Volume.GetHashCode();
            r ^= this.DeviceSounderControl.GetHashCode();

            return r;
         }

         /// <summary>
         /// Only the base sub-settings are yielded; Serial and the RSSI objects are not enumerated
         /// here, unlike HybridSerial in HybridState.
         /// </summary>
         protected override IEnumerable<ISettings> xEnumerateSubSettings() {

            foreach (ISettings subIs in base.xEnumerateSubSettings()) {

               yield return subIs;
            }

         }
         #endregion


         
         
         #region Nested Type RSSIInt64

         public partial class RSSIInt64:Settings {

            #region Properties

            /// <summary>
            /// These are the same six readings as RSSIInt32 but held as long. One instance can
            /// serve as a running total (AverageSumRSSI) or as a computed average.
            /// </summary>
            public long BgDevice { get; set; }
            public long BgHybrid { get; set; }
            public long RecvDevice { get; set; }
            public long RecvHybrid { get; set; }
            public long StrengthDevice {get ; set; }
            public long StrengthHybrid {get ; set; }
            

            #endregion


            #region Constructors

            public RSSIInt64() {

               this.BgDevice = 0;
               this.BgHybrid = 0;
               this.RecvDevice = 0;
               this.RecvHybrid = 0;
               this.StrengthDevice = 0;
               this.StrengthHybrid = 0;

            }

            #endregion

            /// <summary>
            /// Adds each of the six readings of one sample onto these totals. No sample count is
            /// kept here, so the caller must track the count separately to feed UpdateAverage.
            /// </summary>
            public void AddToTotal(RSSIInt32 rhs){

               this.BgDevice += rhs.BgDevice;
               this.BgHybrid += rhs.BgHybrid;
               this.RecvDevice += rhs.RecvDevice;
               this.RecvHybrid += rhs.RecvHybrid;
               this.StrengthDevice += rhs.StrengthDevice;
               this.StrengthHybrid += rhs.StrengthHybrid;

             
            }

            /// <summary>
            /// Overwrites this instance with total divided by count, field by field, using integer
            /// division that truncates toward zero. For example, a total of 205 over a count of 2
            /// gives 102, and -205 over 2 gives -102. A count of 0 sets every field to zero instead
            /// of dividing, which avoids a DivideByZeroException.
            /// </summary>
            public void UpdateAverage(RSSIInt64 total, long count){

               if (count == 0) {

                  this.BgDevice = 0;
                  this.BgHybrid = 0;
                  this.RecvDevice = 0;
                  this.RecvHybrid = 0;
                  this.StrengthDevice = 0;
                  this.StrengthHybrid = 0;


               } else {

                  this.BgDevice = total.BgDevice / count;
                  this.BgHybrid = total.BgHybrid / count;
                  this.RecvDevice = total.RecvDevice / count;
                  this.RecvHybrid = total.RecvHybrid / count;
                  this.StrengthDevice = total.StrengthDevice / count;
                  this.StrengthHybrid = total.StrengthHybrid / count;

               }
            }

            
         }

         #endregion
      }




   }
}
