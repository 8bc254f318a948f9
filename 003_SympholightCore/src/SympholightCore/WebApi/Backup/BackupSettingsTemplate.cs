/*
 * Renders the backup settings panel as HTML: optional failure and success banners, then rows for
 * the enabled state, project file, partner address, master role, current status with a
 * give-control-back button, and a reset button. The constructor takes a one-time snapshot of the
 * configuration and the backup manager into read-only properties. The caller may then set
 * FailureMessage and SuccessMessage before calling TransformText, which writes everything into the
 * GenerationEnvironment buffer through Write and ToStringHelper. NextRowEvenOdd supplies
 * alternating "oddrow" and "evenrow" classes in a fixed order of calls.
 */
#pragma warning disable 1591

namespace SympholightCore.WebApi.Backup
{
    using System;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "BackupSettingsTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupSettingsTemplate : BackupSettingsTemplateBase
    {
#line hidden
#line 10 "BackupSettingsTemplate.tt"

/// <summary>
/// Starts false, so the first NextRowEvenOdd call returns "oddrow". TransformText calls it eight
/// times: Enabled odd, Primary Project File even, Backup Project File odd, Master even, State row
/// odd, status cell even, button cell odd, Reset row even.
/// </summary>
private bool _isEvenRow; 

#line default
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            
            #line 13 "BackupSettingsTemplate.tt"

            
            // The caller sets this after construction; null or empty skips the banner. When both
            // messages are set, the failure banner is written before the success banner.
            if (!string.IsNullOrEmpty(FailureMessage))
            {
                
            #line default
            #line hidden
            
            #line 14 "BackupSettingsTemplate.tt"
this.Write("<div id=\"failureMsg\" class=\"failureMsg\">");
            
            #line default
            #line hidden
            
            #line 15 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
            
            #line default
            #line hidden
            
            #line 16 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n");
            
            #line default
            #line hidden
            
            #line 17 "BackupSettingsTemplate.tt"

            }
            
            #line default
            #line hidden
            
            #line 18 "BackupSettingsTemplate.tt"
// A blank line is always written between the two banner slots, whether or not either banner
// appears.
this.Write("\r\n");
            
            #line default
            #line hidden
            
            #line 19 "BackupSettingsTemplate.tt"

            
            // Same rule as the failure banner: null or empty writes nothing.
            if (!string.IsNullOrEmpty(SuccessMessage))
            {
                
            #line default
            #line hidden
            
            #line 20 "BackupSettingsTemplate.tt"
this.Write("<div id=\"successMsg\" class=\"successMsg\">");
            
            #line default
            #line hidden
            
            #line 21 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
            
            #line default
            #line hidden
            
            #line 22 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n");
            
            #line default
            #line hidden
            
            #line 23 "BackupSettingsTemplate.tt"

            }
            
            #line default
            #line hidden
            
            #line 24 "BackupSettingsTemplate.tt"
// Opens the settings box. The closing tags for these divs are written only at the end of
// TransformText, so any new row must go between them.
this.Write("\r\n<div id=\"backup\" class=\"settingsBox\">\r\n    <div class=\"header\">Backup</div>\r\n    <div" +
        " class=\"container\">\r\n        <div class=\"rowContainer\">\r\n            <div class=\"left" +
        "Column\">\r\n                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 30 "BackupSettingsTemplate.tt"
            // First stripe call; on a fresh instance the Enabled row gets "oddrow".
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 30 "BackupSettingsTemplate.tt"
this.Write("\" id=\"backupEnabled\">\r\n                    <div class=\"left\">Enabled</div>\r\n            " +
        "        <div class=\"right\">");
            
            #line default
            #line hidden
            
            #line 32 "BackupSettingsTemplate.tt"
            // A disabled backup renders an empty cell rather than "false". ToStringWithCulture
            // turns "" into "", and Write ignores empty text.
            this.Write(this.ToStringHelper.ToStringWithCulture(Enabled ? "true" : ""));
            
            #line default
            #line hidden
            
            #line 32 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                </div>\r\n");
            
            #line default
            #line hidden
            
            #line 34 "BackupSettingsTemplate.tt"
 // Either branch writes the Primary Project File row with ShowFile and takes one stripe value, so
 // later rows get the same stripe classes on either platform.
 if (IsCorePlattform) { 
            
            #line default
            #line hidden
            
            #line 35 "BackupSettingsTemplate.tt"
this.Write("                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 35 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 35 "BackupSettingsTemplate.tt"
this.Write("\">\r\n                    <div class=\"left\">Primary Project File</div>\r\n                    <" +
        "div id=\"showFile\" class=\"right\">");
            
            #line default
            #line hidden
            
            #line 37 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
            
            #line default
            #line hidden
            
            #line 37 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                </div>\r\n");
            
            #line default
            #line hidden
            
            #line 38 "BackupSettingsTemplate.tt"
} else { 
            
            #line default
            #line hidden
            
            #line 39 "BackupSettingsTemplate.tt"
this.Write("                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 39 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 39 "BackupSettingsTemplate.tt"
this.Write("\">\r\n                    <div class=\"left\">Primary Project File</div>\r\n                    <" +
        "div id=\"showFile\" class=\"right\">");
            
            #line default
            #line hidden
            
            #line 40 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
            
            #line default
            #line hidden
            
            #line 40 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                </div>\r\n");
            
            #line default
            #line hidden
            
            #line 41 "BackupSettingsTemplate.tt"
}
            
            #line default
            #line hidden
            
            #line 42 "BackupSettingsTemplate.tt"
this.Write("                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 42 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 42 "BackupSettingsTemplate.tt"
this.Write("\">\r\n                    <div class=\"left\">Backup Project File</div>\r\n              " +
        "      <div id=\"partnerAddress\" class=\"right\">");
            
            #line default
            #line hidden
            
            #line 44 "BackupSettingsTemplate.tt"
            // Shows PartnerAddress, which the constructor never leaves null.
            this.Write(this.ToStringHelper.ToStringWithCulture(PartnerAddress));
            
            #line default
            #line hidden
            
            #line 44 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                </div>\r\n                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 46 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 46 "BackupSettingsTemplate.tt"
this.Write("\">\r\n                    <div class=\"left\">Master</div>\r\n                    <div" +
        " class=\"right\">");
            
            #line default
            #line hidden
            
            #line 48 "BackupSettingsTemplate.tt"
            // Uses the same true-or-empty rendering as Enabled.
            this.Write(this.ToStringHelper.ToStringWithCulture(IsMaster ? "true" : ""));
            
            #line default
            #line hidden
            
            #line 48 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                </div>\r\n                <div class=\"row ");
            
            #line default
            #line hidden
            
            #line 50 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 50 "BackupSettingsTemplate.tt"
this.Write("\" id=\"backupState\">\r\n                    <div class=\"left\">State</div>\r\n            " +
        "        <div class=\"right ");
            
            #line default
            #line hidden
            
            #line 52 "BackupSettingsTemplate.tt"
            // The status cell and the button cell each take a stripe value of their own, in
            // addition to the State row's, so the Reset row ends up with "evenrow".
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 52 "BackupSettingsTemplate.tt"
this.Write("\" id=\"backupStatus\">");
            
            #line default
            #line hidden
            
            #line 52 "BackupSettingsTemplate.tt"
            // BackupStatus is the manager's GetStatusString text, captured at construction. It
            // must be non-null, or ToStringWithCulture throws.
            this.Write(this.ToStringHelper.ToStringWithCulture(BackupStatus));
            
            #line default
            #line hidden
            
            #line 52 "BackupSettingsTemplate.tt"
this.Write("</div>\r\n                    <div class=\"right ");
            
            #line default
            #line hidden
            
            #line 53 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 53 "BackupSettingsTemplate.tt"
this.Write("\"><button id=\"backupGiveControlBack\" onclick=\"giveControlBack()\" class=\"btn ");
            
            #line default
            #line hidden
            
            #line 53 "BackupSettingsTemplate.tt"
            // Adds class "disabled" unless the give-control-back condition computed in the
            // constructor holds. Only the CSS class changes; the onclick handler is written in
            // both cases.
            this.Write(this.ToStringHelper.ToStringWithCulture(BackupGiveControlBackEnabled ? "" : "disabled"));
            
            #line default
            #line hidden
            
            #line 53 "BackupSettingsTemplate.tt"
this.Write("\">GiveControlBack</button></div>\r\n                </div>\r\n                <div class" +
        "=\"row ");
            
            #line default
            #line hidden
            
            #line 55 "BackupSettingsTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 55 "BackupSettingsTemplate.tt"
this.Write("\" id=\"backupReset\">\r\n                    <div class=\"left\">Reset</div>\r\n            " +
        "        <div class=\"right\"><button onclick=\"backupReset()\" class=\"btn ");
            
            #line default
            #line hidden
            
            #line 57 "BackupSettingsTemplate.tt"
            // Same pattern for Reset: the button gets "disabled" unless the backup is enabled and
            // in the Error state.
            this.Write(this.ToStringHelper.ToStringWithCulture(BackupResetEnabled ? "" : "disabled"));
            
            #line default
            #line hidden
            
            #line 57 "BackupSettingsTemplate.tt"
this.Write("\">Reset</button></div>\r\n                </div>\r\n            </div>\r\n        </" +
        "div>\r\n    </div>\r\n</div>\r\n");
            // Returns the accumulated buffer. A second call on the same instance appends another
            // copy and keeps advancing the stripe flag.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 62 "BackupSettingsTemplate.tt"
        /* Some helper variables and methods */

/// <summary>
/// Returns "oddrow" and "evenrow" alternately, starting with "oddrow".
/// </summary>
/// <returns></returns>
public string NextRowEvenOdd()	
{
	// The flag persists across calls and renders, so the value returned depends only on how many
	// earlier calls this instance has made.
	string result = _isEvenRow ? "evenrow" : "oddrow";
	_isEvenRow = !_isEvenRow;
	return result;
}
        
        #line default
        #line hidden
        
        #line 82 "BackupSettingsTemplate.tt"
 public bool Enabled { get; } 
        
        #line default
        #line hidden
        
        #line 83 "BackupSettingsTemplate.tt"
 public bool IsMaster { get; } 
        
        #line default
        #line hidden
        
        #line 84 "BackupSettingsTemplate.tt"
 public string PartnerAddress { get; } 
        
        #line default
        #line hidden
        
        #line 85 "BackupSettingsTemplate.tt"
 public string ShowFile { get; } 
        
        #line default
        #line hidden
        
        #line 86 "BackupSettingsTemplate.tt"
 /// <summary>
 /// FailureMessage and SuccessMessage are the only settable properties, so they can be assigned
 /// between the constructor and TransformText. All other values stay as the constructor captured
 /// them.
 /// </summary>
 public string FailureMessage { get; set; } 
        
        #line default
        #line hidden
        
        #line 87 "BackupSettingsTemplate.tt"
 public string SuccessMessage { get; set; } 
        
        #line default
        #line hidden
        
        #line 88 "BackupSettingsTemplate.tt"
 public string BackupStatus { get; } 
        
        #line default
        #line hidden
        
        #line 89 "BackupSettingsTemplate.tt"
 public bool BackupResetEnabled { get; } 
        
        #line default
        #line hidden
        
        #line 90 "BackupSettingsTemplate.tt"
 public bool BackupGiveControlBackEnabled { get; } 
        
        #line default
        #line hidden
        
        #line 91 "BackupSettingsTemplate.tt"
 public bool IsCorePlattform { get; } 
        
        #line default
        #line hidden
        
        #line 93 "BackupSettingsTemplate.tt"

/// <summary>
/// Reads every displayed value once, so later changes to the configuration or the manager do not
/// show up in this instance. Both arguments must be non-null, because each is dereferenced right
/// away.
/// </summary>
public BackupSettingsTemplate(Torverex.Contracts.Internal.ISympholightConfigurationInternal configuration, SympholightCore.Backup.IBackupManager backupManager)
    {
        Enabled = configuration.IsBackupEnabled;
        IsMaster = configuration.IsBackupMaster;
        PartnerAddress = configuration.BackupPartnerAddress != null ? configuration.BackupPartnerAddress : System.Net.IPAddress.Any.ToString();
        // A null project path becomes an empty string, which renders as an empty cell instead of
        // making ToStringWithCulture throw.
        ShowFile = configuration.BackupProjectFilePath != null ? configuration.BackupProjectFilePath : string.Empty;
        BackupStatus = backupManager.GetStatusString();
        // Reset is offered only when the manager is enabled and its Status is Error. For example,
        // an enabled manager in Backup status leaves the button disabled.
        BackupResetEnabled = backupManager.Enabled && backupManager.Status == SympholightCore.Backup.BackupStatus.Error;
        // Give-control-back requires all three conditions: enabled, not master, and status Backup.
        // A master in Backup status, or a non-master in Error status, gets a disabled button.
        BackupGiveControlBackEnabled = backupManager.Enabled && !backupManager.IsMaster && backupManager.Status.Equals(SympholightCore.Backup.BackupStatus.Backup);
        // Decides which Primary Project File branch TransformText takes.
        IsCorePlattform = backupManager.IsCorePlatform;
    }

#line default
#line hidden
    }
    #region Base class
    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupSettingsTemplateBase
    {
        #region Fields
        /// <summary>
        /// Output buffer shared by every Write. GenerationEnvironment creates it on first use, and
        /// TransformText turns it into the result string.
        /// </summary>
        private global::System.Text.StringBuilder _generationEnvironmentField;

        /// <summary>
        /// Backing list for Errors; Error and Warning fill it, and rendering does not touch it
        /// otherwise.
        /// </summary>
        private global::System.CodeDom.Compiler.CompilerErrorCollection _errorsField;

        /// <summary>
        /// One length per PushIndent, in push order; PopIndent consumes them from the end.
        /// </summary>
        private global::System.Collections.Generic.List<int> _indentLengthsField;

        /// <summary>
        /// Current combined indent. It stays empty unless PushIndent is called, and TransformText
        /// does not call it.
        /// </summary>
        private string _currentIndentField = "";

        /// <summary>
        /// Tracks whether the output currently ends at a line break. The indent is then added at
        /// the start of the next written text rather than right after the break.
        /// </summary>
        private bool _endsWithNewline;

        private global::System.Collections.Generic.IDictionary<string, object> _sessionField;

        /// <summary>
        /// Shared formatter for every value the template writes.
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
                if ((this._generationEnvironmentField == null))
                {
                    // Created on first access, so reading GenerationEnvironment never returns
                    // null.
                    this._generationEnvironmentField = new global::System.Text.StringBuilder();
                }
                return this._generationEnvironmentField;
            }
            set
            {
                // Replacing the builder redirects all later writes; earlier text stays in the old
                // builder.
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
                    // Errors is created on demand, so callers can add to it without a null check.
                    this._errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this._errorsField;
            }
        }
        /// <summary>
        /// Lazily created stack behind PushIndent, PopIndent and ClearIndent.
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
                // Read-only view of the combined indent; only PushIndent, PopIndent and
                // ClearIndent change it.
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
                // There is no default; this returns null until a caller assigns a dictionary.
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
            // Skips null and "" before any state changes, so an empty value such as an unset flag
            // renders nothing.
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this._endsWithNewline))
            {
                // Added once, at the start of the buffer or after a line break, before the new
                // text.
                this.GenerationEnvironment.Append(this._currentIndentField);
                this._endsWithNewline = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                // Set before the text is appended, because the indent handling below relies on it.
                this._endsWithNewline = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this._currentIndentField.Length == 0))
            {
                // With an empty indent, the text is appended as is.
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this._currentIndentField));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this._endsWithNewline)
            {
                // Trimming exactly the indent's length removes only the indent added after the
                // final newline. For example, with indent "\t" and text "x" + NewLine, the buffer
                // gets "x" + NewLine, and the tab comes with the next Write.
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
            // Write handles the indent and the text, and the explicit AppendLine then ends the
            // line. The flag makes the next Write indent its first character.
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this._endsWithNewline = true;
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            // Uses CurrentCulture for the format arguments, so the output can differ from
            // ToStringWithCulture's invariant formatting. A malformed format string throws
            // FormatException from string.Format.
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            // Formats the text, then takes the WriteLine path above.
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        /// <summary>
        /// Raise an error
        /// </summary>
        public void Error(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            // Adds an error entry without interrupting TransformText.
            this.Errors.Add(error);
        }
        /// <summary>
        /// Raise a warning
        /// </summary>
        public void Warning(string message)
        {
            System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            // Marks the entry as a warning, which is the only difference from Error.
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
                // Throws for null. "" is allowed and adds a zero entry to the stack.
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
            // Default result when there is nothing to pop.
            string returnValue = "";
            if ((this._indentLengths.Count > 0))
            {
                int indentLength = this._indentLengths[(this._indentLengths.Count - 1)];
                this._indentLengths.RemoveAt((this._indentLengths.Count - 1));
                if ((indentLength > 0))
                {
                    // Example: with an indent of four spaces built from two pushes of two spaces
                    // each, popping returns the last two spaces and leaves two.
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
            // Resets the length stack and the indent string together so the two stay consistent.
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
            /// <summary>
            /// Defaults to the invariant culture, so a value's text does not depend on the server's
            /// locale.
            /// </summary>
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
                    // A null assignment is ignored and the previous provider is kept.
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
                    // A null value throws ArgumentNullException. Because of the constructor's
                    // fallbacks, PartnerAddress and ShowFile never reach this check as null.
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type type = objectToConvert.GetType();
                // Reflection finds a public ToString(IFormatProvider) when the runtime type
                // declares one; for a string, that returns the string itself.
                System.Reflection.MethodInfo method = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    // Types without that overload fall back to plain ToString().
                    return global::System.Net.WebUtility.HtmlEncode(objectToConvert.ToString());
                }
                else
                {
                    // The result is HTML-encoded; for example, a path "a&b" is written as
                    // "a&amp;b".
                    return global::System.Net.WebUtility.HtmlEncode((string)(method.Invoke(objectToConvert, new object[] {
                                this._formatProviderField })));
                }
            }
        }
        #endregion
    }
    #endregion
}
