namespace Lorletor.Utils.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorletor.Utils.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string Attaching {
            get { return ResourceManager.GetString("Attaching", resourceCulture); }
        }

        internal static string AudioFileFilterText {
            get { return ResourceManager.GetString("AudioFileFilterText", resourceCulture); }
        }

        internal static string BackBoxFlushSounder {
            get { return ResourceManager.GetString("BackBoxFlushSounder", resourceCulture); }
        }

        internal static string CAB300 {
            get { return ResourceManager.GetString("CAB300", resourceCulture); }
        }

        internal static string Cancelled {
            get { return ResourceManager.GetString("Cancelled", resourceCulture); }
        }

        internal static string CASC {
            get { return ResourceManager.GetString("CASC", resourceCulture); }
        }

        internal static string CertNotExists {
            get { return ResourceManager.GetString("CertNotExists", resourceCulture); }
        }

        internal static string CertsNotOpen {
            get { return ResourceManager.GetString("CertsNotOpen", resourceCulture); }
        }

        internal static string CF3000PRGNC {
            get { return ResourceManager.GetString("CF3000PRGNC", resourceCulture); }
        }

        internal static string CFEACORD {
            get { return ResourceManager.GetString("CFEACORD", resourceCulture); }
        }

        internal static string CFEADS {
            get { return ResourceManager.GetString("CFEADS", resourceCulture); }
        }

        internal static string CFEAPULLKIT {
            get { return ResourceManager.GetString("CFEAPULLKIT", resourceCulture); }
        }

        internal static string CFSFL01 {
            get { return ResourceManager.GetString("CFSFL01", resourceCulture); }
        }

        internal static string CFVCEA {
            get { return ResourceManager.GetString("CFVCEA", resourceCulture); }
        }

        internal static string ChecksumError {
            get { return ResourceManager.GetString("ChecksumError", resourceCulture); }
        }

        internal static string CommunicationPortOpenFail {
            get { return ResourceManager.GetString("CommunicationPortOpenFail", resourceCulture); }
        }

        internal static string Complete {
            get { return ResourceManager.GetString("Complete", resourceCulture); }
        }

        internal static string ConnectingPort {
            get { return ResourceManager.GetString("ConnectingPort", resourceCulture); }
        }

        internal static string ContextNotSupported {
            get { return ResourceManager.GetString("ContextNotSupported", resourceCulture); }
        }

        internal static string ConventionalMountingBase {
            get { return ResourceManager.GetString("ConventionalMountingBase", resourceCulture); }
        }

        internal static System.Drawing.Bitmap cooperlogo116 {
            get {
                object obj = ResourceManager.GetObject("cooperlogo116", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap cooperlogo84 {
            get {
                object obj = ResourceManager.GetObject("cooperlogo84", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string LorletorName {
            get { return ResourceManager.GetString("LorletorName", resourceCulture); }
        }

        internal static string CTPR3000 {
            get { return ResourceManager.GetString("CTPR3000", resourceCulture); }
        }

        internal static string CurrentRecordPercent {
            get { return ResourceManager.GetString("CurrentRecordPercent", resourceCulture); }
        }

        internal static string CurrentRecordPercentNone {
            get { return ResourceManager.GetString("CurrentRecordPercentNone", resourceCulture); }
        }

        internal static string CW500 {
            get { return ResourceManager.GetString("CW500", resourceCulture); }
        }

        internal static string CWB9500 {
            get { return ResourceManager.GetString("CWB9500", resourceCulture); }
        }

        internal static string CWEXA {
            get { return ResourceManager.GetString("CWEXA", resourceCulture); }
        }

        internal static string CXPC {
            get { return ResourceManager.GetString("CXPC", resourceCulture); }
        }

        internal static string DateFormat {
            get { return ResourceManager.GetString("DateFormat", resourceCulture); }
        }

        internal static string DESC1UPLATE {
            get { return ResourceManager.GetString("DESC1UPLATE", resourceCulture); }
        }

        internal static string DESC2UPLATE {
            get { return ResourceManager.GetString("DESC2UPLATE", resourceCulture); }
        }

        internal static string DESC39UECRACK {
            get { return ResourceManager.GetString("DESC39UECRACK", resourceCulture); }
        }

        internal static string DESC3UPLATE {
            get { return ResourceManager.GetString("DESC3UPLATE", resourceCulture); }
        }

        internal static string DESC6UPLATE {
            get { return ResourceManager.GetString("DESC6UPLATE", resourceCulture); }
        }

        internal static string DF6000COV {
            get { return ResourceManager.GetString("DF6000COV", resourceCulture); }
        }

        internal static string DF6000NETKIT {
            get { return ResourceManager.GetString("DF6000NETKIT", resourceCulture); }
        }

        internal static System.Drawing.Bitmap dallatia_toprightlogo_blank {
            get {
                object obj = ResourceManager.GetObject("dallatia_toprightlogo_blank", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap eatonlogo116 {
            get {
                object obj = ResourceManager.GetObject("eatonlogo116", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap eatonlogo84 {
            get {
                object obj = ResourceManager.GetObject("eatonlogo84", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string DallatiaName {
            get { return ResourceManager.GetString("DallatiaName", resourceCulture); }
        }

        internal static string EC0232 {
            get { return ResourceManager.GetString("EC0232", resourceCulture); }
        }

        internal static string EC200 {
            get { return ResourceManager.GetString("EC200", resourceCulture); }
        }

        internal static string EC450 {
            get { return ResourceManager.GetString("EC450", resourceCulture); }
        }

        internal static string EC450MD {
            get { return ResourceManager.GetString("EC450MD", resourceCulture); }
        }

        internal static string EC500 {
            get { return ResourceManager.GetString("EC500", resourceCulture); }
        }

        internal static string EC540 {
            get { return ResourceManager.GetString("EC540", resourceCulture); }
        }

        internal static string EC650 {
            get { return ResourceManager.GetString("EC650", resourceCulture); }
        }

        internal static string EC700 {
            get { return ResourceManager.GetString("EC700", resourceCulture); }
        }

        internal static string FailedNoResponse {
            get { return ResourceManager.GetString("FailedNoResponse", resourceCulture); }
        }

        internal static string FASP0429 {
            get { return ResourceManager.GetString("FASP0429", resourceCulture); }
        }

        internal static string FileAlreadyExists {
            get { return ResourceManager.GetString("FileAlreadyExists", resourceCulture); }
        }

        internal static string FileReadOnly {
            get { return ResourceManager.GetString("FileReadOnly", resourceCulture); }
        }

        internal static System.Drawing.Bitmap syleza {
            get {
                object obj = ResourceManager.GetObject("syleza", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap sylezabig {
            get {
                object obj = ResourceManager.GetObject("sylezabig", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SylezaName {
            get { return ResourceManager.GetString("SylezaName", resourceCulture); }
        }

        internal static string FX021LCFB {
            get { return ResourceManager.GetString("FX021LCFB", resourceCulture); }
        }

        internal static string FX1A {
            get { return ResourceManager.GetString("FX1A", resourceCulture); }
        }

        internal static string Gen_ActionAlreadyProcessing {
            get { return ResourceManager.GetString("Gen_ActionAlreadyProcessing", resourceCulture); }
        }

        internal static string Graphpack1 {
            get { return ResourceManager.GetString("Graphpack1", resourceCulture); }
        }

        internal static string Graphpack11To20 {
            get { return ResourceManager.GetString("Graphpack11To20", resourceCulture); }
        }

        internal static string Graphpack21To99 {
            get { return ResourceManager.GetString("Graphpack21To99", resourceCulture); }
        }

        internal static string Graphpack2To5 {
            get { return ResourceManager.GetString("Graphpack2To5", resourceCulture); }
        }

        internal static string Graphpack6To10 {
            get { return ResourceManager.GetString("Graphpack6To10", resourceCulture); }
        }

        internal static string GRAPHSITEMON {
            get { return ResourceManager.GetString("GRAPHSITEMON", resourceCulture); }
        }

        internal static string Idle {
            get { return ResourceManager.GetString("Idle", resourceCulture); }
        }

        internal static string IDNotValid {
            get { return ResourceManager.GetString("IDNotValid", resourceCulture); }
        }

        internal static string ImageFileFilterText {
            get { return ResourceManager.GetString("ImageFileFilterText", resourceCulture); }
        }

        internal static string Initializing {
            get { return ResourceManager.GetString("Initializing", resourceCulture); }
        }

        internal static string InitiatingTransfer {
            get { return ResourceManager.GetString("InitiatingTransfer", resourceCulture); }
        }

        internal static string InvalidCertStore {
            get { return ResourceManager.GetString("InvalidCertStore", resourceCulture); }
        }

        internal static string InvalidPropFound {
            get { return ResourceManager.GetString("InvalidPropFound", resourceCulture); }
        }

        internal static System.Drawing.Bitmap lightoff {
            get {
                object obj = ResourceManager.GetObject("lightoff", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap lighton {
            get {
                object obj = ResourceManager.GetObject("lighton", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string Loading {
            get { return ResourceManager.GetString("Loading", resourceCulture); }
        }

        internal static string LogDownloadCorrupted {
            get { return ResourceManager.GetString("LogDownloadCorrupted", resourceCulture); }
        }

        internal static string LogEndFail {
            get { return ResourceManager.GetString("LogEndFail", resourceCulture); }
        }

        internal static string LogEndSuccess {
            get { return ResourceManager.GetString("LogEndSuccess", resourceCulture); }
        }

        internal static string LogRetrProgress {
            get { return ResourceManager.GetString("LogRetrProgress", resourceCulture); }
        }

        internal static string MAB800R {
            get { return ResourceManager.GetString("MAB800R", resourceCulture); }
        }

        internal static string MAR724 {
            get { return ResourceManager.GetString("MAR724", resourceCulture); }
        }

        internal static string MARDF6 {
            get { return ResourceManager.GetString("MARDF6", resourceCulture); }
        }

        internal static string MBG118 {
            get { return ResourceManager.GetString("MBG118", resourceCulture); }
        }

        internal static string MBG119 {
            get { return ResourceManager.GetString("MBG119", resourceCulture); }
        }

        internal static string MBGBEZ {
            get { return ResourceManager.GetString("MBGBEZ", resourceCulture); }
        }

        internal static string MBGREKIT {
            get { return ResourceManager.GetString("MBGREKIT", resourceCulture); }
        }

        internal static string MBGSP {
            get { return ResourceManager.GetString("MBGSP", resourceCulture); }
        }

        internal static System.Drawing.Bitmap menuback_blue {
            get {
                object obj = ResourceManager.GetObject("menuback_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap menuback_grey {
            get {
                object obj = ResourceManager.GetObject("menuback_grey", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap menuback_grey_statussmall {
            get {
                object obj = ResourceManager.GetObject("menuback_grey_statussmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap menuback_red {
            get {
                object obj = ResourceManager.GetObject("menuback_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string MFALOG {
            get { return ResourceManager.GetString("MFALOG", resourceCulture); }
        }

        internal static string MFBGKEY3 {
            get { return ResourceManager.GetString("MFBGKEY3", resourceCulture); }
        }

        internal static string MRBFP {
            get { return ResourceManager.GetString("MRBFP", resourceCulture); }
        }

        internal static string Net_ConnectionClosed {
            get { return ResourceManager.GetString("Net_ConnectionClosed", resourceCulture); }
        }

        internal static string Net_Listening {
            get { return ResourceManager.GetString("Net_Listening", resourceCulture); }
        }

        internal static string Net_NotConnected {
            get { return ResourceManager.GetString("Net_NotConnected", resourceCulture); }
        }

        internal static string Net_NotListening {
            get { return ResourceManager.GetString("Net_NotListening", resourceCulture); }
        }

        internal static string NetworkCard {
            get { return ResourceManager.GetString("NetworkCard", resourceCulture); }
        }

        internal static string NewCertificateFound {
            get { return ResourceManager.GetString("NewCertificateFound", resourceCulture); }
        }

        internal static System.Drawing.Bitmap no {
            get {
                object obj = ResourceManager.GetObject("no", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string NoPrivateKeyFoud {
            get { return ResourceManager.GetString("NoPrivateKeyFoud", resourceCulture); }
        }

        internal static string NoProduct {
            get { return ResourceManager.GetString("NoProduct", resourceCulture); }
        }

        internal static string NoProductCode {
            get { return ResourceManager.GetString("NoProductCode", resourceCulture); }
        }

        internal static string Open {
            get { return ResourceManager.GetString("Open", resourceCulture); }
        }

        internal static string Opening {
            get { return ResourceManager.GetString("Opening", resourceCulture); }
        }

        internal static string PortConnected {
            get { return ResourceManager.GetString("PortConnected", resourceCulture); }
        }

        internal static string ProgHandshaking {
            get { return ResourceManager.GetString("ProgHandshaking", resourceCulture); }
        }

        internal static string RemoteIndicator {
            get { return ResourceManager.GetString("RemoteIndicator", resourceCulture); }
        }

        internal static string ResourceNotFoundText {
            get { return ResourceManager.GetString("ResourceNotFoundText", resourceCulture); }
        }

        internal static string Saving {
            get { return ResourceManager.GetString("Saving", resourceCulture); }
        }

        internal static string SizeKBs {
            get { return ResourceManager.GetString("SizeKBs", resourceCulture); }
        }

        internal static string SizeMBs {
            get { return ResourceManager.GetString("SizeMBs", resourceCulture); }
        }

        internal static System.Drawing.Bitmap sm_toprightlogo_blank {
            get {
                object obj = ResourceManager.GetObject("sm_toprightlogo_blank", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string SyncFiledLockFailed {
            get { return ResourceManager.GetString("SyncFiledLockFailed", resourceCulture); }
        }

        internal static string TaskFailed {
            get { return ResourceManager.GetString("TaskFailed", resourceCulture); }
        }

        internal static string TextColonText {
            get { return ResourceManager.GetString("TextColonText", resourceCulture); }
        }

        internal static string TextDots {
            get { return ResourceManager.GetString("TextDots", resourceCulture); }
        }

        internal static string TotalRecordsPercent {
            get { return ResourceManager.GetString("TotalRecordsPercent", resourceCulture); }
        }

        internal static string TotalRecordsPercentNone {
            get { return ResourceManager.GetString("TotalRecordsPercentNone", resourceCulture); }
        }

        internal static string TransferCancelled {
            get { return ResourceManager.GetString("TransferCancelled", resourceCulture); }
        }

        internal static string TransferFailed {
            get { return ResourceManager.GetString("TransferFailed", resourceCulture); }
        }

        internal static string TransferSuccess {
            get { return ResourceManager.GetString("TransferSuccess", resourceCulture); }
        }

        internal static string TranslationNotExist {
            get { return ResourceManager.GetString("TranslationNotExist", resourceCulture); }
        }

        internal static string TruncatedString {
            get { return ResourceManager.GetString("TruncatedString", resourceCulture); }
        }

        internal static string UCAB300 {
            get { return ResourceManager.GetString("UCAB300", resourceCulture); }
        }

        internal static string ULCSI350 {
            get { return ResourceManager.GetString("ULCSI350", resourceCulture); }
        }

        internal static string ULCTPR3000 {
            get { return ResourceManager.GetString("ULCTPR3000", resourceCulture); }
        }

        internal static string ULRACK1924 {
            get { return ResourceManager.GetString("ULRACK1924", resourceCulture); }
        }

        internal static string ULRACK1930 {
            get { return ResourceManager.GetString("ULRACK1930", resourceCulture); }
        }

        internal static string ULRACK1944 {
            get { return ResourceManager.GetString("ULRACK1944", resourceCulture); }
        }

        internal static string ULRACK1954 {
            get { return ResourceManager.GetString("ULRACK1954", resourceCulture); }
        }

        internal static string ULRACK1979 {
            get { return ResourceManager.GetString("ULRACK1979", resourceCulture); }
        }

        internal static string ULSYNCKIT {
            get { return ResourceManager.GetString("ULSYNCKIT", resourceCulture); }
        }

        internal static string UnableToCompleteRequest {
            get { return ResourceManager.GetString("UnableToCompleteRequest", resourceCulture); }
        }

        internal static string UnsupportedXMLFileFormatText {
            get { return ResourceManager.GetString("UnsupportedXMLFileFormatText", resourceCulture); }
        }

        internal static string UserCancelled {
            get { return ResourceManager.GetString("UserCancelled", resourceCulture); }
        }

        internal static string WEBSEVER {
            get { return ResourceManager.GetString("WEBSEVER", resourceCulture); }
        }

        internal static string WideDetectorBase {
            get { return ResourceManager.GetString("WideDetectorBase", resourceCulture); }
        }

        internal static string XModemRecv {
            get { return ResourceManager.GetString("XModemRecv", resourceCulture); }
        }

        internal static System.Drawing.Bitmap yes {
            get {
                object obj = ResourceManager.GetObject("yes", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string ZMDRFBB {
            get { return ResourceManager.GetString("ZMDRFBB", resourceCulture); }
        }

        internal static string ZPCB2148 {
            get { return ResourceManager.GetString("ZPCB2148", resourceCulture); }
        }

        internal static string ZPCB2222 {
            get { return ResourceManager.GetString("ZPCB2222", resourceCulture); }
        }
    }
}
