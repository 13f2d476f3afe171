namespace Lorletor.SI.FireTrans.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorletor.SI.FireTrans.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string AwaitingHandshake {
            get { return ResourceManager.GetString("AwaitingHandshake", resourceCulture); }
        }

        internal static string BadPacketAborting {
            get { return ResourceManager.GetString("BadPacketAborting", resourceCulture); }
        }

        internal static string DidNotACK {
            get { return ResourceManager.GetString("DidNotACK", resourceCulture); }
        }

        internal static string InvalidZoneBase {
            get { return ResourceManager.GetString("InvalidZoneBase", resourceCulture); }
        }

        internal static string InvalidZoneGroupPacketSize {
            get { return ResourceManager.GetString("InvalidZoneGroupPacketSize", resourceCulture); }
        }

        internal static string RetrDevices {
            get { return ResourceManager.GetString("RetrDevices", resourceCulture); }
        }

        internal static string RetrInputs {
            get { return ResourceManager.GetString("RetrInputs", resourceCulture); }
        }

        internal static string RetrIsolateLists {
            get { return ResourceManager.GetString("RetrIsolateLists", resourceCulture); }
        }

        internal static string RetrLoops {
            get { return ResourceManager.GetString("RetrLoops", resourceCulture); }
        }

        internal static string RetrOutputs {
            get { return ResourceManager.GetString("RetrOutputs", resourceCulture); }
        }

        internal static string RetrPacketSizes {
            get { return ResourceManager.GetString("RetrPacketSizes", resourceCulture); }
        }

        internal static string RetrPanelAttr {
            get { return ResourceManager.GetString("RetrPanelAttr", resourceCulture); }
        }

        internal static string RetrPanelInputs {
            get { return ResourceManager.GetString("RetrPanelInputs", resourceCulture); }
        }

        internal static string RetrPanelIOs {
            get { return ResourceManager.GetString("RetrPanelIOs", resourceCulture); }
        }

        internal static string RetrPanelOutputs {
            get { return ResourceManager.GetString("RetrPanelOutputs", resourceCulture); }
        }

        internal static string RetrZoneGroups {
            get { return ResourceManager.GetString("RetrZoneGroups", resourceCulture); }
        }

        internal static string RetrZones {
            get { return ResourceManager.GetString("RetrZones", resourceCulture); }
        }

        internal static string SendDevices {
            get { return ResourceManager.GetString("SendDevices", resourceCulture); }
        }

        internal static string SendInputs {
            get { return ResourceManager.GetString("SendInputs", resourceCulture); }
        }

        internal static string SendIsolateLists {
            get { return ResourceManager.GetString("SendIsolateLists", resourceCulture); }
        }

        internal static string SendLoops {
            get { return ResourceManager.GetString("SendLoops", resourceCulture); }
        }

        internal static string SendOutputs {
            get { return ResourceManager.GetString("SendOutputs", resourceCulture); }
        }

        internal static string SendPacketSizes {
            get { return ResourceManager.GetString("SendPacketSizes", resourceCulture); }
        }

        internal static string SendPanelAttr {
            get { return ResourceManager.GetString("SendPanelAttr", resourceCulture); }
        }

        internal static string SendPanelData {
            get { return ResourceManager.GetString("SendPanelData", resourceCulture); }
        }

        internal static string SendPanelInputs {
            get { return ResourceManager.GetString("SendPanelInputs", resourceCulture); }
        }

        internal static string SendPanelOutputs {
            get { return ResourceManager.GetString("SendPanelOutputs", resourceCulture); }
        }

        internal static string SendPanelULCadences {
            get { return ResourceManager.GetString("SendPanelULCadences", resourceCulture); }
        }

        internal static string SendPanelULNACs {
            get { return ResourceManager.GetString("SendPanelULNACs", resourceCulture); }
        }

        internal static string SendPanelULRelays {
            get { return ResourceManager.GetString("SendPanelULRelays", resourceCulture); }
        }

        internal static string SendZoneBaseAddr {
            get { return ResourceManager.GetString("SendZoneBaseAddr", resourceCulture); }
        }

        internal static string SendZoneGroups {
            get { return ResourceManager.GetString("SendZoneGroups", resourceCulture); }
        }

        internal static string SendZones {
            get { return ResourceManager.GetString("SendZones", resourceCulture); }
        }
    }
}
