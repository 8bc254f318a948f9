namespace Torverex.Content.Model.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class of the content model's texts (the authoring tool shows
    ///   them in its property descriptions; the resources themselves are not in this tree).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Torverex.Content.Model.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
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
        ///   Looks up the localized string named RuntimePropertyDesignInfoDisplayFormat (its text comes from the resources).
        /// </summary>
        public static string RuntimePropertyDesignInfoDisplayFormat {
            get {
                return ResourceManager.GetString("RuntimePropertyDesignInfoDisplayFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized string named DesignTimePropertyDesignInfoDisplay (its text comes from the resources).
        /// </summary>
        public static string DesignTimePropertyDesignInfoDisplay {
            get {
                return ResourceManager.GetString("DesignTimePropertyDesignInfoDisplay", resourceCulture);
            }
        }
    }
}
