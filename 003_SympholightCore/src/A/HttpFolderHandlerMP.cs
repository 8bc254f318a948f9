#pragma warning disable 1591

using System.CodeDom.Compiler;

namespace A
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class HttpFolderHandlerMP : HttpFolderHandlerMPBase
    {
        private readonly string _moveTarget;
        private readonly string _server;

        public HttpFolderHandlerMP(string moveTarget, string server)
        {
            _moveTarget = moveTarget;
            _server = server;
        }

        public virtual string Render()
        {
            this.Write(WSW.P(320773));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.MoveTarget));
            this.Write(WSW.P(321357));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.ServerString));
            this.Write(WSW.P(320716));
            return this.GenerationEnvironment.ToString();
        }
        public string MoveTarget
        {
            get
            {
                return this._moveTarget;
            }
        }
        public string ServerString
        {
            get
            {
                return this._server;
            }
        }
    }
    
    #line default
    #line hidden
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "HttpFolderHandlerMP.tt"
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class HttpFolderHandlerMPBase
    {
        private global::System.Text.StringBuilder builder;

        private global::System.Collections.Generic.IDictionary<string, object> session;

        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;

        private global::System.Collections.Generic.List<int> indentLengths;

        private string currentIndent = "";

        private bool endsWithNewline;
        private HttpFolderHandlerMPBase.ToStringInstanceHelper _toStringHelper = new HttpFolderHandlerMPBase.ToStringInstanceHelper();

        /// <summary>
        /// The string builder that generation-time code is using to assemble generated output
        /// </summary>

        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                if ((this.builder == null))
                {
                    this.builder = new System.Text.StringBuilder();
                }
                return this.builder;
            }
            set
            {
                this.builder = value;
            }
        }

        /// <summary>
        /// The error collection for the generation process
        /// </summary>

        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if ((this.errors == null))
                {
                    this.errors = new System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }

        private System.Collections.Generic.List<int> indents
        {
            get
            {
                if ((this.indentLengths == null))
                {
                    this.indentLengths = new System.Collections.Generic.List<int>();
                }
                return this.indentLengths;
            }
        }

        /// <summary>
        /// Get the current indent we use when adding lines to the output
        /// </summary>

        public string CurrentIndent
        {
            get
            {
                return this.currentIndent;
            }
        }

        /// <summary>
        /// Current transformation session
        /// </summary>

        public virtual System.Collections.Generic.IDictionary<string, object> Session
        {
            get
            {
                return this.session;
            }
            set
            {
                this.session = value;
            }
        }

        /// <summary>
        /// Write text directly into the generated output
        /// </summary>

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.endsWithNewline))
            {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }
            if ((this.currentIndent.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            if (this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndent.Length));
                return;
            }
            this.GenerationEnvironment.Append(textToAppend);
        }

        /// <summary>
        /// Write text directly into the generated output
        /// </summary>

        public void WriteLine(string textToAppend)
        {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>

        public void Write(string format, params object[] args)
        {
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
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }

        /// <summary>
        /// Raise a warning
        /// </summary>

        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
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
                throw new System.ArgumentNullException(WSW.P(179480));
            }
            this.currentIndent = (this.currentIndent + indent);
            this.indents.Add(indent.Length);
        }

        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>

        public string PopIndent()
        {
            string returnValue = "";
            if ((this.indents.Count > 0))
            {
                int indentLength = this.indents[(this.indents.Count - 1)];
                this.indents.RemoveAt((this.indents.Count - 1));
                if ((indentLength > 0))
                {
                    returnValue = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
                    this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Remove any indentation
        /// </summary>

        public void ClearIndent()
        {
            this.indents.Clear();
            this.currentIndent = "";
        }

        /// <summary>
        /// Helper to produce culture-oriented representation of an object as a string
        /// </summary>

        public HttpFolderHandlerMPBase.ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this._toStringHelper;
            }
        }

        ///<summary>
        /// Utility class to produce culture-oriented representation of an object as a string.
        ///</summary>
        #region ToString Helpers
        public class ToStringInstanceHelper
        {
            private System.IFormatProvider _formatProvider = System.Globalization.CultureInfo.InvariantCulture;

            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return this._formatProvider;
                }
                set
                {
                    if ((value != null))
                    {
                        this._formatProvider = value;
                    }
                }
            }

            /// <summary>
            /// This is called from the compile/run appdomain to convert objects within an expression block to a string
            /// </summary>

            public string ToStringWithCulture(object objectToConvert)
            {
                if ((objectToConvert == null))
                {
                    throw new System.ArgumentNullException(WSW.P(351664));
                }
                System.Type type = objectToConvert.GetType();
                System.Reflection.MethodInfo method = type.GetMethod(WSW.P(351695), new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                return ((string)(method.Invoke(objectToConvert, new object[] {
                            this._formatProvider})));
            }
        }
        #endregion
    }
    #line default
    #line hidden
}

#pragma warning restore 1591
