    /*
     * Renders an HTML error page from six values given to the ErrorPage constructor. TransformText
     * appends fixed markup and the values to ErrorPageBase's buffer, then returns the whole
     * buffer. ErrorPageBase holds that buffer and supplies indentation-aware writing, a list of
     * recorded errors and warnings, and invariant-culture formatting through ToStringHelper.
     */
    #pragma warning disable 1591
    namespace SympholightCore{
    using System;
    
    
    #line 1 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
    /// <summary>
    /// Values are fixed at construction. The buffer is never reset, so a second TransformText call
    /// on the same instance returns the page twice.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class ErrorPage : SympholightCore.ErrorPageBase {
    
    #line hidden
        private readonly int errorCode;
        private readonly string errorName;
        private readonly string errorDescription;
        private readonly string errorResource;
        private readonly string errorTime;
        private readonly string serverString;
        /// <summary>
        /// Values are stored without checks; a null string surfaces later, when TransformText
        /// passes it to ToStringWithCulture, as ArgumentNullException.
        /// </summary>
        public ErrorPage(int errorCode, string errorName, string errorDescription, string errorResource, string errorTime, string serverString) {
            this.errorCode = errorCode;
            this.errorName = errorName;
            this.errorDescription = errorDescription;
            this.errorResource = errorResource;
            this.errorTime = errorTime;
            this.serverString = serverString;
        }
        public virtual string TransformText() {
            // Pieces are appended in the order written. With no PushIndent call the indent is
            // empty, so each piece goes into the buffer unchanged.
            this.Write("\r\n<!DOCTYPE html>\r\n<html lang=\"en\">\r\n<head>\r\n  <meta charset=\"UTF-8\">\r\n");
            this.Write("  <title>Error Page</title>\r\n");
            // The icon is inlined as a data URI, so the page makes no further request for it.
            this.Write("  <link href=\"data:image/x-icon;base64,AAABAAEAEBAQAAAAAAAoAQAAFgAAACgAAAAQAAAA" +
                    "IAAAAAEABAAAAAAAwAAAAAAAAAAAAAAAEAAAAAAAAAAAAAAAAAAAgAAAgAAAAICAAIAAAACAAIA" +
                    "AgIAAgICAAICA\r\n  AgACriAAAAAAAA8C9wAPAAAABgAAAA3BSwC5MkIAAAAAABsBAAAPKGYg/9QJAAEAAAAAAA4" +
                    "OD/p1MEAAAAAA8G7wC5MkDr9Cot7DAA0ADyuwAA/v8/8kmmof/SeQsAAA4A\r\n  AAAAAODA8AuTJAOg3MAAA000" +
                    "gA/A6gAqAAqAP9G2P8lxKL/JcSi/0QX//////0REWz/ZMK6/8M2//////\r\n  97Vab/+Id1b/D6OWAPH+QQDL/t4A" +
                    "7/4ZD/f////9AFGf/JcSi/8H//wD7RurrAKbvAJ3+AAD/AAAADzJe\r\n  Lv+sYAAAAAAPsUwA+1YYK/9URgD/" +
                    "eIYA//iHAP/4hwD//4AA//x1AP/4hwD/Vj//JcSi/8NxAP\r\n  8kxKL/ExVk/9icovdElBPxJMGi/" +
                    "9A+CL9U7XiKf4AAAAAARS+AD/BgAARBQAAAAAD\r\n  +P//////tGQAAAJ/AAAEPwAIfTrGCLP9////" +
                    "QAACOYAA9Huh3ia2ACWkViAPcc8A\r\n  +P///wFx0QD//8cAAbeiAAD0cgAAG+AA/" +
                    "9//APXPt+8l4bOR+P//////tG4AANbsAB/28QAA+P\r\n  //9ACRFA9Y2m9pbov/////+NngA/2RWAPMcjgAF9xYACvbnAP7Zxf/8x5f/QEgA" +
                    "8aJIABbz\r\n  +OAP8dr8//fj/v8h6Ij//9AA/9oAAF5VAPaTdgCo+AAAP/kAAPjf7/j2\r\n  3P//+P////" +
                    "d8AAAAZgAA9PfvAD719QAA7ND7AMuS2lr/" +
                    "1\r\n  ACqoAAAYnUA8MRPAAD/gKkAAOfE+AD0bAAA/4AAAP+q//92dgD//wAAAAAA9/aVAPZeAAD1tg" +
                    "D/ur8A------------------2HOWUAHP3\r\n  89hj/xwc0wD/ALbo/yqevo6sGj5vjLsyB41OYP+M" +
                    "7DAAuyuCAP/sv//r7EoA/+zt\r\n  AP/svwBJFTBl3b6ZZDQI98MB8JhUcuQ7ALbd87XhxAH//" +
                    "4x/AGCMegCvv5kA+L+FckR1\r\n  7TrGyreP96IA5Ib27vCoZwD34gC2v5kApwAAAF1ott3HA" +
                    "CI59+kAaqIAZ7T4AP///4eu/\r\n  AAAxQAA/////3h+" +
                    "WTBqHOQAcWQBUTLm3Obub/" +
                    "////h7//\r\n  33wAAAIOAAAPrgAP/b//SBFQAA9eIA/" +
                    "5wACP/QIAD/VSb+AAB9+P//RQ==\r\n\" rel=\"i" +
                    "con\" type=\"image/x-icon\" />\r\n");
            // Styles are inline, so the page does not depend on any stylesheet route.
            this.Write("  <style type=\"text/css\">\r\n      *{margin:0px;padding:0px}html,body{height" +
                    ":100%}#reason_box{display:table;width:100%;padding:0;" +
                    "height:65%}#reason{display:table-cell;vertical-align" +
                    ":middle;padding:10px}#reason span{display:block}#rea" +
                    "son span.detail{margin-top:5px;font-size:12px}#tab_bo" +
                    "x{position:absolute;bottom:0;width:100%;height:33%;fon" +
                    "t-size:12px}#tab_box table{margin:10px 0}#tab_box,#re" +
                    "ason_box .auxinfo{background:rgb(235,235,235)}#tab_bo" +
                    "x th{width:180px}#tab_box th,#tab_box td{text-align:l" +
                    "eft;padding-left:10px;border-bottom:1px solid #F7F7F7" +
                    "}#copyright{text-align:right;float:right}#copyright a{M" +
                    "argin:0 0 0 0;color:black}\r\n    </style>\r\n</head>\r\n<body>\r\n  " +
                    "<div id=\"outer\">\r\n");
            // The title and detail text are fixed and do not vary with the constructor values.
            this.Write("    <div id=\"reason_box\">\r\n      <div id=\"reason\">\r\n        <span clas" +
                    "s=\"title\">An Error Occurred</span>\r\n");
            this.Write("        <span class=\"detail\">Your request could not be processed by the Sy" +
                    "mpholight Content Management System API.</span>\r\n     " +
                    " </div>\r\n    </div>\r\n");
            this.Write("    <div id=\"tab_box\">\r\n      <table>\r\n        <tr>\r\n          <th>Erro" +
                    "r Code</th>\r\n          <td>");
            
            #line 140 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            // ErrorCode is an int, so Int32.ToString(IFormatProvider) is found and used with the
            // invariant culture, e.g. 404 becomes "404".
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorCode));
            
            #line default
            #line hidden
            // A single space follows the value inside the cell.
            this.Write(" ");
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>Error Code</th>\r\n      " +
                    "    <td>");
            
            #line 144 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            // String has a ToString(IFormatProvider) overload, so the string is written as it is.
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorName));
            
            #line default
            #line hidden
            this.Write(" ");
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>HTTP Error Code</th>\r\n " +
                    "         <td>");
            
            #line 148 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorName));
            
            #line default
            #line hidden
            this.Write(" ");
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>Error Description</th>" +
                    "\r\n          <td>");
            
            #line 152 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            // The description cell has no trailing space, unlike the cells above it.
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorDescription));
            
            #line default
            #line hidden
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>Error Resource</th>\r" +
                    "\n          <td>");
            
            #line 156 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorResource));
            
            #line default
            #line hidden
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>Error Time</th>\r\n     " +
                    "     <td>");
            
            #line 160 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            // ErrorTime is written as given; any formatting of the time is up to the caller.
            this.Write(this.ToStringHelper.ToStringWithCulture(ErrorTime));
            
            #line default
            #line hidden
            this.Write("</td>\r\n        </tr>\r\n        <tr>\r\n          <th>Server</th>\r\n          <" +
                    "td>");
            
            #line 164 "c:\jenkins\workspace\umc_base_edit_branch\src\sympholightcore_csharp\errorpage.tt"
            // The last value written; the table and footer that follow are fixed text.
            this.Write(this.ToStringHelper.ToStringWithCulture(ServerString));
            
            #line default
            #line hidden
            this.Write("</td>\r\n        </tr>\r\n      </table>\r\n      <p id=\"copyright\">\r\n        Cop" +
                    "yright  &copy; <a target=\"_blank\" href=\"http://www.vendor.example/\">Vendor<" +
                    "/a> 2022 - All Content Rights Reserved\r\n      </p>\r\n    </div>\r\n  </div>\r\n<" +
                    "/body>\r\n</html>\r\n");
            // Returns everything in the buffer, including output from any earlier call.
            return this.GenerationEnvironment.ToString();
        }
        /// <summary>
        /// Read-only wrappers that let TransformText reach the constructor values.
        /// </summary>
        public int ErrorCode {
            get {
                return this.errorCode;
            }
        }
        public string ErrorName {
            get {
                return this.errorName;
            }
        }
        public string ErrorDescription {
            get {
                return this.errorDescription;
            }
        }
        public string ErrorResource {
            get {
                return this.errorResource;
            }
        }
        public string ErrorTime {
            get {
                return this.errorTime;
            }
        }
        public string ServerString {
            get {
                return this.serverString;
            }
        }
    }
    
    #line default
    #line hidden
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class ErrorPageBase {
        /// <summary>
        /// Created on first access through GenerationEnvironment.
        /// </summary>
        private global::System.Text.StringBuilder generationEnvironment;
        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;
        private global::System.Collections.Generic.List<int> indentLengths;
        /// <summary>
        /// True when the last text written ended with Environment.NewLine; the next Write then
        /// starts with currentIndent.
        /// </summary>
        private bool endsWithNewline;
        private global::System.Collections.Generic.IDictionary<string, object> session;
        /// <summary>
        /// The concatenation of all pushed indents; indentLengths records each piece's length, so
        /// PopIndent can remove exactly the last one.
        /// </summary>
        private string currentIndent = "";
        private ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();
        public ErrorPageBase() {
        }
        /// <summary>
        /// The setter lets a caller swap in a different builder; the getter creates an empty one
        /// when none exists.
        /// </summary>
        protected global::System.Text.StringBuilder GenerationEnvironment {
            get {
                if (this.generationEnvironment == null) {
                    this.generationEnvironment = new global::System.Text.StringBuilder();
                }
                return this.generationEnvironment;
            }
            set {
                this.generationEnvironment = value;
            }
        }
        /// <summary>
        /// Created on first access; Error and Warning add to it.
        /// </summary>
        public global::System.CodeDom.Compiler.CompilerErrorCollection Errors {
            get {
                if (this.errors == null) {
                    this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }
        private global::System.Collections.Generic.List<int> IndentLengths {
            get {
                if (this.indentLengths == null) {
                    this.indentLengths = new global::System.Collections.Generic.List<int>();
                }
                return this.indentLengths;
            }
        }
        public string CurrentIndent {
            get {
                return this.currentIndent;
            }
        }
        public virtual global::System.Collections.Generic.IDictionary<string, object> Session {
            get {
                return this.session;
            }
            set {
                this.session = value;
            }
        }
        /// <summary>
        /// With indent "  " and text "a\r\nb\r\n" (Windows newline) on an empty buffer: the indent
        /// is written first and the flag is set. Replacing newlines gives "a\r\n  b\r\n  ", and the
        /// trailing indent is cut, so "a\r\n  b\r\n" is appended. The next Write then supplies the
        /// indent.
        /// </summary>
        public void Write(string textToAppend) {
            // Null or empty text changes nothing, including the newline flag.
            if (string.IsNullOrEmpty(textToAppend)) {
                return;
            }
            if (this.GenerationEnvironment.Length == 0 || this.endsWithNewline) {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            // Only Environment.NewLine counts here, so on Windows a text ending in a lone "\n"
            // does not set the flag.
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture)) {
                this.endsWithNewline = true;
            }
            if (this.currentIndent.Length == 0) {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, global::System.Environment.NewLine + this.currentIndent);
            if (this.endsWithNewline) {
                this.GenerationEnvironment.Append(textToAppend, 0, textToAppend.Length - this.currentIndent.Length);
                return;
            }
            this.GenerationEnvironment.Append(textToAppend);
        }
        /// <summary>
        /// AppendLine uses Environment.NewLine, and the flag makes the next Write start with the
        /// indent.
        /// </summary>
        public void WriteLine(string textToAppend) {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }
        /// <summary>
        /// The format overloads use the current culture, unlike ToStringHelper, which defaults to
        /// the invariant culture.
        /// </summary>
        public void Write(string format, params object[] args) {
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        public void WriteLine(string format, params object[] args) {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Error and Warning only record a message; rendering is not stopped.
        /// </summary>
        public void Error(string message) {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        public void Warning(string message) {
            global::System.CodeDom.Compiler.CompilerError warning = new global::System.CodeDom.Compiler.CompilerError();
            warning.ErrorText = message;
            warning.IsWarning = true;
            this.Errors.Add(warning);
        }
        /// <summary>
        /// An empty indent is allowed and recorded with length 0, so each push still has a matching
        /// pop.
        /// </summary>
        public void PushIndent(string indent) {
            if (indent == null) {
                throw new global::System.ArgumentNullException(nameof(indent));
            }
            this.currentIndent = this.currentIndent + indent;
            this.IndentLengths.Add(indent.Length);
        }
        /// <summary>
        /// After pushing "  " then "\t", the indent is "  \t" and the lengths are [2,1], so a pop
        /// returns "\t". An empty stack or a zero-length entry returns "".
        /// </summary>
        public string PopIndent() {
            string removed = "";
            if (this.IndentLengths.Count > 0) {
                int indentLength = this.IndentLengths[this.IndentLengths.Count - 1];
                this.IndentLengths.RemoveAt(this.IndentLengths.Count - 1);
                if (indentLength > 0) {
                    removed = this.currentIndent.Substring(this.currentIndent.Length - indentLength);
                    this.currentIndent = this.currentIndent.Remove(this.currentIndent.Length - indentLength);
                }
            }
            return removed;
        }
        /// <summary>
        /// Resets both the indent text and the length stack together, so they stay consistent.
        /// </summary>
        public void ClearIndent() {
            this.IndentLengths.Clear();
            this.currentIndent = "";
        }
        public ToStringInstanceHelper ToStringHelper {
            get {
                return this.toStringHelper;
            }
        }
        public class ToStringInstanceHelper {
            /// <summary>
            /// Defaults to the invariant culture; the setter ignores null, so a provider is always
            /// present.
            /// </summary>
            private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;
            public ToStringInstanceHelper() {
            }
            public global::System.IFormatProvider FormatProvider {
                get {
                    return this.formatProvider;
                }
                set {
                    if (value != null) {
                        this.formatProvider = value;
                    }
                }
            }
            /// <summary>
            /// Uses reflection to find a public ToString(IFormatProvider) and calls it with
            /// formatProvider. Types without one fall back to ToString(), and null throws
            /// ArgumentNullException.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert) {
                if (objectToConvert == null) {
                    throw new global::System.ArgumentNullException(nameof(objectToConvert));
                }
                global::System.Type type = objectToConvert.GetType();
                global::System.Reflection.MethodInfo method = type.GetMethod(nameof(object.ToString), new global::System.Type[] { typeof(global::System.IFormatProvider) });
                if (method == null) {
                    return objectToConvert.ToString();
                }
                return (string)method.Invoke(objectToConvert, new object[] { this.formatProvider });
            }
        }
    }
    }
    #pragma warning restore 1591
