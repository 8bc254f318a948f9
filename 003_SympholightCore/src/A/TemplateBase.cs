using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace A
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class TemplateBase
    {
        private global::System.Text.StringBuilder generationEnvironmentField;

        private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;

        private global::System.Collections.Generic.List<int> indentLengthsField;

        private bool endsWithNewline;

        private global::System.Collections.Generic.IDictionary<string, object> sessionField;

        private string currentIndentField = "";

        private ToStringInstanceHelper toStringHelperField = new global::A.TemplateBase.ToStringInstanceHelper();

        #pragma warning disable 1591
        protected System.Text.StringBuilder GenerationEnvironment
        {
            get
            {
                if (this.generationEnvironmentField == null)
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

        public System.CodeDom.Compiler.CompilerErrorCollection Errors
        {
            get
            {
                if (this.errorsField == null)
                {
                    this.errorsField = new System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errorsField;
            }
        }

        private System.Collections.Generic.List<int> IndentLengths
        {
            get
            {
                if (this.indentLengthsField == null)
                {
                    this.indentLengthsField = new System.Collections.Generic.List<int>();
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

        public void Write(string textToAppend)
        {
            if ((string.IsNullOrEmpty(textToAppend) == true))
            {
                return;
            }
            if ((this.GenerationEnvironment.Length == 0 || this.endsWithNewline == true))
            {
                this.GenerationEnvironment.Append(this.currentIndentField);
                this.endsWithNewline = false;
            }
            if ((textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture) == true))
            {
                this.endsWithNewline = true;
            }
            if ((this.currentIndentField.Length == 0))
            {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndentField));
            if ((this.endsWithNewline == true))
            {
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndentField.Length));
            }
            else
            {
                this.GenerationEnvironment.Append(textToAppend);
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
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }

        public void Error(string message)
        {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }

        public void Warning(string message)
        {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }

        public void PushIndent(string indent)
        {
            if ((indent == null))
            {
                throw new global::System.ArgumentNullException(UPJ.E(179480));
            }
            this.currentIndentField = (this.currentIndentField + indent);
            this.IndentLengths.Add(indent.Length);
        }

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

        public void ClearIndent()
        {
            this.IndentLengths.Clear();
            this.currentIndentField = "";
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get
            {
                return this.toStringHelperField;
            }
        }

        public class ToStringInstanceHelper
        {
            private global::System.IFormatProvider formatProviderField = global::System.Globalization.CultureInfo.InvariantCulture;

            public global::System.IFormatProvider FormatProvider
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
                    throw new global::System.ArgumentNullException(UPJ.E(351664));
                }
                global::System.Type type = objectToConvert.GetType();
                global::System.Reflection.MethodInfo method = type.GetMethod(UPJ.E(351695), new global::System.Type[] {
                                typeof(global::System.IFormatProvider)});
                if ((method == null))
                {
                    return objectToConvert.ToString();
                }
                return ((string)(method.Invoke(objectToConvert, new object[] {
                                    this.formatProviderField})));
            }
        }
        #pragma warning restore 1591
    }
}
