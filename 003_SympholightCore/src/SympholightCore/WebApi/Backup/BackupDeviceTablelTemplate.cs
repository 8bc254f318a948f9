/*
 * Renders an HTML table of devices, one row per entry in Devices, with an optional success banner
 * above it. Callers fill Devices with DeviceBackupInfo records and then call TransformText.
 * TransformText writes fixed markup and each device's values through Write, which appends to the
 * shared GenerationEnvironment buffer, and through ToStringHelper, which formats each value with
 * the invariant culture and HTML-encodes it. NextRowEvenOdd flips a per-instance flag so the rows
 * alternate between "evenrow" and "oddrow". For each device, the version, temperature and
 * identifier cells and the element icons appear or not depending on nullable strings and flags.
 */
#pragma warning disable 1591

namespace SympholightCore.WebApi.Backup
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "BackupDeviceTablelTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupDeviceTablelTemplate : BackupDeviceTablelTemplateBase
    {
#line hidden
#line 11 "BackupDeviceTablelTemplate.tt"

/// <summary>
/// The caller fills this list before TransformText runs. The field is readonly, but the list itself
/// can still change, so entries are added with Devices.Add. Rows appear in list order.
/// </summary>
public readonly List<DeviceBackupInfo> Devices = new List<DeviceBackupInfo>();

private readonly string _successMessage;

/// <summary>
/// A null or empty successMessage suppresses the success banner; any other text is shown above the
/// table.
/// </summary>
public BackupDeviceTablelTemplate(string successMessage = null)
{
    this._successMessage = successMessage;
}

/// <summary>
/// Starts true, so the first device row gets "evenrow", the second "oddrow", and so on. The flag
/// lives on the instance and TransformText does not reset it.
/// </summary>
private bool _isEvenRow = true;

#line default
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            
            #line 24 "BackupDeviceTablelTemplate.tt"

            
            // IsNullOrEmpty covers both the default null and an empty string, so neither produces
            // an empty banner div.
            if (!string.IsNullOrEmpty(SuccessMessage))
            {
                
            #line default
            #line hidden
            
            #line 25 "BackupDeviceTablelTemplate.tt"
this.Write("<div class=\"successMsg\">");
            
            #line default
            #line hidden
            
            #line 26 "BackupDeviceTablelTemplate.tt"
            // ToStringWithCulture HTML-encodes the message, so a message such as "a<b" is written
            // as "a&lt;b" and shows as text rather than markup.
            this.Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
            
            #line default
            #line hidden
            
            #line 27 "BackupDeviceTablelTemplate.tt"
this.Write("</div>\r\n");
            
            #line default
            #line hidden
            
            #line 28 "BackupDeviceTablelTemplate.tt"

            }
            
            #line default
            #line hidden
            
            #line 29 "BackupDeviceTablelTemplate.tt"
// The header defines seven columns. Each device row below writes exactly seven cells (status,
// name, type, version, temperature, IP and connected-to), including the empty-cell fallbacks, so
// the columns stay aligned.
this.Write("\r\n<table class=\"datatable\">\r\n    <thead>\r\n        <tr>\r\n            <th>Status</t" +
        "h>\r\n            <th>Name</th>\r\n            <th>Device Type</th>\r\n            <th>" +
        "Version</th>\r\n            <th>Temperature °C</th>\r\n            <th>IP</th>\r\n      " +
        "      <th>Connected to</th>\r\n        </tr>\r\n    </thead>\r\n    <tbody>\r\n");
            
            #line default
            #line hidden
            
            #line 42 "BackupDeviceTablelTemplate.tt"
            // With an empty Devices list, the output is the banner if one is set, the header and
            // an empty tbody.
            foreach(var device in Devices)
            {
            
            #line default
            #line hidden
            
            #line 43 "BackupDeviceTablelTemplate.tt"
this.Write("            <tr class=\"");
            
            #line default
            #line hidden
            
            #line 43 "BackupDeviceTablelTemplate.tt"
            // Each device row takes one stripe value. An extra NextRowEvenOdd call anywhere in the
            // loop would shift the alternation of every later row.
            this.Write(this.ToStringHelper.ToStringWithCulture(NextRowEvenOdd()));
            
            #line default
            #line hidden
            
            #line 43 "BackupDeviceTablelTemplate.tt"
this.Write("\">\r\n                <td><div class=\"statusDeviceTable ");
            
            #line default
            #line hidden
            
            #line 44 "BackupDeviceTablelTemplate.tt"
            // StatusColor is added to the div's class list after "statusDeviceTable", so it must
            // be a non-null CSS class name. A null value makes ToStringWithCulture throw
            // ArgumentNullException, which aborts the whole render.
            this.Write(this.ToStringHelper.ToStringWithCulture(device.StatusColor));
            
            #line default
            #line hidden
            
            #line 44 "BackupDeviceTablelTemplate.tt"
this.Write("\"></div></td>\r\n                <td class=\"ellipsisColumn\"><p>");
            
            #line default
            #line hidden
            
            #line 45 "BackupDeviceTablelTemplate.tt"
            // Name, DeviceType, Ip and ConnectedTo are written without null checks, so each must
            // be non-null. Each is wrapped in a p element inside an "ellipsisColumn" cell.
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Name));
            
            #line default
            #line hidden
            
            #line 45 "BackupDeviceTablelTemplate.tt"
