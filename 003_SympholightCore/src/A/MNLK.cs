namespace A
{
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;

using Torverex.Contracts.Internal;

using SympholightCore.Backup;

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class TLK : NLK
{
    private bool toggleState;

    private readonly bool enabled;

    private readonly bool isMaster;

    private readonly string partnerAddress;

    private readonly string showFile;

    private string failureMessage;

    private string successMessage;

    private readonly string backupStatus;

    private readonly bool backupResetEnabled;

    private readonly bool backupGiveControlBackEnabled;

    private readonly bool isCorePlatform;

    public TLK(ISympholightConfigurationInternal configuration, IBackupManager backupManager)
    {
        this.enabled = configuration.IsBackupEnabled;
        this.isMaster = configuration.IsBackupMaster;
        this.partnerAddress = ((configuration.BackupPartnerAddress != null)
                        ? configuration.BackupPartnerAddress
                        : IPAddress.Any.ToString());
        this.showFile = ((configuration.BackupProjectFilePath != null)
                        ? configuration.BackupProjectFilePath
                        : string.Empty);
        this.backupStatus = backupManager.GetStatusString();
        this.backupResetEnabled = backupManager.Enabled && backupManager.Status == SympholightCore.Backup.BackupStatus.Error;
        this.backupGiveControlBackEnabled = backupManager.Enabled && !backupManager.IsMaster && backupManager.Status.Equals(SympholightCore.Backup.BackupStatus.Backup);
        this.isCorePlatform = backupManager.IsCorePlatform;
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

        Write(UPJ.E(179493));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(179799));
        Write(this.ToStringHelper.ToStringWithCulture(Enabled ? UPJ.E(176707) : ""));
        Write(UPJ.E(180159));
        
        if (IsCorePlattform)
        {
            Write(UPJ.E(180445));
            Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
            Write(UPJ.E(180472));
            Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
            Write(UPJ.E(180920));
        }
        else
        {
            Write(UPJ.E(180445));
            Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
            Write(UPJ.E(180472));
            Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
            Write(UPJ.E(181240));
        }
        
        Write(UPJ.E(181554));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(181585));
        Write(this.ToStringHelper.ToStringWithCulture(PartnerAddress));
        Write(UPJ.E(182061));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(182327));
        Write(this.ToStringHelper.ToStringWithCulture(IsMaster ? UPJ.E(176707) : ""));
        Write(UPJ.E(182709));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(183023));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(183989));
        Write(this.ToStringHelper.ToStringWithCulture(BackupStatus));
        Write(UPJ.E(184261));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(184320));
        Write(this.ToStringHelper.ToStringWithCulture(BackupGiveControlBackEnabled ? "" : UPJ.E(184748)));
        Write(UPJ.E(184765));
        Write(this.ToStringHelper.ToStringWithCulture(NextRowClass()));
        Write(UPJ.E(185127));
        Write(this.ToStringHelper.ToStringWithCulture(BackupResetEnabled ? "" : UPJ.E(184748)));
        Write(UPJ.E(185529));
        
        return this.GenerationEnvironment.ToString();
    }

    public bool Enabled {
        get {
            return this.enabled;
        }
    }

    public bool IsMaster {
        get {
            return this.isMaster;
        }
    }

    public string PartnerAddress {
        get {
            return this.partnerAddress;
        }
    }

    public string ShowFile {
        get {
            return this.showFile;
        }
    }

    public string FailureMessage {
        get {
            return this.failureMessage;
        }
        set {
            this.failureMessage = value;
        }
    }

    public string SuccessMessage {
        get {
            return this.successMessage;
        }
        set {
            this.successMessage = value;
        }
    }

    public string BackupStatus {
        get {
            return this.backupStatus;
        }
    }

    public bool BackupResetEnabled {
        get {
            return this.backupResetEnabled;
        }
    }

    public bool BackupGiveControlBackEnabled {
        get {
            return this.backupGiveControlBackEnabled;
        }
    }

    public bool IsCorePlattform {
        get {
            return this.isCorePlatform;
        }
    }

    public string NextRowClass()
    {
        var result = this.toggleState ? UPJ.E(179471) : UPJ.E(179464);
        this.toggleState = !this.toggleState;

        return result;
    }
}

[GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
internal class NLK
{
    private global::System.Text.StringBuilder generationEnvironment;

    private global::System.CodeDom.Compiler.CompilerErrorCollection errors;

    private global::System.Collections.Generic.List<int> indentLengths;

    private bool endsWithNewline;

    private global::System.Collections.Generic.IDictionary<string, object> session;

    private global::A.NLK.LLK toStringHelper = new global::A.NLK.LLK();

    private string currentIndent = "";

    public NLK()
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
    public LLK ToStringHelper
    {
        get
        {
            return this.toStringHelper;
        }
    }
    
    public class LLK
    {
        private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;

        public LLK()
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
