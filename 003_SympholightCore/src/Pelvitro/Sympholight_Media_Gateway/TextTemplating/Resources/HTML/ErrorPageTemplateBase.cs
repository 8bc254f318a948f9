namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class ErrorPageTemplateBase
{
    private System.Text.StringBuilder generationEnvironmentField;

    private global::System.CodeDom.Compiler.CompilerErrorCollection errorsField;

    private global::System.Collections.Generic.List<int> indentLengthsField;

    private string currentIndentField = "";

    private bool endsWithNewline;

    private IDictionary<string, object> sessionField;
    private ToStringInstanceHelper toStringHelperField = new ToStringInstanceHelper();

    protected global::System.Text.StringBuilder GenerationEnvironment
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

    public global::System.CodeDom.Compiler.CompilerErrorCollection Errors
    {
        get
        {
            if ((this.errorsField == null))
            {
                this.errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
            }
            return this.errorsField;
        }
    }

    private global::System.Collections.Generic.List<int> indentLengths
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

    public string CurrentIndent
    {
        get
        {
            return this.currentIndentField;
        }
    }

    public virtual global::System.Collections.Generic.IDictionary<string, object> Session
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
        // This is an optimization. If the current indent is "", then we don"t have to do any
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
            throw new global::System.ArgumentNullException("indent");
        }
        this.currentIndentField = (this.currentIndentField + indent);
        this.indentLengths.Add(indent.Length);
    }

    public string PopIndent()
    {
        string lastIndent = "";
        if ((this.indentLengths.Count > 0))
        {
            int lastPos = (this.indentLengths.Count - 1);
            lastIndent = this.currentIndentField.Substring((this.currentIndentField.Length - this.indentLengths[lastPos]));
            this.currentIndentField = this.currentIndentField.Remove((this.currentIndentField.Length - this.indentLengths[lastPos]));
            this.indentLengths.RemoveAt(lastPos);
        }
        return lastIndent;
    }

    public void ClearIndent()
    {
        this.indentLengths.Clear();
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
            if ((objectToConvert == null))
            {
                throw new global::System.ArgumentNullException("objectToConvert");
            }
            global::System.Type t = objectToConvert.GetType();
            MethodInfo method = t.GetMethod("ToString", new global::System.Type[] {
                        typeof(IFormatProvider)});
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