this.Write("</p></td>\r\n                <td class=\"ellipsisColumn\"><p>");
            
            #line default
            #line hidden
            
            #line 46 "BackupDeviceTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(device.DeviceType));
            
            #line default
            #line hidden
            
            #line 46 "BackupDeviceTablelTemplate.tt"
this.Write("</p>");
            
            #line default
            #line hidden
            
            #line 46 "BackupDeviceTablelTemplate.tt"
 // A critical update adds a red circle after the device type text, inside the same cell. The same
 // flag later highlights the version cell.
 if (device.IsCriticalUpdateAvailable) { 
            
            #line default
            #line hidden
            
            #line 47 "BackupDeviceTablelTemplate.tt"
this.Write("<div class=\"circleFilledRed\"></div>");
            
            #line default
            #line hidden
            
            #line 47 "BackupDeviceTablelTemplate.tt"
}
            
            #line default
            #line hidden
            
            #line 47 "BackupDeviceTablelTemplate.tt"
this.Write("</td>\r\n");
            
            #line default
            #line hidden
            
            #line 48 "BackupDeviceTablelTemplate.tt"
 // With a null Version, an empty cell is rendered in its place.
 if (device.Version != null) { 
            
            #line default
            #line hidden
            
            #line 49 "BackupDeviceTablelTemplate.tt"
this.Write("                <td class=\"");
            
            #line default
            #line hidden
            
            #line 49 "BackupDeviceTablelTemplate.tt"
            // The version cell gets class "highlight" only when a critical update is available;
            // otherwise its class attribute is empty.
            this.Write(this.ToStringHelper.ToStringWithCulture(device.IsCriticalUpdateAvailable ? "highlight" : ""));
            
            #line default
            #line hidden
            
            #line 49 "BackupDeviceTablelTemplate.tt"
this.Write("\">");
            
            #line default
            #line hidden
            
            #line 49 "BackupDeviceTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Version));
            
            #line default
            #line hidden
            
            #line 49 "BackupDeviceTablelTemplate.tt"
this.Write("</td>\r\n");
            
            #line default
            #line hidden
            
            #line 50 "BackupDeviceTablelTemplate.tt"
 } else { this.Write("                <td></td>\r\n"); } 
            
            #line default
            #line hidden
            
            #line 50 "BackupDeviceTablelTemplate.tt"
