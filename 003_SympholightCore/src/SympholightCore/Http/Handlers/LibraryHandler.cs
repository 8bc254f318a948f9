using System;
using System.Net;
using System.Reflection;
using System.Text;

using Torverex.Contracts.Internal;
using SympholightCore.ENet.Management;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Handlers
{
    /// <summary>
    /// Sub-handler URLs are "/library" followed by that sub-handler's own Key, so changing a
    /// sub-handler's Key also changes the URL it answers on here.
    /// </summary>
    internal sealed class LibraryHandler : IHttpRequestHandler
    {
        private static string _notices;

        private readonly MediaDataHandler _mediaDataHandler;
        private readonly LibraryXmlHandler _libraryXmlHandler;
        /// <summary>
        /// May be null. The "/library/download" route then reports no authentication, and Handle
        /// answers it with 404.
        /// </summary>
        private readonly IHttpRequestHandler _libraryDownloadHandler;
        private readonly IENetSympholightDataProvider _sympholightDataProvider;
        private readonly IPlatformFeatures _platformFeatures;

        public LibraryHandler(MediaDataHandler mediaDataHandler, LibraryXmlHandler libraryXmlHandler, IHttpRequestHandler libraryDownloadHandler, IENetSympholightDataProvider sympholightDataProvider, IPlatformFeatures platformFeatures)
        {
            _mediaDataHandler = mediaDataHandler;
            _libraryXmlHandler = libraryXmlHandler;
            _libraryDownloadHandler = libraryDownloadHandler;
            _sympholightDataProvider = sympholightDataProvider;
            _platformFeatures = platformFeatures;
        }

        public string Key
        {
            get { return @"/library"; }
        }

        /// <summary>
        /// The matching sub-handler decides authentication, and it is passed its own Key rather
        /// than the full URL. Any other URL returns false, including "/library" itself, so the
        /// landing page needs no login. For example, if the media handler's Key were "/media", the
        /// URL "/library/media" would follow that handler's rule.
        /// </summary>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            if (url == "/library" + _mediaDataHandler.Key)
            {
                return _mediaDataHandler.RequiresAuthentication(server, _mediaDataHandler.Key);
            }
            if (url == @"/library" + _libraryXmlHandler.Key)
            {
                return _libraryXmlHandler.RequiresAuthentication(server, _libraryXmlHandler.Key);
            }
            if(url == @"/library/download")
            {
                // With no download handler this route needs no authentication, which fits Handle
                // answering it with 404.
                return _libraryDownloadHandler != null && _libraryDownloadHandler.RequiresAuthentication(server, _libraryDownloadHandler.Key);
            }
            return false;
        }

        /// <summary>
        /// Dispatch uses the exact AbsolutePath with no trimming, so a trailing slash makes a
        /// different path. Every matched branch returns after sending. Only unmatched paths, and
        /// the download route with a null handler, reach the 404 at the end.
        /// </summary>
        public void Handle(HttpContext context)
        {
            string resourceKey = context.Request.Url.AbsolutePath;
            switch (resourceKey)
            {
                case @"":
                case @"/library":
                    // A new builder is made for each request because a builder's output buffer is
                    // never cleared between renderings.
                    var mb = new HttpPageBuilder(_sympholightDataProvider.LocalName, _platformFeatures);
                    context.SendAndClose(mb.TransformText(), Torverex.Base.Utils.MimeTypeUtility.MimeTextHtml);
                    return;
                case "/library/download":
                    if (_libraryDownloadHandler != null)
                    {
                        _libraryDownloadHandler.Handle(context);
                        return;
                    }
                    // Breaking instead of returning sends this request to the 404 below.
                    break;
                // Sub-handler routes can't be case labels because their Keys are only known at run
                // time.
                default:
                    if (resourceKey == "/library" + _mediaDataHandler.Key)
                    {
                        _mediaDataHandler.Handle(context);
                        return;
                    }
                    if (resourceKey == "/library" + _libraryXmlHandler.Key)
                    {
                        _libraryXmlHandler.Handle(context);
                        return;
                    }
                    break;
            }

            context.CloseWithHttpError(HttpStatusCode.NotFound, "Unknown server resource");
        }
    }

    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class HttpPageBuilder : HttpPageBuilderBase
    {
        public readonly string PlatformLicensePath;
        private readonly string _deviceName;
        public readonly string Copyright = _notices;
        /// <summary>
        /// Read once, when the class is initialized, from the executing assembly's version and
        /// formatted by Version.ToString.
        /// </summary>
        public static readonly string VersionString = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public HttpPageBuilder(string deviceName, IPlatformFeatures platformFeatures)
        {
            _deviceName = deviceName;
            // A null or empty path hides the license row in TransformText.
            PlatformLicensePath = platformFeatures.ThirdPartyLicensesDocumentPath;
        }

        public virtual string TransformText() {
            this.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD HTML 4.01 Transitional//EN\" \"http://www.w3." +
                    "org/TR/html4/loose.dtd\">\r\n<html>\r\n\t<head>\r\n\t\t<link href=\"/public/css/styles.css" +
                    "\" rel=\"stylesheet\">\r\n\t\t<title>Sympholight Library</title>\r\n    </head>\r\n    <bo" +
                    "dy id=\"libraryBody\">\r\n\t\t<div>\r\n            <h2 id=\"header\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(DeviceName));
            this.Write("</h2>\r\n            <h3 id=\"version\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(VersionString));
            this.Write("</h2>\r\n\t\t</div>\r\n\t\t<hr class=\"link_separator\" />\r\n\t\t<div class=\"textAlignCenter\">\r\n" +
                    "\t\t\t<a href=\"");
            // The link points at the same path that LibraryHandler forwards to the download
            // handler.
            this.Write("/library/download");
            this.Write("\">\r\n\t\t\t  <img class=\"permalink\" src=\"/public/icons/Icon_LibraryDownload.pn" +
                    "g\" />\r\n\t\t\t  <span>Download Library XML</span>\r\n\t\t\t</a>\r\n\t\t</div>\r\n\r\n\t\t" +
                    "<div class=\"margin_top\">\r\n            <p >\r\n                " +
                    "\r\n            </p>\r\n            <p>\r\n                Please refer to the documentat" +
                    "ion for the supported file types.\r\n            </p>\r\n            <table styl" +
                    "e=\"border-collapse: separate; border-spacing: 0px;\">\r\n");

            // The row appears only when the platform reports a licenses document path. The link is
            // relative, so from "/library" a browser resolves it to "/PlatformLicense.html".
            if (!string.IsNullOrEmpty(PlatformLicensePath))
            {
            this.Write("            <tr>\r\n                    <td class=\"databaseTitle\">License:</td" +
                    ">\t\r\n                    <td class=\"databaseEntry\">\r\n\t\t\t\t\t\t<a class=\"per" +
                    "malink\" href=\"PlatformLicense.html\">\r\n                            3rd Party Lic" +
                    "ense Information\r\n\t\t\t\t\t\t</a>\r\n                    </td>\r\n                " +
                    "</tr>\r\n");
            }

            this.Write("            <tr>\r\n                <td colspan=\"2\">\r\n                    <pre>");
            this.Write(this.ToStringHelper.ToStringWithCulture(Copyright));
            this.Write("</pre>\r\n                </td>\r\n            </tr>\r\n            </table>\r\n      " +
                    "  </div>\r\n    </body>\r\n</html>\r\n");
            // Returns the whole accumulated buffer, which is why a builder instance should render
            // only once.
            return this.GenerationEnvironment.ToString();
        }

        public string DeviceName
        {
            get { return _deviceName; }
        }

        /// <summary>
        /// Scans the executing assembly's own attributes (inherit false) and returns the text of
        /// the first AssemblyCopyrightAttribute. If there is none, it returns a fixed fallback
        /// string.
        /// </summary>
        private static string GetCopyright()
        {
            foreach (object attribute in Assembly.GetExecutingAssembly().GetCustomAttributes(false))
            {
                var copyrightAttribute = attribute as AssemblyCopyrightAttribute;
                if (copyrightAttribute != null)
                {
                    return copyrightAttribute.Copyright;
                }
            }
            return "Copyright information unavailable";
        }

        private static readonly string _notices = GetCopyright();
    }

    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class HttpPageBuilderBase
    {
        #region Fields
        /// <summary>
        /// Created lazily by GenerationEnvironment and never cleared, so output keeps accumulating
        /// over all Write calls for the life of the instance.
        /// </summary>
        private global::System.Text.StringBuilder generationEnvironmentField;
        private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;
        private global::System.Collections.Generic.List<int> indentLengthsField;
        /// <summary>
        /// Set when the last appended text ended with a newline, so the next Write emits the
        /// current indent before its text.
        /// </summary>
        private bool endsWithNewline;
        /// <summary>
        /// All pushed indents joined together. indentLengths keeps each piece's length so PopIndent
        /// can cut off exactly the last one.
        /// </summary>
        private string currentIndentField = "";
        private global::System.Collections.Generic.IDictionary<string, object> sessionField;
        private HttpPageBuilderBase.ToStringInstanceHelper _toStringHelperField = new HttpPageBuilderBase.ToStringInstanceHelper();
        #endregion
        #region Properties
        /// <summary>
        /// The string builder that generation-time code is using to assemble generated output
        /// </summary>
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                // If null has been assigned through the setter, the next read replaces it with a
                // fresh empty builder.
                if ((this.generationEnvironmentField == null))
                {
                    this.generationEnvironmentField = new global::System.Text.StringBuilder();
                }
                return this.generationEnvironmentField;
            }
            set
            {
                this.generationEnvironmentField = value;
            }
        }
        /// <summary>
        /// The error collection for the generation process
        /// </summary>
        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                // Created on first access, so Error and Warning can always add to it.
                if ((this.errorsField == null))
                {
                    this.errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errorsField;
            }
        }
        /// <summary>
        /// A list of the lengths of each indent that was added with PushIndent
        /// </summary>
        private System.Collections.Generic.List<int> indentLengths
        {
            get
            {
                if ((this.indentLengthsField == null))
                {
                    this.indentLengthsField = new global::System.Collections.Generic.List<int>();
                }
                return this.indentLengthsField;
            }
        }
        /// <summary>
        /// Gets the current indent we use when adding lines to the output
        /// </summary>
        public string CurrentIndent
        {
            get
            {
                return this.currentIndentField;
            }
        }
        /// <summary>
        /// Current transformation session
        /// </summary>
        public virtual System.Collections.Generic.IDictionary<string, object> Session
        {
            get
            {
                return this.sessionField;
            }
            set
            {
                this.sessionField = value;
            }
        }
        /// <summary>
        /// Provides a helper you can use with the <c>&lt;#= &gt;</c> construct, as in:
        /// <c>&lt;#= this.ToStringHelper.ToStringWithCulture(item) #&gt;</c>. The helper will invariably be able to convert things to strings,
        /// and will allow you to provide extra formatting information if necessary, as in
        /// <c>&lt;#= this.ToStringHelper.ToStringWithCulture(number, "f2") #&gt;</c> to
        /// format a double to 2 decimal places.
        /// </summary>
        public HttpPageBuilderBase.ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this._toStringHelperField;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend)
        {
            // Null or empty text appends nothing and leaves the newline flag as it was.
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.endsWithNewline))
            {
                this.GenerationEnvironment.Append(this.currentIndentField);
                this.endsWithNewline = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this.currentIndentField.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndentField));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.endsWithNewline)
            {
                // Example with indent "  " and NewLine "\r\n": "a\r\nb\r\n" becomes "a\r\n  b\r\n
                // " after the replacement. Dropping the last two characters leaves "a\r\n  b\r\n",
                // and the next Write supplies the indent.
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndentField.Length));
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void WriteLine(string textToAppend)
        {
            // AppendLine adds the newline, and the flag is forced on, so the next Write starts
            // with the indent even when textToAppend was empty.
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            // The format string is applied with the current culture, unlike ToStringWithCulture,
            // which defaults to the invariant culture.
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Raise an error
        /// </summary>
        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            // Errors are only collected; TransformText never reads them.
            this.Errors.Add(error);
        }
        /// <summary>
        /// Raise a warning
        /// </summary>
        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        /// <summary>
        /// Increase the indent
        /// </summary>
        public void PushIndent(string indent)
        {
            if ((indent == null))
            {
                // A null indent is rejected so the joined indent string and the list of lengths
                // always stay in step.
                throw new global::System.ArgumentNullException("indent");
            }
            this.currentIndentField = (this.currentIndentField + indent);
            this.indentLengths.Add(indent.Length);
        }
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent()
        {
            string returnValue = "";
            if ((this.indentLengths.Count > 0))
            {
                // Example: after PushIndent("\t") and PushIndent("  "), the indent is "\t  " and
                // the lengths are [1, 2]. PopIndent removes 2 characters, returns "  " and leaves
                // "\t". An empty stack or a zero-length entry returns "".
                int indentLength = this.indentLengths[(this.indentLengths.Count - 1)];
                this.indentLengths.RemoveAt((this.indentLengths.Count - 1));
                if ((indentLength > 0))
                {
                    returnValue = this.currentIndentField.Substring((this.currentIndentField.Length - indentLength));
                    this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - indentLength));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Remove any indentation
        /// </summary>
        public void ClearIndent()
        {
            // The list and the string are cleared together so they stay consistent.
            this.indentLengths.Clear();
            this.currentIndentField = "";
        }
        #endregion
        #region Nested Types
        /// <summary>
        /// This is a small helper class that provides an easy way to use ToString(IFormatProvider)
        /// when generating objects with the text templating infrastructure
        /// </summary>
        public class ToStringInstanceHelper
        {
            /// <summary>
            /// Defaults to the invariant culture so formatted values don't depend on the server's
            /// culture.
            /// </summary>
            private System.IFormatProvider formatProviderField = global::System.Globalization.CultureInfo.InvariantCulture;
            /// <summary>
            /// Gets or sets format provider to be used by ToStringWithCulture method.
            /// </summary>
            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return this.formatProviderField ;
                }
                set
                {
                    // A null value is ignored, so the provider is never null.
                    if ((value != null))
                    {
                        this.formatProviderField  = value;
                    }
                }
            }
            /// <summary>
            /// This is called from the compile/run appdomain to convert objects within an expression block to a string
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                // Null input throws rather than producing empty text, so every value TransformText
                // writes must be non-null.
                if ((objectToConvert == null))
                {
                    throw new System.ArgumentNullException("objectToConvert");
                }
                System.Type type = objectToConvert.GetType();
                System.Reflection.MethodInfo methInfo = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((methInfo == null))
                {
                    return objectToConvert.ToString();
                }
                else
                {
                    return ((string)(methInfo.Invoke(objectToConvert, new object[] {
                                this.formatProviderField })));
                }
            }
        }
        #endregion
    }
}
