namespace A
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System;
    
    
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class DisplayRestModuleBase
    {
        private StringBuilder generationEnvironmentField;

        private CompilerErrorCollection errorsField;

        private List<int> indentLengthsField;

        private bool endsWithNewline;

        private IDictionary<string, object> sessionField;

        private string currentIndentField = "";

        private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            get
            {
                if (this.generationEnvironmentField == null)
                {
                    this.generationEnvironmentField = new StringBuilder();
                }
                return this.generationEnvironmentField;
            }
            set
            {
                this.generationEnvironmentField = value;
            }
        }

        public CompilerErrorCollection Errors
        {
            get
            {
                if (this.errorsField == null)
                {
                    this.errorsField = new CompilerErrorCollection();
                }
                return this.errorsField;
            }
        }

        private List<int> IndentLengths
        {
            get
            {
                if (this.indentLengthsField == null)
                {
                    this.indentLengthsField = new List<int>();
                }
                return this.indentLengthsField;
            }
        }

        public string CurrentIndent
        {
            get
            {
                return this.currentIndentField;
            }
        }

        public virtual IDictionary<string, object> Session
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

        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this.toStringHelperField;
            }
        }

        public void Write(string textToAppend)
        {
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            if (this.GenerationEnvironment.Length == 0 || this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(this.currentIndentField);
                this.endsWithNewline = false;
            }
            if (textToAppend.EndsWith(Environment.NewLine, StringComparison.CurrentCulture))
            {
                this.endsWithNewline = true;
            }
            if (this.currentIndentField.Length == 0)
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            string indented = textToAppend.Replace(Environment.NewLine, Environment.NewLine + this.currentIndentField);
            if (this.endsWithNewline)
            {
                this.GenerationEnvironment.Append(indented, 0, indented.Length - this.currentIndentField.Length);
            }
            else
            {
                this.GenerationEnvironment.Append(indented);
            }
        }

        public void WriteLine(string textToAppend)
        {
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.endsWithNewline = true;
        }

        public void Write(string format, params object[] args)
        {
            this.Write(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public void Error(string message)
        {
            CompilerError error = new CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }

        public void Warning(string message)
        {
            CompilerError warning = new CompilerError();
            warning.ErrorText = message;
            warning.IsWarning = true;
            this.Errors.Add(warning);
        }

        public void PushIndent(string indent)
        {
            if (indent == null)
            {
                throw new ArgumentNullException(EHC.H(184073));
            }
            this.currentIndentField = this.currentIndentField + indent;
            this.IndentLengths.Add(indent.Length);
        }

        public string PopIndent()
        {
            string removed = "";
            int count = this.IndentLengths.Count;
            if (count > 0)
            {
                int length = this.IndentLengths[count - 1];
                this.IndentLengths.RemoveAt(count - 1);
                if (length > 0)
                {
                    removed = this.currentIndentField.Substring(this.currentIndentField.Length - length);
                    this.currentIndentField = this.currentIndentField.Remove(this.currentIndentField.Length - length);
                }
            }
            return removed;
        }

        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            this.currentIndentField = "";
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProviderField = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get
                {
                    return this.formatProviderField;
                }
                set
                {
                    if (value != null)
                    {
                        this.formatProviderField = value;
                    }
                }
            }

            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(EHC.H(337938));
                }
                MethodInfo toStringMethod = objectToConvert.GetType().GetMethod(EHC.H(337969), new Type[] { typeof(IFormatProvider) });
                if (toStringMethod == null)
                {
                    return objectToConvert.ToString();
                }
                return (string)toStringMethod.Invoke(objectToConvert, new object[] { this.formatProviderField });
            }
        }
    }
}