this.Write("                ");
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
 // With a null Temperature, an empty cell is rendered in its place.
 if (device.Temperature != null) { 
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
this.Write("<td class=\"");
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
            // The highlight effectively depends only on TemperatureRangeError, because this branch
            // runs only when Temperature is non-null.
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Temperature != null  && device.TemperatureRangeError ? "highlight" : ""));
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
this.Write("\">");
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
            // Temperature is a preformatted string and is written as given; the header supplies
            // the °C unit.
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Temperature));
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
this.Write("</td>\r\n");
            
            #line default
            #line hidden
            
            #line 51 "BackupDeviceTablelTemplate.tt"
 } else { this.Write("<td></td>\r\n"); } 
            
            #line default
            #line hidden
            
            #line 52 "BackupDeviceTablelTemplate.tt"
this.Write("                <td class=\"ellipsisColumn\"><p>");
            
            #line default
            #line hidden
            
            #line 52 "BackupDeviceTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Ip));
            
            #line default
            #line hidden
            
            #line 52 "BackupDeviceTablelTemplate.tt"
this.Write("</p></td>\r\n                <td class=\"ellipsisColumn\"><p>");
            
            #line default
            #line hidden
            
            #line 53 "BackupDeviceTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(device.ConnectedTo));
            
            #line default
            #line hidden
            
            #line 53 "BackupDeviceTablelTemplate.tt"
this.Write("</p>");
            
            #line default
            #line hidden
            
            #line 53 "BackupDeviceTablelTemplate.tt"
 // Everything up to the matching closing brace, including the element icons and the firmware
 // marker, is written only when Identifier is non-null. A device with IsShowElement set but no
 // Identifier shows neither. The identifier itself appears in parentheses, for example "(A1)".
 if (device.Identifier != null) { 
            
            #line default
            #line hidden
            
            #line 54 "BackupDeviceTablelTemplate.tt"
this.Write("<div class=\"identifier\">(");
            
            #line default
            #line hidden
            
            #line 54 "BackupDeviceTablelTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(device.Identifier));
            
            #line default
            #line hidden
            
            #line 54 "BackupDeviceTablelTemplate.tt"
this.Write(")</div>\r\n");
            
            #line default
            #line hidden
            
            #line 55 "BackupDeviceTablelTemplate.tt"

            // Writes the element status container with its on and error icons, inside the
            // connected-to cell.
            if (device.IsShowElement)
            {

            
            #line default
            #line hidden
            
            #line 57 "BackupDeviceTablelTemplate.tt"
this.Write("                                <div id=\"elementStatusIconContainer\">\r\n                 " +
        "                   <div id=\"elementOnIcon\" class=\"elementIcon elementOn\"></div>\r\n    " +
        "                                <div id=\"elementErrorIcon\" class=\"elementIcon\">" +
        "</div>\r\n                                </div>\r\n");
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"

            }

            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
this.Write(" ");
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"

            // This is a second IsShowElement check. The firmware-update marker inside it appears
            // only when IsFirmwareUpdateAvailable is also set, so the marker needs Identifier,
            // IsShowElement and that flag together.
            if (device.IsShowElement)
            {

            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
this.Write(" ");
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
 if (device.IsFirmwareUpdateAvailable) { 
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
this.Write("<div class=\"firmwareUpdateAvailable\"></div>");
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
 } 
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"
this.Write(" ");
            
            #line default
            #line hidden
            
            #line 63 "BackupDeviceTablelTemplate.tt"

            }

            
            #line default
            #line hidden
            
            #line 64 "BackupDeviceTablelTemplate.tt"
this.Write("\r\n");
            
            #line default
            #line hidden
            
            #line 64 "BackupDeviceTablelTemplate.tt"
 } 
            
            #line default
            #line hidden
            
            #line 65 "BackupDeviceTablelTemplate.tt"
// Closes the connected-to cell and the row for every device, whichever optional branches ran.
this.Write("</td>\r\n            </tr>\r\n");
            
            #line default
            #line hidden
            
            #line 67 "BackupDeviceTablelTemplate.tt"
}
            
            #line default
            #line hidden
            
            #line 68 "BackupDeviceTablelTemplate.tt"
this.Write("    </tbody>\r\n</table>                \r\n");
            // Returns the whole accumulated buffer. The buffer is not cleared, so a second
            // TransformText call on the same instance appends a second copy and returns both. Row
            // striping also continues from where the first call stopped.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 71 "BackupDeviceTablelTemplate.tt"

