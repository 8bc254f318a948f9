namespace Sympholight.PropertyEditor.RdmModel.Converter {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the display names of RDM sensor units.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class RdmSensorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal RdmSensorResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sympholight.PropertyEditor.RdmModel.Converter.RdmSensorResources", typeof(RdmSensorResources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Ampere (its text comes from the resources).
        /// </summary>
        public static string Ampere {
            get {
                return ResourceManager.GetString("Ampere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named AmpereAcPeak (its text comes from the resources).
        /// </summary>
        public static string AmpereAcPeak {
            get {
                return ResourceManager.GetString("AmpereAcPeak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named AmpereAcRms (its text comes from the resources).
        /// </summary>
        public static string AmpereAcRms {
            get {
                return ResourceManager.GetString("AmpereAcRms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Byte (its text comes from the resources).
        /// </summary>
        public static string Byte {
            get {
                return ResourceManager.GetString("Byte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Candela (its text comes from the resources).
        /// </summary>
        public static string Candela {
            get {
                return ResourceManager.GetString("Candela", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Celsius (its text comes from the resources).
        /// </summary>
        public static string Celsius {
            get {
                return ResourceManager.GetString("Celsius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named CubicMeter (its text comes from the resources).
        /// </summary>
        public static string CubicMeter {
            get {
                return ResourceManager.GetString("CubicMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Degree (its text comes from the resources).
        /// </summary>
        public static string Degree {
            get {
                return ResourceManager.GetString("Degree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Hertz (its text comes from the resources).
        /// </summary>
        public static string Hertz {
            get {
                return ResourceManager.GetString("Hertz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Ire (its text comes from the resources).
        /// </summary>
        public static string Ire {
            get {
                return ResourceManager.GetString("Ire", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Joule (its text comes from the resources).
        /// </summary>
        public static string Joule {
            get {
                return ResourceManager.GetString("Joule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Kilogram (its text comes from the resources).
        /// </summary>
        public static string Kilogram {
            get {
                return ResourceManager.GetString("Kilogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named KilogramPerCubicMeter (its text comes from the resources).
        /// </summary>
        public static string KilogramPerCubicMeter {
            get {
                return ResourceManager.GetString("KilogramPerCubicMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Lumen (its text comes from the resources).
        /// </summary>
        public static string Lumen {
            get {
                return ResourceManager.GetString("Lumen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Lux (its text comes from the resources).
        /// </summary>
        public static string Lux {
            get {
                return ResourceManager.GetString("Lux", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Meter (its text comes from the resources).
        /// </summary>
        public static string Meter {
            get {
                return ResourceManager.GetString("Meter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named MetersPerSecond (its text comes from the resources).
        /// </summary>
        public static string MetersPerSecond {
            get {
                return ResourceManager.GetString("MetersPerSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named MetersPerSecondSquared (its text comes from the resources).
        /// </summary>
        public static string MetersPerSecondSquared {
            get {
                return ResourceManager.GetString("MetersPerSecondSquared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Newton (its text comes from the resources).
        /// </summary>
        public static string Newton {
            get {
                return ResourceManager.GetString("Newton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Ohm (its text comes from the resources).
        /// </summary>
        public static string Ohm {
            get {
                return ResourceManager.GetString("Ohm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Other (its text comes from the resources).
        /// </summary>
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Pascal (its text comes from the resources).
        /// </summary>
        public static string Pascal {
            get {
                return ResourceManager.GetString("Pascal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Second (its text comes from the resources).
        /// </summary>
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named SquareMeter (its text comes from the resources).
        /// </summary>
        public static string SquareMeter {
            get {
                return ResourceManager.GetString("SquareMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Steradian (its text comes from the resources).
        /// </summary>
        public static string Steradian {
            get {
                return ResourceManager.GetString("Steradian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Volt (its text comes from the resources).
        /// </summary>
        public static string Volt {
            get {
                return ResourceManager.GetString("Volt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named VoltAcPeak (its text comes from the resources).
        /// </summary>
        public static string VoltAcPeak {
            get {
                return ResourceManager.GetString("VoltAcPeak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named VoltAcRms (its text comes from the resources).
        /// </summary>
        public static string VoltAcRms {
            get {
                return ResourceManager.GetString("VoltAcRms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Watt (its text comes from the resources).
        /// </summary>
        public static string Watt {
            get {
                return ResourceManager.GetString("Watt", resourceCulture);
            }
        }
    }
}
