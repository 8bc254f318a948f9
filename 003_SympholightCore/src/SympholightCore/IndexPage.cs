    /*
     * Produces a fixed HTML landing page with links to the content list, the controller test page,
     * the touch interface and the content builder pages. It takes no input, so every call renders
     * the same markup. TransformText writes two literal blocks through IndexPageBase's Write and
     * returns the accumulated text. CmsHandler uses it as the fallback when no index page was
     * built, and PublicFileHandler serves it for "index.html".
     */
    #pragma warning disable 1591
    namespace SympholightCore{
    using System;
    
    
    #line 1 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore\indexpage.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class IndexPage : IndexPageBase {
    
    #line hidden
        /// <summary>
        /// Holds no state; callers create a new instance for each request.
        /// </summary>
        public IndexPage() {
        }
        /// <summary>
        /// Links are relative to the serving URL except "/ui/index.html"; served at
        /// /api/index.html, "../css/site.css" resolves to /css/site.css and "Content.html" to
        /// /api/Content.html.
        /// </summary>
        public virtual string TransformText() {
            this.Write("<!DOCTYPE html><html lang=\"en\">\r\n");
            this.Write("<head>\r\n  <meta charset=\"UTF-8\"> <title>Restored PlayPad+ Content Builder</t" +
                    "itle>\r\n  <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.\"" +
                    ">\r\n  <link href=\"../css/site.css\" type=\"text/css\" rel=\"stylesheet\" />\r\n</h" +
                    "ead>\r\n<body>\r\n  <a id=\"pageTop\"></a><div id=\"pageTopLineBreak\"></div>\r\n  <div" +
                    " id=\"content-container\">\r\n    <!-- Content Header -->\r\n    <div id=\"hero\">\r\n" +
                    "      <header>\r\n        <div class=\"content-wrapper\">\r\n          <div class=" +
                    "\"float-left\">\r\n            <h1>Vendor PlayPad+ Restful Service - Restored Conten" +
                    "t Builder</h1>\r\n          </div>\r\n        </div>\r\n      </header>\r\n    </div>" +
                    "\r\n    <!-- Content -->\r\n    <div id=\"body\">\r\n      <div id=\"content-wrapper" +
                    "\">\r\n        <div id=\"info\">\r\n          <div id=\"indexerror\">\r\n            <h3" +
                    ">REST Api</h3>\r\n            <ul>\r\n              <li>\r\n                List the avai" +
                    "lable content <a href=\"Content.html\">List of Content</a>.\r\n              </li>\r\n" +
                    "              <li>\r\n                Test with <a href=\"Controller.html\">The cont" +
                    "roller</a>.\r\n              </li>\r\n            </ul>\r\n            <h3>REST Api</h3" +
                    ">\r\n            <ul>\r\n              <li>\r\n                PlayPad+ Touch Interface" +
                    ": <a href=\"/ui/index.html\">index.html</a>.\r\n              </li>\r\n              <" +
                    "li>\r\n                PlayPad+ Content Builder (Flash Version): <a href=\"restcmsfe.h" +
                    "tml\">restcmsfe.html</a>.\r\n              </li>\r\n              <li>\r\n             " +
                    "   Restored PlayPad+ Content Builder (HTML5 Version): <a id=\"builderHomePage\" hr" +
                    "ef=\"ContentBuilderRestoal/index.html\">index.html</a>.\r\n              </li>\r\n      " +
                    "      </ul>\r\n          </div>\r\n        </div>\r\n      </div>\r\n    </div>\r\n  </d" +
                    "iv>\r\n");
            // The footer is written as a second literal block after the content container closes.
            this.Write("  <footer>\r\n    <div class=\"content-wrapper\">\r\n      <div class=\"footer-link" +
                    "s\">\r\n        Copyright  &copy; <a target=\"_blank\" href=\"http://www.vendor.exa" +
                    "mple/\">Vendor</a> 2022 - All Content Rights Reserved\r\n      </div>\r\n    </div" +
                    ">\r\n  </footer>\r\n</body>\r\n</html>\r\n");
            // Returns the full page text accumulated by both Write calls.
            return this.GenerationEnvironment.ToString();
        }
    }
    
    #line default
    #line hidden
    }
    #pragma warning restore 1591
