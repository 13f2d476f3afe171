namespace Lorletor.LP800.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lorletor.LP800.Properties.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting for the loop tester to read the analogue values....
        /// </summary>
        internal static string AwaitingAVs {
            get {
                return ResourceManager.GetString("AwaitingAVs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LP800 Loop Tester.
        /// </summary>
        internal static string ConnectorName {
            get {
                return ResourceManager.GetString("ConnectorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The loop tester gave an unexpected reply..
        /// </summary>
        internal static string GeneralError {
            get {
                return ResourceManager.GetString("GeneralError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Read the loop addresses first: pre-address or soft address the loop..
        /// </summary>
        internal static string SearchRequired {
            get {
                return ResourceManager.GetString("SearchRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setting the test LED of address {0}....
        /// </summary>
        internal static string SetTestLedBegin {
            get {
                return ResourceManager.GetString("SetTestLedBegin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test LED set..
        /// </summary>
        internal static string SetTestLedComplete {
            get {
                return ResourceManager.GetString("SetTestLedComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Found device {0} of {1}: {2}.
        /// </summary>
        internal static string SoftAddressFoundDevice {
            get {
                return ResourceManager.GetString("SoftAddressFoundDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap LP800_small {
            get {
                object obj = ResourceManager.GetObject("LP800_small", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
