using System;
using System.Collections.Generic;
using System.Globalization;

namespace A
{
    using System;
    
    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class DiagnosticsBase
    {
        
        /// <summary>
        /// Created lazily on first use. Every Write call on the instance appends to this one
        /// builder until it is replaced through the setter.
        /// </summary>
        private System.Text.StringBuilder generationEnvironmentField;

        /// <summary>
        /// The string builder that generation-time code is using to assemble generated output
        /// </summary>
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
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
                if ((this.errors == null))
                {
                    this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }
        private System.CodeDom.Compiler.CompilerErrorCollection errors;
        
        /// <summary>
        /// A list of the lengths of each indent that was added with PushIndent
        /// </summary>
        private System.Collections.Generic.List<int> indents
        {
            get
            {
                if ((this.indentLengths == null))
                {
                    this.indentLengths = new global::System.Collections.Generic.List<int>();
                }
                return this.indentLengths;
            }
        }

        private System.Collections.Generic.List<int> indentLengths;
        
        /// <summary>
        /// Gets the current indent we use when adding lines to the output
        /// </summary>
        public string CurrentIndent
        {
            get
            {
                return this.currentIndent;
            }
        }
        private string currentIndent = "";
        
        private bool endsWithNewline;
        
        /// <summary>
        /// Current transformation session
        /// </summary>
        public virtual IDictionary<string, object> Session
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

        private IDictionary<string, object> session;
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend)
        {
            // Null or empty text is ignored, and no indent is written for it.
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.endsWithNewline))
            {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.endsWithNewline = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this.currentIndent.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndent.Length));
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
            // The line break is appended without an indent, and the flag makes the next Write add
            // one first.
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            // Uses the current culture for formatting, unlike ToStringWithCulture, which defaults
            // to the invariant culture.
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
            // A null indent throws. An empty indent is allowed and records a length of 0.
            if ((indent == null))
            {
                throw new global::System.ArgumentNullException("indent");
            }
            this.currentIndent = (this.currentIndent + indent);
            // Only the length is kept, so PopIndent removes characters from the end by count and
            // not by matching text.
            this.indents.Add(indent.Length);
        }
        
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent()
        {
            // Returns the removed indent text. It returns an empty string when there is nothing to
            // pop or the popped length was 0.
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

        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();

        /// <summary>
        /// Helper to produce culture-oriented representation of an object as a string
        /// </summary>
        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this.toStringHelperField;
            }
        }
        
        /// <summary>
        /// Utility class to produce culture-oriented representation of an object as a string.
        /// </summary>
        public class ToStringInstanceHelper
        {
            /// <summary>
            /// Defaults to the invariant culture, so numbers and dates render the same whatever the
            /// machine's culture.
            /// </summary>
            private System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;
            
            /// <summary>
            /// Gets or sets format provider to be used by ToStringWithCulture method.
            /// </summary>
            public System.IFormatProvider FormatProvider
            {
                get
                {
                    return this.formatProvider;
                }
                set
                {
                    // A null assignment is ignored, so the provider is never null.
                    if ((value != null))
                    {
                        this.formatProvider = value;
                    }
                }
            }
            
            /// <summary>
            /// This is called from the compile/run appdomain to convert objects within an expression block to a string
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                // Null values throw rather than rendering as empty, which is why the optional
                // diagnostics rows check for null or empty first.
                if ((objectToConvert == null))
                {
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type type = objectToConvert.GetType();
                // Uses ToString(IFormatProvider) when the runtime type has one. For example, a
                // double renders as 1.5 rather than 1,5 under the invariant default. Other types
                // fall back to plain ToString().
                System.Reflection.MethodInfo method = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                else
                {
                    return ((string)(method.Invoke(objectToConvert, new object[] {
                                this.formatProvider})));
                }
            }
        }
    }
}
