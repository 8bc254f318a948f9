namespace Sympholight.Common {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the strings of the common converters and validation
    ///   rules, in the form of the project's Strings class; the texts come from the resources
    ///   named Sympholight.Common.CommonStrings.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class CommonStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Sympholight.Common.CommonStrings", typeof(CommonStrings).Assembly);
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
        ///   Looks up the localized string named BoolToBackgroundColorConverter_Message (its text comes from the resources).
        /// </summary>
        public static string BoolToBackgroundColorConverter_Message {
            get {
                return ResourceManager.GetString("BoolToBackgroundColorConverter_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Error_ValueNotNull (its text comes from the resources).
        /// </summary>
        public static string Error_ValueNotNull {
            get {
                return ResourceManager.GetString("Error_ValueNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named IntegerRange_Error (its text comes from the resources).
        /// </summary>
        public static string IntegerRange_Error {
            get {
                return ResourceManager.GetString("IntegerRange_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named NonInteger_Error (its text comes from the resources).
        /// </summary>
        public static string NonInteger_Error {
            get {
                return ResourceManager.GetString("NonInteger_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named NonInteger_ErrorNotNumeric (its text comes from the resources).
        /// </summary>
        public static string NonInteger_ErrorNotNumeric {
            get {
                return ResourceManager.GetString("NonInteger_ErrorNotNumeric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named Source_not_string (its text comes from the resources).
        /// </summary>
        public static string Source_not_string {
            get {
                return ResourceManager.GetString("Source_not_string", resourceCulture);
            }
        }
    }
}
