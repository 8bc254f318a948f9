namespace SympholightWebApi.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    internal sealed partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.Get(1020), typeof(Resources).Assembly);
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

        internal static string BlackLevelOutOfRange {
            get {
                return ResourceManager.GetString(StringTable.Get(1031), resourceCulture);
            }
        }
        
        internal static string CueIdentifierLessThan1 {
            get {
                return ResourceManager.GetString(StringTable.Get(1072), resourceCulture);
            }
        }
        
        internal static string CueNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1117), resourceCulture);
            }
        }
        
        internal static string CueNotRunning {
            get {
                return ResourceManager.GetString(StringTable.Get(1140), resourceCulture);
            }
        }
        
        internal static string EffectNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1167), resourceCulture);
            }
        }
        
        internal static string FileDownloadJobNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1196), resourceCulture);
            }
        }
        
        internal static string ForbiddenClientRequest {
            get {
                return ResourceManager.GetString(StringTable.Get(1243), resourceCulture);
            }
        }
        
        internal static string GrandmasterOpacityOutOfRange {
            get {
                return ResourceManager.GetString(StringTable.Get(1288), resourceCulture);
            }
        }
        
        internal static byte[] HttpsCertificate {
            get {
                object obj = ResourceManager.GetObject(StringTable.Get(1345), resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string ImportVideoJobNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1378), resourceCulture);
            }
        }
        
        internal static string InvalidClientRequest {
            get {
                return ResourceManager.GetString(StringTable.Get(1423), resourceCulture);
            }
        }
        
        internal static string InvalidMutexGroupIdentifier {
            get {
                return ResourceManager.GetString(StringTable.Get(1464), resourceCulture);
            }
        }
        
        internal static string MalformedGuid {
            get {
                return ResourceManager.GetString(StringTable.Get(1519), resourceCulture);
            }
        }
        
        internal static string MediaItemIdMustNotBeEmpty {
            get {
                return ResourceManager.GetString(StringTable.Get(1546), resourceCulture);
            }
        }
        
        internal static string MediaItemWithTheSpecifiedIdCouldNotBeFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1597), resourceCulture);
            }
        }
        
        internal static string MediumNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1682), resourceCulture);
            }
        }
        
        internal static string MutexGroupNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1711), resourceCulture);
            }
        }
        
        internal static string SequenceNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(1748), resourceCulture);
            }
        }
        
        internal static string SourceFilenameMustNotBeNullOrEmpty {
            get {
                return ResourceManager.GetString(StringTable.Get(1781), resourceCulture);
            }
        }
        
        internal static string SourceFileNotFoundInSourceLocation {
            get {
                return ResourceManager.GetString(StringTable.Get(1850), resourceCulture);
            }
        }
        
        internal static string StatusCode200Default {
            get {
                return ResourceManager.GetString(StringTable.Get(1919), resourceCulture);
            }
        }
        
        internal static string StatusCode400Default {
            get {
                return ResourceManager.GetString(StringTable.Get(1960), resourceCulture);
            }
        }
        
        internal static string StatusCode404Default {
            get {
                return ResourceManager.GetString(StringTable.Get(2001), resourceCulture);
            }
        }
        
        internal static string SwaggerWebUIAuthorizationDescription {
            get {
                return ResourceManager.GetString(StringTable.Get(2042), resourceCulture);
            }
        }
        
        internal static string SwaggerWebUIAuthorizationName {
            get {
                return ResourceManager.GetString(StringTable.Get(2115), resourceCulture);
            }
        }
        
        internal static string SympholightWebApiDescription {
            get {
                return ResourceManager.GetString(StringTable.Get(2174), resourceCulture);
            }
        }
        
        internal static string SympholightWebAPITitle {
            get {
                return ResourceManager.GetString(StringTable.Get(2231), resourceCulture);
            }
        }
        
        internal static string UnableToParseInputData {
            get {
                return ResourceManager.GetString(StringTable.Get(2276), resourceCulture);
            }
        }
        
        internal static string UsernameOrPasswordIsIncorrect {
            get {
                return ResourceManager.GetString(StringTable.Get(2321), resourceCulture);
            }
        }
        
        internal static string ValueBlockNotFound {
            get {
                return ResourceManager.GetString(StringTable.Get(2380), resourceCulture);
            }
        }
        
        internal static string WrongEffectMediaType {
            get {
                return ResourceManager.GetString(StringTable.Get(2417), resourceCulture);
            }
        }
    }
}
