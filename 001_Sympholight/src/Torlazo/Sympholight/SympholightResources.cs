namespace Torlazo.Sympholight {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the argument and error texts of the workflow editor's
    ///   undo commands (the .resx with the texts is not in this tree).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class SympholightResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal SympholightResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torlazo.Sympholight.SympholightResources", typeof(SympholightResources).Assembly);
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
        ///   Looks up the localized text COMMON_ARGUMENT_NAME_SIGNAL_FLAG_ID.
        /// </summary>
        public static string COMMON_ARGUMENT_NAME_SIGNAL_FLAG_ID {
            get {
                return ResourceManager.GetString("COMMON_ARGUMENT_NAME_SIGNAL_FLAG_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text ERROR_ARGUMENT_GENERAL_MODEL_IS_NULL.
        /// </summary>
        public static string ERROR_ARGUMENT_GENERAL_MODEL_IS_NULL {
            get {
                return ResourceManager.GetString("ERROR_ARGUMENT_GENERAL_MODEL_IS_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text ERROR_ARGUMENT_PORT_IS_NULL.
        /// </summary>
        public static string ERROR_ARGUMENT_PORT_IS_NULL {
            get {
                return ResourceManager.GetString("ERROR_ARGUMENT_PORT_IS_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text ERROR_ARGUMENT_SIGNALFLAG_ID_IS_INVALID.
        /// </summary>
        public static string ERROR_ARGUMENT_SIGNALFLAG_ID_IS_INVALID {
            get {
                return ResourceManager.GetString("ERROR_ARGUMENT_SIGNALFLAG_ID_IS_INVALID", resourceCulture);
            }
        }
    }
}
