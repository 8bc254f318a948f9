#pragma warning disable 1591

namespace SympholightCore.WebApi.Backup
{
    using System;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "BackupTablelTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupTablelTemplate : BackupTablelTemplateBase
    {
        
        #line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            // Class is used both as the row's class attribute and as the first header cell's text.
            this.Write("<tr class=\"");
            
            #line 3 "BackupTablelTemplate.tt"
            // Class must be set before TransformText; a null value throws ArgumentNullException.
            this.Write(this.ToStringHelper.ToStringWithCulture(Class));
            
            #line default
            #line hidden
            
            #line 3 "BackupTablelTemplate.tt"
this.Write("\"><th>");
            
            #line default
            #line hidden
            
            #line 3 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Class));
            
            #line default
            #line hidden
            
            #line 3 "BackupTablelTemplate.tt"
this.Write("</th><th>");
            
            #line default
            #line hidden
            
            #line 3 "BackupTablelTemplate.tt"
            // Name is written into four cells in total, so a null Name fails at this first use.
            this.Write(this.ToStringHelper.ToStringWithCulture(Name));
            
            #line default
            #line hidden
            
            #line 3 "BackupTablelTemplate.tt"
// The text contains "\r\n", which counts as a line end for indentation only where
// Environment.NewLine is "\r\n".
this.Write("</th></tr>\r\n<tr class=\"");
            
            #line default
            #line hidden
            
            #line 4 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Class));
            
            #line default
            #line hidden
            
            #line 4 "BackupTablelTemplate.tt"
this.Write("\"><td>");
            
            #line default
            #line hidden
            
            #line 4 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Name));
            
            #line default
            #line hidden
            
            #line 4 "BackupTablelTemplate.tt"
this.Write("</td></tr>\r\n<tr class=\"");
            
            #line default
            #line hidden
            
            #line 5 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Class));
            
            #line default
            #line hidden
            
            #line 5 "BackupTablelTemplate.tt"
this.Write("\"><td>");
            
            #line default
            #line hidden
            
            #line 5 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Name));
            
            #line default
            #line hidden
            
            #line 5 "BackupTablelTemplate.tt"
this.Write("</td></tr>\r\n<tr class=\"");
            
            #line default
            #line hidden
            
            #line 6 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Class));
            
            #line default
            #line hidden
            
            #line 6 "BackupTablelTemplate.tt"
this.Write("\"><td>");
            
            #line default
            #line hidden
            
            #line 6 "BackupTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(Name));
            
            #line default
            #line hidden
            
            #line 6 "BackupTablelTemplate.tt"
this.Write("</td></tr>");
            
            #line default
            #line hidden
            // Returns the accumulated builder contents. A second call on the same instance appends
            // another copy.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 8 "BackupTablelTemplate.tt"

/// <summary>
/// Public fields with no constructor. Both must be assigned before rendering.
/// </summary>
public string Class;

public string Name;


#line default
#line hidden
    }
    #region Base class
    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupTablelTemplateBase
    {
        #region Fields
        /// <summary>
        /// Created lazily by GenerationEnvironment on first access.
        /// </summary>
        private global::System.Text.StringBuilder _generationEnvironmentField;

        private global::System.CodeDom.Compiler.CompilerErrorCollection _errorsField;

        private global::System.Collections.Generic.List<int> _indentLengthsField;

        private string _currentIndentField = "";

        /// <summary>
        /// Set when the last write ended in Environment.NewLine, so the next Write emits the indent
        /// first.
        /// </summary>
        private bool _endsWithNewline;

        private global::System.Collections.Generic.IDictionary<string, object> _sessionField;

        /// <summary>
        /// One helper per instance, so a FormatProvider change here does not affect other
        /// templates.
        /// </summary>
        private ToStringInstanceHelper _toStringHelperField = new ToStringInstanceHelper();
        #endregion
        #region Properties
        /// <summary>
        /// The string builder that generation-time code is using to assemble generated output
        /// </summary>
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                // A null assigned through the setter is replaced by a new, empty builder on the
                // next read.
                if ((this._generationEnvironmentField == null))
                {
                    this._generationEnvironmentField = new global::System.Text.StringBuilder();
                }
                return this._generationEnvironmentField;
            }
            set
            {
                this._generationEnvironmentField = value;
            }
        }
        /// <summary>
        /// The error collection for the generation process
        /// </summary>
        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if ((this._errorsField == null))
                {
                    this._errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this._errorsField;
            }
        }
        /// <summary>
        /// Stores only pushed lengths. PopIndent trims that many characters from the end of the
        /// indent string.
        /// </summary>
        private System.Collections.Generic.List<int> _indentLengths
        {
            get
            {
                if ((this._indentLengthsField == null))
                {
                    this._indentLengthsField = new global::System.Collections.Generic.List<int>();
                }
                return this._indentLengthsField;
            }
        }
        /// <summary>
        /// The current indent we use when adding lines to the output
        /// </summary>
        public string CurrentIndent
        {
            get
            {
                return this._currentIndentField;
            }
        }
        /// <summary>
        /// Gets the current session.
        /// </summary>
        /// <returns>A dictionary representing the current session. To get or set specific
        /// values, use strongly typed accessors generated by the Visual Studio Single File
        /// Generator custom tool. To get the complete set of available information, check
        /// the keys property.</returns>
        public virtual System.Collections.Generic.IDictionary<string, object> Session
        {
            get
            {
                return this._sessionField;
            }
            set
            {
                this._sessionField = value;
            }
        }
        /// <summary>
        /// Gets an instance of the parsing helper class.
        /// </summary>
        /// <returns>An instance of the parsing helper class.</returns>
        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this._toStringHelperField;
            }
        }
        #endregion
        #region Transform-time helpers

        /// <summary>
        /// Write text directly into the generated output.
        /// </summary>
        public void Write(string textToAppend)
        {
            // Null and empty text are skipped and leave the newline flag unchanged.
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this._endsWithNewline))
            {
                // The indent is emitted lazily, at the start of the next non-empty write after a
                // newline.
                this.GenerationEnvironment.Append(this._currentIndentField);
                this._endsWithNewline = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                // Only an Environment.NewLine ending counts as a line end.
                this._endsWithNewline = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this._currentIndentField.Length == 0))
            {
                // With no indent set, the text goes out unchanged.
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this._currentIndentField));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this._endsWithNewline)
            {
                // Removes the indent added after the final newline. Example: indent "\t" and text
                // "x\r\n" become "x\r\n\t", and the final "\t" is dropped.
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this._currentIndentField.Length));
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
            this.Write(textToAppend);
            // The newline is appended without an indent. The flag makes the next Write add it.
            this.GenerationEnvironment.AppendLine();
            this._endsWithNewline = true;
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            // Uses the current culture, unlike ToStringHelper, which defaults to invariant.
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
                // Null is rejected; an empty string pushes a length of 0.
                throw new global::System.ArgumentNullException("indent");
            }
            this._currentIndentField = (this._currentIndentField + indent);
            this._indentLengths.Add(indent.Length);
        }
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent()
        {
            string returnValue = "";
            // Popping an empty stack returns "" and changes nothing.
            if ((this._indentLengths.Count > 0))
            {
                int indentLength = this._indentLengths[(this._indentLengths.Count - 1)];
                this._indentLengths.RemoveAt((this._indentLengths.Count - 1));
                if ((indentLength > 0))
                {
                    returnValue = this._currentIndentField.Substring((this._currentIndentField.Length - indentLength));
                    this._currentIndentField = this._currentIndentField.Remove((this._currentIndentField.Length - indentLength));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Remove any indentation
        /// </summary>
        public void ClearIndent()
        {
            this._indentLengths.Clear();
            this._currentIndentField = "";
        }
        #endregion
        #region ToString Helpers
        /// <summary>
        /// Utility class to produce culture-oriented representation of an object as a string.
        /// </summary>
        public class ToStringInstanceHelper
        {
            private System.IFormatProvider _formatProviderField  = global::System.Globalization.CultureInfo.InvariantCulture;
            /// <summary>
            /// Gets or sets format provider to be used by ToStringWithCulture method
            /// </summary>
            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return this._formatProviderField ;
                }
                set
                {
                    // A null provider is ignored and the current one is kept.
                    if ((value != null))
                    {
                        this._formatProviderField  = value;
                    }
                }
            }
            /// <summary>
            /// This is called from the compile/run appdomain to convert objects within an expression block to an HTML-encoded string
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                if ((objectToConvert == null))
                {
                    // Null values from the template body throw instead of rendering as empty.
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type type = objectToConvert.GetType();
                // Uses ToString(IFormatProvider) when the runtime type has one, otherwise plain
                // ToString. Either way the result is HTML-encoded.
                System.Reflection.MethodInfo method = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return global::System.Net.WebUtility.HtmlEncode(objectToConvert.ToString());
                }
                else
                {
                    return global::System.Net.WebUtility.HtmlEncode((string)(method.Invoke(objectToConvert, new object[] {
                                this._formatProviderField })));
                }
            }
        }
        #endregion
    }
    #endregion
}
