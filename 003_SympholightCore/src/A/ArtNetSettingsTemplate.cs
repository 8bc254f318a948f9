namespace A
{
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;

/// <summary>
/// Class to produce the template output
/// </summary>
[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class ArtNetSettingsTemplate : ArtNetSettingsTemplateBase
{
    private bool toggleState;

    private readonly string failureMessage;

    private readonly string successMessage;

    private readonly bool artNetEnabled;

    private readonly bool artNetSync;

    private readonly bool artNetUseOptimizedTiming;

    public ArtNetSettingsTemplate(string failureMessage, string successMessage, bool artnetEnabled, bool artNetsync, bool artnetOptimizedTiming)
    {
        this.failureMessage = failureMessage;
        this.successMessage = successMessage;
        this.artNetEnabled = artnetEnabled;
        this.artNetSync = artNetsync;
        this.artNetUseOptimizedTiming = artnetOptimizedTiming;
    }

    public virtual string TransformText()
    {
        if (!string.IsNullOrEmpty(FailureMessage))
        {
            Write(UPJ.E(175896));
            Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
            Write(UPJ.E(175941));
        }

        Write(UPJ.E(139784));
        if (!string.IsNullOrEmpty(SuccessMessage))
        {
            Write(UPJ.E(175974));
            Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
            Write(UPJ.E(175941));
        }

        Write(UPJ.E(176023));
        Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
        Write(UPJ.E(176327));
        Write(this.ToStringHelper.ToStringWithCulture(ArtNetEnabled ? UPJ.E(176707) : ""));
        Write(UPJ.E(176724));
        Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
        Write(UPJ.E(177046));
        Write(this.ToStringHelper.ToStringWithCulture(ArtNetSync ? UPJ.E(176707) : ""));
        Write(UPJ.E(177424));
        Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
        Write(UPJ.E(178020));
        Write(this.ToStringHelper.ToStringWithCulture(ArtNetUseOptimizedTiming ? UPJ.E(176707) : ""));
        Write(UPJ.E(178468));

        return this.GenerationEnvironment.ToString();
    }

    public string FailureMessage { get { return this.failureMessage; }  } 

    public string SuccessMessage { get { return this.successMessage; }  } 

    public bool ArtNetEnabled { get { return this.artNetEnabled; }  } 

    public bool ArtNetSync { get { return this.artNetSync; }  } 

    public bool ArtNetUseOptimizedTiming { get { return this.artNetUseOptimizedTiming; }  } 

    public string NextRowClass()
    {
        var result = this.toggleState ? A.UPJ.E(179471) : A.UPJ.E(179464);
        this.toggleState = !this.toggleState;
        return result;
    }
}

/// <summary>
/// Base class for this transformation
/// </summary>
[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class ArtNetSettingsTemplateBase
{
    private global::System.Text.StringBuilder generationEnvironment;

    private global::System.CodeDom.Compiler.CompilerErrorCollection errors;

    private global::System.Collections.Generic.List<int> indentLengths;

    private bool endsWithNewline;

    private global::System.Collections.Generic.IDictionary<string, object> session;

    private global::A.ArtNetSettingsTemplateBase.ToStringInstanceHelper toStringHelper = new global::A.ArtNetSettingsTemplateBase.ToStringInstanceHelper();

    private string currentIndent = "";

    public ArtNetSettingsTemplateBase()
    {
    }
    
    /// <summary>
    /// The string builder that generation-time code is using to assemble generated output
    /// </summary>
    protected System.Text.StringBuilder GenerationEnvironment
    {
        get
        {
            if ((this.generationEnvironment == null))
            {
                this.generationEnvironment = new System.Text.StringBuilder();
            }
            return this.generationEnvironment;
        }
        set
        {
            this.generationEnvironment = value;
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
    
    private System.Collections.Generic.List<int> IndentLengths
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
    /// The current indent level of the generation-time code
    /// </summary>
    public string CurrentIndent
    {
        get
        {
            return this.currentIndent;
        }
    }
    
    /// <summary>
    /// A dictionary of arbitrary values generation-time code can use to pass data around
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
    public void Write(string format, params object[] textToAppend)
    {
        this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, textToAppend));
    }
    
    /// <summary>
    /// Write formatted text directly into the generated output
    /// </summary>
    public void WriteLine(string format, params object[] textToAppend)
    {
        this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, textToAppend));
    }
    
    /// <summary>
    /// Raise an error
    /// </summary>
    public void Error(string message)
    {
        global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
        error.ErrorText = message;
        this.Errors.Add(error);
    }
    
    /// <summary>
    /// Raise a warning
    /// </summary>
    public void Warning(string message)
    {
        global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
        error.ErrorText = message;
        error.IsWarning = true;
        this.Errors.Add(error);
    }
    
    /// <summary>
    /// Increase the indent level
    /// </summary>
    public void PushIndent(string indent)
    {
        if ((indent == null))
        {
            throw new global::System.ArgumentNullException(UPJ.E(179480));
        }
        this.currentIndent = (this.currentIndent + indent);
        this.IndentLengths.Add(indent.Length);
    }
    
    /// <summary>
    /// Remove the last indent that was added
    /// </summary>
    public string PopIndent()
    {
        string lastIndent = "";
        if ((this.IndentLengths.Count > 0))
        {
            int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
            this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
            if ((indentLength > 0))
            {
                lastIndent = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
                this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
            }
        }
        return lastIndent;
    }
    
    /// <summary>
    /// Clear the indent
    /// </summary>
    public void ClearIndent()
    {
        this.IndentLengths.Clear();
        this.currentIndent = "";
    }
    
    /// <summary>
    /// Utility class to produce culture-oriented representation of an object as a string.
    /// </summary>
    public ToStringInstanceHelper ToStringHelper
    {
        get
        {
            return this.toStringHelper;
        }
    }
    
    public class ToStringInstanceHelper
    {
        private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;

        public ToStringInstanceHelper()
        {
        }

        public System.IFormatProvider FormatProvider
        {
            get
            {
                return this.formatProvider;
            }
            set
            {
                if ((value != null))
                {
                    this.formatProvider = value;
                }
            }
        }
        
        public string ToStringWithCulture(object value)
        {
            if ((value == null))
            {
                throw new System.ArgumentNullException(UPJ.E(351664));
            }
            System.Type type = value.GetType();
            System.Reflection.MethodInfo method = type.GetMethod(UPJ.E(351695), new System.Type[] {
                        typeof(System.IFormatProvider)});
            if ((method == null))
            {
                return value.ToString();
            }
            else
            {
                return ((string)(method.Invoke(value, new object[] {
                            this.formatProvider})));
            }
        }
    }
}
}