/// <summary>
/// Read-only view of the message passed to the constructor; nothing else assigns _successMessage.
/// </summary>
public string SuccessMessage {get{ return this._successMessage; }}

/// <summary>
/// Returns the class for the current row and then flips the flag. Starting from the initial true
/// value, three calls give "evenrow", "oddrow", "evenrow".
/// </summary>
public string NextRowEvenOdd()	
{
	string result = _isEvenRow ? "evenrow" : "oddrow";
	_isEvenRow = !_isEvenRow;
	return result;
}

/// <summary>
/// Immutable per-device record read by TransformText; every value is fixed in the constructor.
/// </summary>
internal sealed class DeviceBackupInfo{
		public string StatusColor { get; }
		public string Name { get; }
		public string DeviceType { get; }
		public string Version { get; }
		public string Temperature { get; }
		public bool TemperatureRangeError { get; }
		public string Ip { get; }
		public string ConnectedTo { get; }
        public bool IsFirmwareUpdateAvailable { get; }
		public bool IsCriticalUpdateAvailable { get; }
		public string Identifier { get; }
		public bool IsShowElement { get; }
		/// <summary>
		/// Each parameter maps to the property of the same name. name must be non-null because
		/// Replace is called on it, and the string properties the row markup writes without checks
		/// must also be non-null.
		/// </summary>
		public DeviceBackupInfo(string statusColor, string name, string deviceType, string version, string temperature, bool temperatureRangeError, string ip, string connectedTo, bool isFirmwareUpdateAvailable, bool isCriticalUpdateAvailable, string identifier, bool isShowElement){
			this.StatusColor= statusColor;
			// Replaces the literal six-character sequences "u00E4", "u00FC" and "u00F6" with ä, ü
			// and ö; for example, "Lu00FCfter" becomes "Lüfter". Any other sequence, including
			// uppercase forms, passes through unchanged.
			this.Name = name.Replace("u00E4", "ä").Replace("u00FC", "ü").Replace("u00F6", "ö");
			this.DeviceType = deviceType;
			this.Version = version;
			this.Temperature = temperature;
			this.TemperatureRangeError = temperatureRangeError;
			this.Ip = ip;
			this.ConnectedTo = connectedTo;
			this.IsFirmwareUpdateAvailable = isFirmwareUpdateAvailable;
			this.IsCriticalUpdateAvailable = isCriticalUpdateAvailable;
			this.Identifier = identifier;
			this.IsShowElement = isShowElement;
		}
	}

