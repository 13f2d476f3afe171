namespace Lorletor.SI.Config.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorletor.SI.Config.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddressNumber {
            get { return ResourceManager.GetString("AddressNumber", resourceCulture); }
        }

        internal static string AddressNumberText {
            get { return ResourceManager.GetString("AddressNumberText", resourceCulture); }
        }

        internal static string AdrNumber {
            get { return ResourceManager.GetString("AdrNumber", resourceCulture); }
        }

        internal static string AllocationListIsRefAutoZG {
            get { return ResourceManager.GetString("AllocationListIsRefAutoZG", resourceCulture); }
        }

        internal static string AllocationListTooLarge {
            get { return ResourceManager.GetString("AllocationListTooLarge", resourceCulture); }
        }

        internal static string ANSI_S_3_41 {
            get { return ResourceManager.GetString("ANSI_S_3_41", resourceCulture); }
        }

        internal static string AnyZoneGroup2Devices {
            get { return ResourceManager.GetString("AnyZoneGroup2Devices", resourceCulture); }
        }

        internal static string AutoZGsItemUnpacked {
            get { return ResourceManager.GetString("AutoZGsItemUnpacked", resourceCulture); }
        }

        internal static string AutoZoneGroupCommentMsg {
            get { return ResourceManager.GetString("AutoZoneGroupCommentMsg", resourceCulture); }
        }

        internal static string AutoZoneGroupCommentNotUsed {
            get { return ResourceManager.GetString("AutoZoneGroupCommentNotUsed", resourceCulture); }
        }

        internal static string Building {
            get { return ResourceManager.GetString("Building", resourceCulture); }
        }

        internal static string ByAddress {
            get { return ResourceManager.GetString("ByAddress", resourceCulture); }
        }

        internal static string ByPanel {
            get { return ResourceManager.GetString("ByPanel", resourceCulture); }
        }

        internal static string ByZoneGroup {
            get { return ResourceManager.GetString("ByZoneGroup", resourceCulture); }
        }

        internal static string CaliforniaCode {
            get { return ResourceManager.GetString("CaliforniaCode", resourceCulture); }
        }

        internal static string Cascade {
            get { return ResourceManager.GetString("Cascade", resourceCulture); }
        }

        internal static string CascadeListIsEmpty {
            get { return ResourceManager.GetString("CascadeListIsEmpty", resourceCulture); }
        }

        internal static string CascadeListTooBig {
            get { return ResourceManager.GetString("CascadeListTooBig", resourceCulture); }
        }

        internal static string ClearPacketErrorDiagnostic {
            get { return ResourceManager.GetString("ClearPacketErrorDiagnostic", resourceCulture); }
        }

        internal static string CommissionedToBooster {
            get { return ResourceManager.GetString("CommissionedToBooster", resourceCulture); }
        }

        internal static string CommissionedToHybrid {
            get { return ResourceManager.GetString("CommissionedToHybrid", resourceCulture); }
        }

        internal static string CommissionToBooster {
            get { return ResourceManager.GetString("CommissionToBooster", resourceCulture); }
        }

        internal static string CommissionToHybrid {
            get { return ResourceManager.GetString("CommissionToHybrid", resourceCulture); }
        }

        internal static string CustomTrigger {
            get { return ResourceManager.GetString("CustomTrigger", resourceCulture); }
        }

        internal static string DateFormat {
            get { return ResourceManager.GetString("DateFormat", resourceCulture); }
        }

        internal static string Days {
            get { return ResourceManager.GetString("Days", resourceCulture); }
        }

        internal static string DecommissionAll {
            get { return ResourceManager.GetString("DecommissionAll", resourceCulture); }
        }

        internal static string DecommissionDevice {
            get { return ResourceManager.GetString("DecommissionDevice", resourceCulture); }
        }

        internal static string DelayMeansNonCompliantEN54_2 {
            get { return ResourceManager.GetString("DelayMeansNonCompliantEN54_2", resourceCulture); }
        }

        internal static string Device {
            get { return ResourceManager.GetString("Device", resourceCulture); }
        }

        internal static string DeviceAlarms {
            get { return ResourceManager.GetString("DeviceAlarms", resourceCulture); }
        }

        internal static string DeviceFaults {
            get { return ResourceManager.GetString("DeviceFaults", resourceCulture); }
        }

        internal static string DeviceIsolatesItself {
            get { return ResourceManager.GetString("DeviceIsolatesItself", resourceCulture); }
        }

        internal static string DisableAll {
            get { return ResourceManager.GetString("DisableAll", resourceCulture); }
        }

        internal static string Disabled {
            get { return ResourceManager.GetString("Disabled", resourceCulture); }
        }

        internal static string DisableDevice {
            get { return ResourceManager.GetString("DisableDevice", resourceCulture); }
        }

        internal static string DisableOutputs {
            get { return ResourceManager.GetString("DisableOutputs", resourceCulture); }
        }

        internal static string DisableSounders {
            get { return ResourceManager.GetString("DisableSounders", resourceCulture); }
        }

        internal static string DK {
            get { return ResourceManager.GetString("DK", resourceCulture); }
        }

        internal static string DoNothing {
            get { return ResourceManager.GetString("DoNothing", resourceCulture); }
        }

        internal static string DoubleKnockSources {
            get { return ResourceManager.GetString("DoubleKnockSources", resourceCulture); }
        }

        internal static string EasiCheckSiteDesc {
            get { return ResourceManager.GetString("EasiCheckSiteDesc", resourceCulture); }
        }

        internal static string EmergencyMode {
            get { return ResourceManager.GetString("EmergencyMode", resourceCulture); }
        }

        internal static string EmptyLoops {
            get { return ResourceManager.GetString("EmptyLoops", resourceCulture); }
        }

        internal static string EnableAll {
            get { return ResourceManager.GetString("EnableAll", resourceCulture); }
        }

        internal static string Enabled {
            get { return ResourceManager.GetString("Enabled", resourceCulture); }
        }

        internal static string EnableDevice {
            get { return ResourceManager.GetString("EnableDevice", resourceCulture); }
        }

        internal static string EnableOutputs {
            get { return ResourceManager.GetString("EnableOutputs", resourceCulture); }
        }

        internal static string EnableSounders {
            get { return ResourceManager.GetString("EnableSounders", resourceCulture); }
        }

        internal static string Evacuate {
            get { return ResourceManager.GetString("Evacuate", resourceCulture); }
        }

        internal static string ExcludeFromEvacNotSupported {
            get { return ResourceManager.GetString("ExcludeFromEvacNotSupported", resourceCulture); }
        }

        internal static string Fault {
            get { return ResourceManager.GetString("Fault", resourceCulture); }
        }

        internal static string Fire {
            get { return ResourceManager.GetString("Fire", resourceCulture); }
        }

        internal static string FireExtActive {
            get { return ResourceManager.GetString("FireExtActive", resourceCulture); }
        }

        internal static string FireSiteDesc {
            get { return ResourceManager.GetString("FireSiteDesc", resourceCulture); }
        }

        internal static string FirmwareDiagnostic {
            get { return ResourceManager.GetString("FirmwareDiagnostic", resourceCulture); }
        }

        internal static string Floor {
            get { return ResourceManager.GetString("Floor", resourceCulture); }
        }

        internal static string FloorNumber {
            get { return ResourceManager.GetString("FloorNumber", resourceCulture); }
        }

        internal static string FloorNumberText {
            get { return ResourceManager.GetString("FloorNumberText", resourceCulture); }
        }

        internal static string FloorPlans {
            get { return ResourceManager.GetString("FloorPlans", resourceCulture); }
        }

        internal static string FloorSection {
            get { return ResourceManager.GetString("FloorSection", resourceCulture); }
        }

        internal static string FPEFeedback {
            get { return ResourceManager.GetString("FPEFeedback", resourceCulture); }
        }

        internal static string FREActive {
            get { return ResourceManager.GetString("FREActive", resourceCulture); }
        }

        internal static string FrequencyErrorDiagnostic {
            get { return ResourceManager.GetString("FrequencyErrorDiagnostic", resourceCulture); }
        }

        internal static string Global {
            get { return ResourceManager.GetString("Global", resourceCulture); }
        }

        internal static string GridMap {
            get { return ResourceManager.GetString("GridMap", resourceCulture); }
        }

        internal static string GridMapBlankZoneGroupComment {
            get { return ResourceManager.GetString("GridMapBlankZoneGroupComment", resourceCulture); }
        }

        internal static string GridMapZoneGroupComment {
            get { return ResourceManager.GetString("GridMapZoneGroupComment", resourceCulture); }
        }

        internal static string GroupNumber {
            get { return ResourceManager.GetString("GroupNumber", resourceCulture); }
        }

        internal static string HardReset {
            get { return ResourceManager.GetString("HardReset", resourceCulture); }
        }

        internal static string Healthy {
            get { return ResourceManager.GetString("Healthy", resourceCulture); }
        }

        internal static string InputNumber {
            get { return ResourceManager.GetString("InputNumber", resourceCulture); }
        }

        internal static string InputsDisabled {
            get { return ResourceManager.GetString("InputsDisabled", resourceCulture); }
        }

        internal static string InputSetInvalid {
            get { return ResourceManager.GetString("InputSetInvalid", resourceCulture); }
        }

        internal static string IptNumber {
            get { return ResourceManager.GetString("IptNumber", resourceCulture); }
        }

        internal static string IsolateAddresses {
            get { return ResourceManager.GetString("IsolateAddresses", resourceCulture); }
        }

        internal static string IsolateListEmpty {
            get { return ResourceManager.GetString("IsolateListEmpty", resourceCulture); }
        }

        internal static string IsolateListTooBig {
            get { return ResourceManager.GetString("IsolateListTooBig", resourceCulture); }
        }

        internal static string IsolateZones {
            get { return ResourceManager.GetString("IsolateZones", resourceCulture); }
        }

        internal static string LNumber {
            get { return ResourceManager.GetString("LNumber", resourceCulture); }
        }

        internal static string LoopNumber {
            get { return ResourceManager.GetString("LoopNumber", resourceCulture); }
        }

        internal static string LoopNumberAddressNumber {
            get { return ResourceManager.GetString("LoopNumberAddressNumber", resourceCulture); }
        }

        internal static string MapRequiresTooManyZoneGroups {
            get { return ResourceManager.GetString("MapRequiresTooManyZoneGroups", resourceCulture); }
        }

        internal static string MapRequiresZoneGroupSupport {
            get { return ResourceManager.GetString("MapRequiresZoneGroupSupport", resourceCulture); }
        }

        internal static string MarchCode {
            get { return ResourceManager.GetString("MarchCode", resourceCulture); }
        }

        internal static string MCPO {
            get { return ResourceManager.GetString("MCPO", resourceCulture); }
        }

        internal static string Months {
            get { return ResourceManager.GetString("Months", resourceCulture); }
        }

        internal static string None {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        internal static string NoneFire {
            get { return ResourceManager.GetString("NoneFire", resourceCulture); }
        }

        internal static string NotCommissioned {
            get { return ResourceManager.GetString("NotCommissioned", resourceCulture); }
        }

        internal static string NotEnoughZoneGroupsForAutomatic {
            get { return ResourceManager.GetString("NotEnoughZoneGroupsForAutomatic", resourceCulture); }
        }

        internal static string NoTrigger {
            get { return ResourceManager.GetString("NoTrigger", resourceCulture); }
        }

        internal static string NotSet {
            get { return ResourceManager.GetString("NotSet", resourceCulture); }
        }

        internal static string Off {
            get { return ResourceManager.GetString("Off", resourceCulture); }
        }

        internal static string On {
            get { return ResourceManager.GetString("On", resourceCulture); }
        }

        internal static string OptNumber {
            get { return ResourceManager.GetString("OptNumber", resourceCulture); }
        }

        internal static string OutputAssignedEmptyInputSet {
            get { return ResourceManager.GetString("OutputAssignedEmptyInputSet", resourceCulture); }
        }

        internal static string OutputHasDelayWithTypeC {
            get { return ResourceManager.GetString("OutputHasDelayWithTypeC", resourceCulture); }
        }

        internal static string OutputHasGlobalAndNonGlobal {
            get { return ResourceManager.GetString("OutputHasGlobalAndNonGlobal", resourceCulture); }
        }

        internal static string OutputHasTooFewAllocated {
            get { return ResourceManager.GetString("OutputHasTooFewAllocated", resourceCulture); }
        }

        internal static string OutputHasTooFewAllocatedForDK {
            get { return ResourceManager.GetString("OutputHasTooFewAllocatedForDK", resourceCulture); }
        }

        internal static string OutputHasTooManyAllocated {
            get { return ResourceManager.GetString("OutputHasTooManyAllocated", resourceCulture); }
        }

        internal static string OutputHasTooManyStages {
            get { return ResourceManager.GetString("OutputHasTooManyStages", resourceCulture); }
        }

        internal static string OutputNumber {
            get { return ResourceManager.GetString("OutputNumber", resourceCulture); }
        }

        internal static string OutputRequiresEmptyZone {
            get { return ResourceManager.GetString("OutputRequiresEmptyZone", resourceCulture); }
        }

        internal static string OutputsDisabled {
            get { return ResourceManager.GetString("OutputsDisabled", resourceCulture); }
        }

        internal static string OutputSetIsEmpty {
            get { return ResourceManager.GetString("OutputSetIsEmpty", resourceCulture); }
        }

        internal static string OutputTriggerSources {
            get { return ResourceManager.GetString("OutputTriggerSources", resourceCulture); }
        }

        internal static string PacketErrorDiagnostic {
            get { return ResourceManager.GetString("PacketErrorDiagnostic", resourceCulture); }
        }

        internal static string PerformanceMode {
            get { return ResourceManager.GetString("PerformanceMode", resourceCulture); }
        }

        internal static string POptText {
            get { return ResourceManager.GetString("POptText", resourceCulture); }
        }

        internal static string PreAlarm {
            get { return ResourceManager.GetString("PreAlarm", resourceCulture); }
        }

        internal static string Puls {
            get { return ResourceManager.GetString("Puls", resourceCulture); }
        }

        internal static string Quiescent {
            get { return ResourceManager.GetString("Quiescent", resourceCulture); }
        }

        internal static string Reset {
            get { return ResourceManager.GetString("Reset", resourceCulture); }
        }

        internal static string RFToSPFFault {
            get { return ResourceManager.GetString("RFToSPFFault", resourceCulture); }
        }

        internal static string RSSIDiagnostic {
            get { return ResourceManager.GetString("RSSIDiagnostic", resourceCulture); }
        }

        internal static string SendModeAlways {
            get { return ResourceManager.GetString("SendModeAlways", resourceCulture); }
        }

        internal static string SendModeAsk {
            get { return ResourceManager.GetString("SendModeAsk", resourceCulture); }
        }

        internal static string SendModeNever {
            get { return ResourceManager.GetString("SendModeNever", resourceCulture); }
        }

        internal static string Set {
            get { return ResourceManager.GetString("Set", resourceCulture); }
        }

        internal static string Silence {
            get { return ResourceManager.GetString("Silence", resourceCulture); }
        }

        internal static string SingleStrokeBi {
            get { return ResourceManager.GetString("SingleStrokeBi", resourceCulture); }
        }

        internal static string Site {
            get { return ResourceManager.GetString("Site", resourceCulture); }
        }

        internal static string SounderBeacon {
            get { return ResourceManager.GetString("SounderBeacon", resourceCulture); }
        }

        internal static string SounderProgramming {
            get { return ResourceManager.GetString("SounderProgramming", resourceCulture); }
        }

        internal static string SourceListSize {
            get { return ResourceManager.GetString("SourceListSize", resourceCulture); }
        }

        internal static string SquareBrackets {
            get { return ResourceManager.GetString("SquareBrackets", resourceCulture); }
        }

        internal static string StgNumber {
            get { return ResourceManager.GetString("StgNumber", resourceCulture); }
        }

        internal static string SystemDisable {
            get { return ResourceManager.GetString("SystemDisable", resourceCulture); }
        }

        internal static string SystemRescan {
            get { return ResourceManager.GetString("SystemRescan", resourceCulture); }
        }

        internal static string T1T2DependentNotSupported {
            get { return ResourceManager.GetString("T1T2DependentNotSupported", resourceCulture); }
        }

        internal static string TechnicalInput {
            get { return ResourceManager.GetString("TechnicalInput", resourceCulture); }
        }

        internal static string TestLED {
            get { return ResourceManager.GetString("TestLED", resourceCulture); }
        }

        internal static string TestLEDOff {
            get { return ResourceManager.GetString("TestLEDOff", resourceCulture); }
        }

        internal static string TestLEDOn {
            get { return ResourceManager.GetString("TestLEDOn", resourceCulture); }
        }

        internal static string TextBracketText {
            get { return ResourceManager.GetString("TextBracketText", resourceCulture); }
        }

        internal static string TextDashText {
            get { return ResourceManager.GetString("TextDashText", resourceCulture); }
        }

        internal static string TextSlashText {
            get { return ResourceManager.GetString("TextSlashText", resourceCulture); }
        }

        internal static string TextSlashTextSlashText {
            get { return ResourceManager.GetString("TextSlashTextSlashText", resourceCulture); }
        }

        internal static string TextSlashTextSlashTextSlashText {
            get { return ResourceManager.GetString("TextSlashTextSlashTextSlashText", resourceCulture); }
        }

        internal static string TextSpaceText {
            get { return ResourceManager.GetString("TextSpaceText", resourceCulture); }
        }

        internal static string TextTooLong {
            get { return ResourceManager.GetString("TextTooLong", resourceCulture); }
        }

        internal static string ToneContinuous {
            get { return ResourceManager.GetString("ToneContinuous", resourceCulture); }
        }

        internal static string ToneSlowWhoop {
            get { return ResourceManager.GetString("ToneSlowWhoop", resourceCulture); }
        }

        internal static string ToneTwoTone {
            get { return ResourceManager.GetString("ToneTwoTone", resourceCulture); }
        }

        internal static string TooManyIoUnits {
            get { return ResourceManager.GetString("TooManyIoUnits", resourceCulture); }
        }

        internal static string TooManySoundersNumber {
            get { return ResourceManager.GetString("TooManySoundersNumber", resourceCulture); }
        }

        internal static string TypeC {
            get { return ResourceManager.GetString("TypeC", resourceCulture); }
        }

        internal static string TypeCEmpty {
            get { return ResourceManager.GetString("TypeCEmpty", resourceCulture); }
        }

        internal static string Unknown {
            get { return ResourceManager.GetString("Unknown", resourceCulture); }
        }

        internal static string Unnamed {
            get { return ResourceManager.GetString("Unnamed", resourceCulture); }
        }

        internal static string UnsupportedFileVersion {
            get { return ResourceManager.GetString("UnsupportedFileVersion", resourceCulture); }
        }

        internal static string UnsupportedFileVersionTooNew {
            get { return ResourceManager.GetString("UnsupportedFileVersionTooNew", resourceCulture); }
        }

        internal static string VolumeHigh {
            get { return ResourceManager.GetString("VolumeHigh", resourceCulture); }
        }

        internal static string VolumeLow {
            get { return ResourceManager.GetString("VolumeLow", resourceCulture); }
        }

        internal static string VolumeMed {
            get { return ResourceManager.GetString("VolumeMed", resourceCulture); }
        }

        internal static string Weeks {
            get { return ResourceManager.GetString("Weeks", resourceCulture); }
        }

        internal static string Wheelock {
            get { return ResourceManager.GetString("Wheelock", resourceCulture); }
        }

        internal static string WirelessSync {
            get { return ResourceManager.GetString("WirelessSync", resourceCulture); }
        }

        internal static string Years {
            get { return ResourceManager.GetString("Years", resourceCulture); }
        }

        internal static string ZoneBaseAddressNotSupported {
            get { return ResourceManager.GetString("ZoneBaseAddressNotSupported", resourceCulture); }
        }

        internal static string ZoneGroupNotDefault {
            get { return ResourceManager.GetString("ZoneGroupNotDefault", resourceCulture); }
        }

        internal static string ZoneGroupNumber {
            get { return ResourceManager.GetString("ZoneGroupNumber", resourceCulture); }
        }

        internal static string ZoneGroups {
            get { return ResourceManager.GetString("ZoneGroups", resourceCulture); }
        }

        internal static string ZoneGroupsLimitNumber {
            get { return ResourceManager.GetString("ZoneGroupsLimitNumber", resourceCulture); }
        }

        internal static string ZoneGroupsNotSupported {
            get { return ResourceManager.GetString("ZoneGroupsNotSupported", resourceCulture); }
        }

        internal static string ZoneNumber {
            get { return ResourceManager.GetString("ZoneNumber", resourceCulture); }
        }

        internal static string ZoneNumberText {
            get { return ResourceManager.GetString("ZoneNumberText", resourceCulture); }
        }

        internal static string ZoneOverlapInvalidMsg {
            get { return ResourceManager.GetString("ZoneOverlapInvalidMsg", resourceCulture); }
        }
    }
}
