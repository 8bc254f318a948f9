#pragma warning disable 1591

using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Collections.Generic;
using System.IO;

namespace A
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class HttpFolderHandlerCL : HttpFolderHandlerCLBase
    {
        private readonly string _directory;
        private readonly string _server;
        public readonly List<DirectoryInfo> Directories = new List<DirectoryInfo>();
        public readonly List<FileInfo> Files = new List<FileInfo>();

        public HttpFolderHandlerCL(string dir, string server)
        {
            _directory = dir;
            _server = server;
        }

        public virtual string Render()
        {
            this.Write(WSW.P(319639));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DirectoryPath));
            this.Write(WSW.P(320027));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DirectoryPath));
            this.Write(WSW.P(320108));
            
            foreach (var directory in this.Directories)
            {
                
                this.Write(WSW.P(320436));
                this.Write(this.ToStringHelper.ToStringWithCulture(Uri.EscapeDataString(directory.Name)));
                this.Write(WSW.P(320475));
                this.Write(this.ToStringHelper.ToStringWithCulture(directory.Name));
                this.Write(WSW.P(320482));
                this.Write(this.ToStringHelper.ToStringWithCulture(directory.LastWriteTime));
                this.Write(WSW.P(320511));
                 
            }
            
            foreach (var file in this.Files)
            {
                
                this.Write(WSW.P(320436));
                this.Write(this.ToStringHelper.ToStringWithCulture(Uri.EscapeDataString(file.Name)));
                this.Write(WSW.P(188068));
                this.Write(this.ToStringHelper.ToStringWithCulture(file.Name));
                this.Write(WSW.P(320554));
                this.Write(this.ToStringHelper.ToStringWithCulture(file.LastWriteTime));
                this.Write(WSW.P(320581));
                this.Write(this.ToStringHelper.ToStringWithCulture(file.Length));
                this.Write(WSW.P(320628));
                 
            }
            
            this.Write(WSW.P(320653));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.ServerString));
            this.Write(WSW.P(320716));
            return this.GenerationEnvironment.ToString();
        }
        public string DirectoryPath
        {
            get
            {
                return this._directory;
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
    
    #line 1 "HttpFolderHandlerCL.tt"
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class HttpFolderHandlerCLBase
    {
        private global::System.Text.StringBuilder builder;

        private global::System.Collections.Generic.IDictionary<string, object> session;

        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;

        private global::System.Collections.Generic.List<int> indentLengths;

        private string currentIndent = "";

        private bool endsWithNewline;
        private HttpFolderHandlerCLBase.ToStringInstanceHelper _toStringHelper = new HttpFolderHandlerCLBase.ToStringInstanceHelper();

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
            if (textToAppend.EndsWith(global::System.Environment.NewLine, StringComparison.CurrentCulture))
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
            this.Write(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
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

        public HttpFolderHandlerCLBase.ToStringInstanceHelper ToStringHelper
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
