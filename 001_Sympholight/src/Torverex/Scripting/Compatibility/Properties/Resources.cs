namespace Torverex.Scripting.Compatibility.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class for the texts of the workflow templates (dialog titles,
    ///   file names, log texts); the .resx with the texts is not in this tree.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torverex.Scripting.Compatibility.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up the localized text CompatibilityAssemblyName.
        /// </summary>
        public static string CompatibilityAssemblyName {
            get {
                return ResourceManager.GetString("CompatibilityAssemblyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text EXPORT_DIALOG_TITLE.
        /// </summary>
        public static string EXPORT_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("EXPORT_DIALOG_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LocalTemplateFileExtension.
        /// </summary>
        public static string LocalTemplateFileExtension {
            get {
                return ResourceManager.GetString("LocalTemplateFileExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereArgumentException.
        /// </summary>
        public static string LogWhereArgumentException {
            get {
                return ResourceManager.GetString("LogWhereArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereArgumentNullException.
        /// </summary>
        public static string LogWhereArgumentNullException {
            get {
                return ResourceManager.GetString("LogWhereArgumentNullException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereDirectoryNotFoundException.
        /// </summary>
        public static string LogWhereDirectoryNotFoundException {
            get {
                return ResourceManager.GetString("LogWhereDirectoryNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereIOException.
        /// </summary>
        public static string LogWhereIOException {
            get {
                return ResourceManager.GetString("LogWhereIOException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereNotSupportedException.
        /// </summary>
        public static string LogWhereNotSupportedException {
            get {
                return ResourceManager.GetString("LogWhereNotSupportedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWherePathTooLongException.
        /// </summary>
        public static string LogWherePathTooLongException {
            get {
                return ResourceManager.GetString("LogWherePathTooLongException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereSecurityException.
        /// </summary>
        public static string LogWhereSecurityException {
            get {
                return ResourceManager.GetString("LogWhereSecurityException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text LogWhereUnauthorizedAccessException.
        /// </summary>
        public static string LogWhereUnauthorizedAccessException {
            get {
                return ResourceManager.GetString("LogWhereUnauthorizedAccessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text SAVE_DIALOG_FILTER.
        /// </summary>
        public static string SAVE_DIALOG_FILTER {
            get {
                return ResourceManager.GetString("SAVE_DIALOG_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text SAVE_DIALOG_TITLE.
        /// </summary>
        public static string SAVE_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("SAVE_DIALOG_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text TEMPLATE_FILE_NAME.
        /// </summary>
        public static string TEMPLATE_FILE_NAME {
            get {
                return ResourceManager.GetString("TEMPLATE_FILE_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text TEMPLATE_LOGIC_UPDATER.
        /// </summary>
        public static string TEMPLATE_LOGIC_UPDATER {
            get {
                return ResourceManager.GetString("TEMPLATE_LOGIC_UPDATER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text UPDATEER_AND_TEMPLATE_ARE_NOT_IN_SYNC.
        /// </summary>
        public static string UPDATEER_AND_TEMPLATE_ARE_NOT_IN_SYNC {
            get {
                return ResourceManager.GetString("UPDATEER_AND_TEMPLATE_ARE_NOT_IN_SYNC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized text WorkflowFileName.
        /// </summary>
        public static string WorkflowFileName {
            get {
                return ResourceManager.GetString("WorkflowFileName", resourceCulture);
            }
        }
    }
}
