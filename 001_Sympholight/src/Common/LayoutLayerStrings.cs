namespace Sympholight.Common {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the names of the layout layers, in the form of
    ///   CommonStrings; the texts come from the resources named Sympholight.Common.LayoutLayerStrings
    ///   (no .resx for them is in the repository).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class LayoutLayerStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LayoutLayerStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Sympholight.Common.LayoutLayerStrings", typeof(LayoutLayerStrings).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups
        ///   using this class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named BusConfigurationLayoutLayerName (its text comes from the resources).
        /// </summary>
        public static string BusConfigurationLayoutLayerName {
            get {
                return ResourceManager.GetString("BusConfigurationLayoutLayerName", resourceCulture);
            }
        }
    }
}