#line default
#line hidden
    }
    #region Base class
    /// <summary>
    /// Base class for this transformation
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class BackupDeviceTablelTemplateBase
    {
        #region Fields
        /// <summary>
        /// Output buffer. GenerationEnvironment creates it on first access, and TransformText
        /// returns its contents.
        /// </summary>
        private global::System.Text.StringBuilder _generationEnvironmentField;

        /// <summary>
        /// Holds the entries added by Error and Warning; Errors creates it on first access.
        /// </summary>
        private global::System.CodeDom.Compiler.CompilerErrorCollection _errorsField;

        /// <summary>
        /// Stack holding the length of each pushed indent, so PopIndent knows how many characters
        /// to strip from _currentIndentField.
        /// </summary>
        private global::System.Collections.Generic.List<int> _indentLengthsField;

        /// <summary>
        /// Concatenation of all pushed indents. It is empty by default and TransformText pushes
        /// none, so Write normally takes its fast path.
        /// </summary>
        private string _currentIndentField = "";

        /// <summary>
        /// True when the last appended text ended with a newline; it tells the next Write to start
        /// with the current indent.
        /// </summary>
        private bool _endsWithNewline;

        /// <summary>
        /// Storage exposed through Session; TransformText never reads it.
        /// </summary>
        private global::System.Collections.Generic.IDictionary<string, object> _sessionField;

        /// <summary>
        /// One formatter per template instance, so a change to its FormatProvider affects every
        /// later value that instance writes.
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
                // Creating the buffer lazily guarantees it exists for the first Write.
                if ((this._generationEnvironmentField == null))
                {
                    this._generationEnvironmentField = new global::System.Text.StringBuilder();
                }
                return this._generationEnvironmentField;
            }
            set
            {
                // Assigning a new builder redirects all later output. Assigning null is allowed,
                // and the next read then creates a fresh empty builder.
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
                // Because of the lazy creation, reading Errors never returns null.
                if ((this._errorsField == null))
                {
                    this._errorsField = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this._errorsField;
            }
        }
        /// <summary>
        /// Lazily created list behind PushIndent, PopIndent and ClearIndent.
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
                // Returns whatever a caller assigned; null until then.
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
            // Null or empty text is ignored entirely and leaves _endsWithNewline unchanged.
            if (string.IsNullOrEmpty(textToAppend))
            {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this._endsWithNewline))
            {
                // The indent goes in at the very start of the output or right after a newline.
                // Clearing the flag prevents a second prefix on the next call.
                this.GenerationEnvironment.Append(this._currentIndentField);
                this._endsWithNewline = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture))
            {
                // Recorded before the indent handling below so that the next Write knows a line
                // has ended.
                this._endsWithNewline = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this._currentIndentField.Length == 0))
            {
                // With an empty indent the text is appended unchanged. Every TransformText call
                // takes this path unless a caller has pushed an indent.
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this._currentIndentField));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this._endsWithNewline)
            {
                // Worked case: indent "  " and text "a" + NewLine + "b" + NewLine. Replace gives
                // "a", NewLine, "  b", NewLine, "  ". Trimming the last two characters drops the
                // trailing indent, and the next Write adds it back at its own start.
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
            // Goes through Write first so indentation is applied, then appends the platform
            // newline. Setting the flag makes the following Write start with the indent.
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this._endsWithNewline = true;
        }
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args)
        {
            // Formats with the current culture, whereas ToStringWithCulture uses the invariant
            // culture by default. Numbers in args may therefore print differently; for example,
            // 1.5 prints as "1,5" under a German culture.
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
            // Records an error entry in Errors; it does not throw or stop rendering.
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
            // Same as Error, but the entry is marked IsWarning.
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
                // A null indent is rejected. An empty string is accepted and pushes a zero-length
                // entry.
                throw new global::System.ArgumentNullException("indent");
            }
            this._currentIndentField = (this._currentIndentField + indent);
            // Recording the length lets PopIndent undo exactly this push.
            this._indentLengths.Add(indent.Length);
        }
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent()
        {
            // Example: after PushIndent("  ") and PushIndent("\t"), the lengths are [2, 1];
            // PopIndent returns "\t" and leaves "  ". With an empty stack, or a zero-length top
            // entry, it returns "" and the indent is unchanged.
            string returnValue = "";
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
            // Drops all pushed indents at once. Text already in the buffer keeps its indentation.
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
            /// Defaults to the invariant culture so numbers and dates format the same way on every
            /// machine.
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
                    // A null assignment is ignored, so the provider is never null.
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
                // A null value throws ArgumentNullException, which is why the template checks
                // nullable fields before writing them.
                if ((objectToConvert == null))
                {
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type type = objectToConvert.GetType();
                // Looks up a public ToString(IFormatProvider) by reflection. string, bool and the
                // numeric types have one, so 3.5 becomes "3.5" and true becomes "True".
                System.Reflection.MethodInfo method = type.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null))
                {
                    // Types without that overload fall back to plain ToString().
                    return global::System.Net.WebUtility.HtmlEncode(objectToConvert.ToString());
                }
                else
                {
                    // Both paths HTML-encode the result, so "<b>" is written as "&lt;b&gt;".
                    return global::System.Net.WebUtility.HtmlEncode((string)(method.Invoke(objectToConvert, new object[] {
                                this._formatProviderField })));
                }
            }
        }
        #endregion
    }
    #endregion
}
