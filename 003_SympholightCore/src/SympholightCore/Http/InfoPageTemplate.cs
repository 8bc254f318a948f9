using A;
using System;
using System.Collections.Generic;
using System.Text;

namespace SympholightCore.Http
{
    #region Template Generated Code
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class InfoPageTemplate : InfoPageTemplateBase
    {
        
        public readonly string ThirdPartyLicensesDocumentPath;
        private readonly string deviceName;

        public InfoPageTemplate(string deviceName, Torverex.Contracts.Internal.IPlatformFeatures platformFeatures)
        {
            this.deviceName = deviceName;
            ThirdPartyLicensesDocumentPath = platformFeatures.ThirdPartyLicensesDocumentPath;
        }

        /// <summary>
        /// Get the Copyright attribute of sympholight assembly
        /// </summary>
        private static string GetCopyright()
        {
            System.Reflection.Assembly assemblyInfo = System.Reflection.Assembly.GetExecutingAssembly();
            object[] attributes = (assemblyInfo.GetCustomAttributes(false));

            foreach (object item in attributes)
            {
                if (item is System.Reflection.AssemblyCopyrightAttribute)
                {
                    System.Reflection.AssemblyCopyrightAttribute temp = (System.Reflection.AssemblyCopyrightAttribute)item;
                    return temp.Copyright;
                }
            }

            return WSW.P(254927);
        }

        /// <summary>
        /// Copyright text of the executing assembly
        /// </summary>
        public readonly string Copyright = copyrightText;

        /// <summary>
        /// Get the Version of the executing assembly
        /// </summary>
        public static readonly string Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private static readonly string copyrightText = GetCopyright();
        
        public virtual string TransformText()
        {
            this.Write(WSW.P(313630));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceName));
            this.Write(WSW.P(313717));
            this.Write(this.ToStringHelper.ToStringWithCulture(Version));
            this.Write(WSW.P(313760));
            this.Write(this.ToStringHelper.ToStringWithCulture(Version));
            this.Write(WSW.P(316734));
            
            if (!string.IsNullOrEmpty(ThirdPartyLicensesDocumentPath))
            {
                this.Write(WSW.P(317570));
            }
            
            this.Write(WSW.P(254716));
            
            this.Write(this.ToStringHelper.ToStringWithCulture(Copyright));
            
            this.Write(WSW.P(317886));
            
            return this.GenerationEnvironment.ToString();
        }
        
        /// <summary>
        /// The name of the device
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
        }
    }
    
    #endregion
    #region Template Generated Code
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class InfoPageTemplateBase
    {
        
        private global::System.Text.StringBuilder generationEnvironmentField;
        
        private global::System.Collections.Generic.List<int> indentLengthsField;
        
        private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;

        private string currentIndentField = "";
        
        private bool endsWithNewline;
        
        private global::System.Collections.Generic.IDictionary<string, object> sessionField;

        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();
        /// <summary>
        /// The string builder that generation-time code is using to assemble generated output
        /// </summary>
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                if ((this.generationEnvironmentField == null))
                {
                    this.generationEnvironmentField = new System.Text.StringBuilder();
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
                if ((this.errorsField == null))
                {
                    this.errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errorsField;
            }
        }
        
        /// <summary>
        /// A list of the lengths of each indent that was added with PushIndent
        /// </summary>
        private System.Collections.Generic.List<int> IndentLengths
        {
            get
            {
                if ((this.indentLengthsField == null))
                {
                    this.indentLengthsField = new System.Collections.Generic.List<int>();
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
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend)
        {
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
            if (textToAppend.EndsWith(Environment.NewLine, System.StringComparison.CurrentCulture))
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
            textToAppend = textToAppend.Replace(Environment.NewLine, (Environment.NewLine + this.currentIndentField));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.endsWithNewline)
            {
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
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            this.Write(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args));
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
            this.currentIndentField = (this.currentIndentField + indent);
            this.IndentLengths.Add(indent.Length);
        }
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent()
        {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0))
            {
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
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
            this.IndentLengths.Clear();
            this.currentIndentField = "";
        }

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
            private IFormatProvider formatProviderField = System.Globalization.CultureInfo.InvariantCulture;
            /// <summary>
            /// Gets or sets the format provider to be used by the ToStringHelper.
            /// </summary>
            public IFormatProvider FormatProvider
            {
                get
                {
                    return this.formatProviderField;
                }
                set
                {
                    if ((value != null))
                    {
                        this.formatProviderField = value;
                    }
                }
            }
            
            public string ToStringWithCulture(object objectToConvert)
            {
                if ((objectToConvert == null))
                {
                    throw new System.ArgumentNullException(WSW.P(351664));
                }
                System.Type t = objectToConvert.GetType();
                System.Reflection.MethodInfo method = t.GetMethod(WSW.P(351695), new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                else
                {
                    return ((string)(method.Invoke(objectToConvert, new object[] {
                        this.formatProviderField})));
                }
            }
        }
    }
    
    #endregion
}
