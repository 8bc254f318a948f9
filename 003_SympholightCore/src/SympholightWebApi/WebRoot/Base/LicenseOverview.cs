/*
 * Builds JSON-shaped response text from fixed values using three template classes, each paired
 * with a base class that owns the output buffer. A caller passes every value to the constructor,
 * which stores them in readonly fields behind plain getters, and then calls TransformText once.
 * TransformText emits literals and values through the base Write and returns the buffer's
 * contents. Every value goes through ToStringHelper, which formats with the invariant culture and
 * throws on null. So any value written without an IsNullOrEmpty guard must be non-null.
 */
namespace SympholightWebApi.WebRoot.Base {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LicenseOverview : LicenseOverviewBase {
        
        /// <summary>
        /// Each field keeps its constructor argument unchanged, with two exceptions: deviceName is
        /// stored rewritten and isMuted is stored as text.
        /// </summary>
        private readonly string deviceName;
        private readonly string model;
        private readonly string version;
        private readonly string licenseLevel;
        /// <summary>
        /// Stored as Boolean.ToString of the bool argument, so it holds "True" or "False", and that
        /// exact text is what IsMuted and the output carry.
        /// </summary>
        private readonly string isMuted;
        private readonly string engineStatus;
        private readonly string uptime;
        private readonly string deviceTime;
        private readonly string deviceDutyTime;
        private readonly string powerCycles;
        private readonly string coreTemperature;
        private readonly bool coreTemperatureError;
        private readonly string chassisTemperature;
        private readonly bool chassisTemperatureError;
        private readonly string devicesCount;
        private readonly string cpuLoad;
        private readonly string memoryUsage;
        private readonly string lateDatagrams;
        private readonly string failureMessage;
        private readonly string backupStatus;
        private readonly string dataCollectionStatus;
        private readonly string dataTargetStatus;

/// <summary>
/// All values are captured once here. deviceName must be non-null because Replace is called on it.
/// Model, Version, LicenseLevel, EngineStatus, Uptime, DevicesCount, LateDatagrams, BackupStatus,
/// DataCollectionStatus and DataTargetStatus are written without a guard, so a null in any of them
/// makes ToStringWithCulture throw ArgumentNullException during TransformText. Leaving
/// failureMessage at its default of null selects the success output.
/// </summary>
public LicenseOverview(string deviceName, string model, string version, string licenseLevel, bool isMuted, string engineStatus, string uptime, string deviceTime, string deviceDutyTime, string powerCycles, string coreTemperature, bool coreTemperatureError, string chassisTemperature, bool chassisTemperatureError, string devicesCount, string cpuLoad, string memoryUsage, string lateDatagrams, string backupStatus, string dataCollectionStatus, string dataTargetStatus, string failureMessage = null) {
	// The device name is rewritten before storage, so DeviceName returns the replaced form, never
	// the raw name; for example "Hall[1]" becomes "Hall&#91;1]".
	this.deviceName = deviceName.Replace("[", "&#91;").Replace("@", "#64;").Replace("·", "&#183;");
	this.model = model;
	this.version = version;
	this.licenseLevel = licenseLevel;
	this.isMuted = isMuted.ToString();
	this.engineStatus = engineStatus;
	this.uptime = uptime;
	this.deviceTime = deviceTime;
	this.deviceDutyTime = deviceDutyTime;
	this.powerCycles = powerCycles;
	this.coreTemperature = coreTemperature;
	this.coreTemperatureError = coreTemperatureError;
	this.chassisTemperature = chassisTemperature;
	this.chassisTemperatureError = chassisTemperatureError;
	this.devicesCount = devicesCount;
	this.cpuLoad = cpuLoad;
	this.memoryUsage = memoryUsage;
	this.lateDatagrams = lateDatagrams;
	this.failureMessage = failureMessage;
	this.backupStatus = backupStatus;
	this.dataCollectionStatus = dataCollectionStatus;
	this.dataTargetStatus = dataTargetStatus;
}
/// <summary>
/// Appends to the instance's GenerationEnvironment and returns the whole buffer. A second call on
/// the same instance therefore returns the first output followed by the new one, and Separator
/// continues from wherever its toggle was left.
/// </summary>
public virtual string TransformText()
{
	// When a failure message is set, only its object is written and the success object is
	// left out.
	if (!string.IsNullOrEmpty(FailureMessage)) {
		Write("{ \"Success\": false, \"Message\": ");
		Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
		Write(" }");
		return this.GenerationEnvironment.ToString();
	}
	
	Write("{ \"Success\": true");
	// Each Separator call flips indentFirst, so the text written here depends on how many
	// Separator calls came before it on this instance, including calls made inside the optional
	// blocks below.
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"Name\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DeviceName));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"Model\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(Model));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"Version\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(Version));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"LicenseLevel\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(LicenseLevel));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"IsMuted\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(IsMuted));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"EngineStatus\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(EngineStatus));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"Uptime\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(Uptime));
	Write("\"");
	
		// DeviceTime through MemoryUsage are emitted only when non-empty, so null or "" drops the
		// key entirely. Each field that is emitted also uses up one Separator call, which shifts
		// the separator of every later field. For example, with DeviceTime empty and
		// DeviceDutyTime set, DeviceDutyTime receives the separator that DeviceTime would have
		// taken.
		if (!string.IsNullOrEmpty(DeviceTime))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"DeviceTime\": \"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DeviceTime));
	Write("\"");
		}
	
		if (!string.IsNullOrEmpty(DeviceDutyTime))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"DeviceDutyTime\": \"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DeviceDutyTime));
	Write("\"");
		}
	
		if (!string.IsNullOrEmpty(PowerCycles))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"PowerCycles\": \"");
	this.Write(this.ToStringHelper.ToStringWithCulture(PowerCycles));
	Write("\"");
		}
	
		if (!string.IsNullOrEmpty(CoreTemperature))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"CoreTemperature\": ");
	Write("\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(CoreTemperature));
	Write("\"");
		}
	
		if (!string.IsNullOrEmpty(ChassisTemperature))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"ChassisTemperature\": ");
	Write("\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(ChassisTemperature));
	Write("\"");
		} 
	
		if (!string.IsNullOrEmpty(CpuLoad))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"CpuLoad\": \"");
	this.Write(this.ToStringHelper.ToStringWithCulture(CpuLoad));
	Write("\"");
		}
	
		if (!string.IsNullOrEmpty(MemoryUsage))
		{
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"MemoryUsage\": \"");
	this.Write(this.ToStringHelper.ToStringWithCulture(MemoryUsage));
	Write("\"");
		}
	
	// From DevicesCount to the end, every field is written unconditionally, so these five values
	// must be non-null.
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"DevicesCount\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DevicesCount));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"LateDatagrams\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(LateDatagrams));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"BackupStatus\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(BackupStatus));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"DataCollectionStatus\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DataCollectionStatus));
	Write("\"");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(", \"DataTargetStatus\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(DataTargetStatus));
	// The closing brace is written together with the last value's closing quote, which ends the
	// object.
	Write("\" }");
	
	return this.GenerationEnvironment.ToString();
}

public string DeviceName
{
    get
    {
        return deviceName;
    }
}

public string Model
{
    get
    {
        return model;
    }
}

public string Version
{
    get
    {
        return version;
    }
}

public string LicenseLevel
{
    get
    {
        return licenseLevel;
    }
}

public string IsMuted
{
    get
    {
        return isMuted;
    }

}

public string EngineStatus
{
    get
    {
        return engineStatus;
    }
}

public string Uptime
{
    get
    {
        return uptime;
    }
}

public string DeviceTime
{
    get
    {
        return deviceTime;
    }
}

public string DeviceDutyTime
{
    get
    {
        return deviceDutyTime;
    }
}

public string PowerCycles
{
    get
    {
        return powerCycles;
    }
}

public string CoreTemperature
{
    get
    {
        return coreTemperature;
    }
}

public bool CoreTemperatureError
{
    get
    {
        return coreTemperatureError;
    }
}

public string ChassisTemperature
{
    get
    {
        return chassisTemperature;
    }
}

public bool ChassisTemperatureError
{
    get
    {
        return chassisTemperatureError;
    }
}

public string DevicesCount
{
    get
    {
        return devicesCount;
    }
}

public string CpuLoad
{
    get
    {
        return cpuLoad;
    }
}

public string MemoryUsage
{
    get
    {
        return memoryUsage;
    }
}

public string LateDatagrams
{
    get
    {
        return lateDatagrams;
    }
}

public string FailureMessage
{
    get
    {
        return failureMessage;
    }
}

public string BackupStatus
{
    get
    {
        return backupStatus;
    }
}

public string DataCollectionStatus
{
    get
    {
        return dataCollectionStatus;
    }
}

public string DataTargetStatus
{
    get
    {
        return dataTargetStatus;
    }
}

/// <summary>
/// Returns "{ " when indentFirst is true and ", " otherwise, then flips the flag. On a fresh
/// instance, successive calls therefore give "{ ", ", ", "{ ", ", " and so on.
/// </summary>
public string Separator()
{
    string returnValue = indentFirst ? "{ " : ", "; indentFirst = !indentFirst;
    return returnValue;
}

        /// <summary>
        /// A per-instance toggle that only Separator reads and flips. It starts true and nothing
        /// resets it, so its state carries across TransformText calls.
        /// </summary>
        private bool indentFirst = true;
    }
    
    /// <summary>
    /// Holds the output buffer, indent stack and formatting helper that the derived TransformText
    /// writes through; it knows nothing about the field layout.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LicenseOverviewBase {
        private global::System.Text.StringBuilder builder;
        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;
        private global::System.Collections.Generic.List<int> indents;
        /// <summary>
        /// Set when the last text written ended with Environment.NewLine, telling the next Write to
        /// begin with currentIndent.
        /// </summary>
        private bool currentIndentSpacePending;
        private global::System.Collections.Generic.IDictionary<string, object> session;
        /// <summary>
        /// The concatenation of every indent pushed and not yet popped; for example, it is "  "
        /// after PushIndent("  ") from empty.
        /// </summary>
        private string currentIndent = "";
        /// <summary>
        /// The single formatting helper used for every value written; its provider starts as the
        /// invariant culture.
        /// </summary>
        private ToStringInstanceHelper culture = new ToStringInstanceHelper();

        public LicenseOverviewBase() {
        }

        /// <summary>
        /// Creates the StringBuilder on first read. Assigning a builder redirects all later writes
        /// into it, and assigning null makes the next read start a fresh empty one, dropping what
        /// was written.
        /// </summary>
        protected global::System.Text.StringBuilder GenerationEnvironment {
            get {
                if ((this.builder == null)) {
                    this.builder = new global::System.Text.StringBuilder();
                }
                return this.builder;
            }
            set {
                this.builder = value;
            }
        }
        
        /// <summary>
        /// Created on first read. Error and Warning add to it, and nothing in the Write paths does.
        /// </summary>
        public global::System.CodeDom.Compiler.CompilerErrorCollection Errors {
            get {
                if ((this.errors == null)) {
                    this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }

        /// <summary>
        /// A stack holding the length of each pushed indent, so PopIndent knows how many trailing
        /// characters of currentIndent to remove.
        /// </summary>
        private global::System.Collections.Generic.List<int> IndentLengths {
            get {
                if ((this.indents == null)) {
                    this.indents = new global::System.Collections.Generic.List<int>();
                }
                return this.indents;
            }
        }

        public string CurrentIndent {
            get {
                return this.currentIndent;
            }
        }

        /// <summary>
        /// Plain storage for a caller-supplied dictionary; nothing in this class reads it.
        /// </summary>
        public virtual global::System.Collections.Generic.IDictionary<string, object> Session {
        get {
                return this.session;
        }
        set {
                this.session = value;
        }
        }
        
        #region Transformation
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend) {
            // Null or empty text returns before any state changes, so the pending-indent flag
            // survives until the next non-empty write.
            if (string.IsNullOrEmpty(textToAppend)) {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.currentIndentSpacePending)) {
                // Length == 0 also triggers at the very start of the buffer, so an indent pushed
                // before the first Write prefixes the whole output.
                this.GenerationEnvironment.Append(this.currentIndent);
                this.currentIndentSpacePending = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture)) {
                this.currentIndentSpacePending = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this.currentIndent.Length == 0)) {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.currentIndentSpacePending) {
                // At this point the flag is true only if this text ends with NewLine, because any
                // earlier pending state was consumed above. For example, with currentIndent "  "
                // and text "a"+NewLine+"b"+NewLine, Replace gives "a"+NewLine+"  b"+NewLine+"  ".
                // The last 2 characters are dropped, and the next Write adds the indent itself.
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndent.Length));
            }
            else {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void WriteLine(string textToAppend) {
            // Writes the text, then a newline, then marks the indent as pending. Empty or null
            // text still produces the newline, because only the inner Write skips it.
            this.Write(textToAppend);
            this.GenerationEnvironment.AppendLine();
            this.currentIndentSpacePending = true;
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args) {
            // Formats with the current culture, unlike ToStringHelper's invariant default, so a
            // number passed through this overload can come out with the machine's decimal
            // separator.
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args) {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Raise an error
        /// </summary>
        public void Error(string message) {
            // Records a CompilerError carrying only the message; Warning below does the same with
            // IsWarning set. Neither call stops or alters the text output.
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Raise a warning
        /// </summary>
        public void Warning(string message) {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Increase the indent
        /// </summary>
        public void PushIndent(string indent) {
            // Null is rejected. An empty string is accepted and pushes a length of 0, which
            // PopIndent later removes without changing currentIndent.
            if ((indent == null)) {
                throw new global::System.ArgumentNullException("indent");
            }
            this.currentIndent = (this.currentIndent + indent);
            this.IndentLengths.Add(indent.Length);
        }
        
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent() {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0)) {
                // After PushIndent("  ") and PushIndent("\t"), currentIndent is "  \t" and the
                // stack holds [2, 1], so this pop returns "\t" and leaves "  ". On an empty stack,
                // PopIndent returns "" and changes nothing.
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
                if ((indentLength > 0)) {
                    returnValue = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
                    this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
                }
            }
            return returnValue;
        }
        
        /// <summary>
        /// Remove any indentation
        /// </summary>
        public void ClearIndent() {
            // Drops every pushed indent at once. It leaves the pending-indent flag and any text
            // already in the buffer untouched.
            this.IndentLengths.Clear();
            this.currentIndent = "";
        }
        
        #endregion

        /// <summary>
        /// The same helper instance is returned for the object's whole lifetime, so setting its
        /// FormatProvider changes the formatting of every later write.
        /// </summary>
        public ToStringInstanceHelper ToStringHelper {
            get {
                return this.culture;
            }
        }

        public class ToStringInstanceHelper {

            /// <summary>
            /// With the invariant culture as the default, numbers written through the helper use
            /// "." as the decimal separator whatever the machine culture is.
            /// </summary>
            private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;

            public ToStringInstanceHelper() {
            }

            public global::System.IFormatProvider FormatProvider {
                get {
                    return this.formatProvider;
                }
                // Assigning null is ignored and keeps the previous provider, so formatProvider is
                // never null.
                set {
                    if ((value != null)) {
                        this.formatProvider = value;
                    }
                }
            }

            /// <summary>
            /// Looks up a public ToString(IFormatProvider) on the runtime type and invokes it with
            /// formatProvider; types without that overload fall back to the parameterless ToString.
            /// For example, an int index goes through Int32.ToString(IFormatProvider), while a
            /// string comes back as the same text. Null throws ArgumentNullException.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert) {
                if ((objectToConvert == null)) {
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type t = objectToConvert.GetType();
                System.Reflection.MethodInfo method = t.GetMethod("ToString", new System.Type[] {
                            typeof(global::System.IFormatProvider)});
                if ((method == null)) {
                    return objectToConvert.ToString();
                }
                else {
                    return ((string)(method.Invoke(objectToConvert, new object[] {
                                this.formatProvider})));
                }
            }
        }
    }

    /// <summary>
    /// Writes a two-field object from public fields that the caller assigns after construction.
    /// Both fields must be non-null before TransformText, or the helper throws.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LegacyDeviceInfo : LegacyDeviceInfoBase {
        
	public string LegacyDeviceType;
	public string LegacyDeviceName;

        public LegacyDeviceInfo() {
        }
        /// <summary>
        /// Output builds up in the base buffer, so this method follows the same
        /// one-call-per-instance rule as LicenseOverview.
        /// </summary>
        public virtual string TransformText() {
            
	Write("{ \"LegacyDeviceType\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(LegacyDeviceType));
	Write("\", \"LegacyDeviceName\":\"");
	this.Write(this.ToStringHelper.ToStringWithCulture(LegacyDeviceName));
	Write("\" }");
	
	return this.GenerationEnvironment.ToString();
}

    }

    /// <summary>
    /// Carries the same buffer, indent and formatting machinery as LicenseOverviewBase as a
    /// separate copy, so a change to writing behaviour has to be made in each base class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class LegacyDeviceInfoBase {
        private global::System.Text.StringBuilder builder;
        private global::System.CodeDom.Compiler.CompilerErrorCollection errors;
        private System.Collections.Generic.List<int> indents;
        private bool currentIndentSpacePending;
        private System.Collections.Generic.IDictionary<string, object> session;
        private string currentIndent = "";
        private ToStringInstanceHelper culture = new ToStringInstanceHelper();
        
        public LegacyDeviceInfoBase() {
        }

        protected global::System.Text.StringBuilder GenerationEnvironment {
            get {
                if ((this.builder == null)) {
                    this.builder = new global::System.Text.StringBuilder();
                }
                return this.builder;
            }
            set {
                this.builder = value;
            }
        }
        
        public global::System.CodeDom.Compiler.CompilerErrorCollection Errors {
            get {
                if ((this.errors == null)) {
                    this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
                }
                return this.errors;
            }
        }

        private System.Collections.Generic.List<int> IndentLengths {
            get {
                if ((this.indents == null)) {
                    this.indents = new global::System.Collections.Generic.List<int>();
                }
                return this.indents;
            }
        }

        public string CurrentIndent {
            get {
                return this.currentIndent;
            }
        }

        public virtual global::System.Collections.Generic.IDictionary<string, object> Session {
        get {
                return this.session;
        }
        set {
                this.session = value;
        }
        }
        
        #region Transformation
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend) {
            // As in the other base classes, empty text is a no-op and leaves both the buffer and
            // the pending flag as they were.
            if (string.IsNullOrEmpty(textToAppend)) {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.currentIndentSpacePending)) {
                this.GenerationEnvironment.Append(this.currentIndent);
                this.currentIndentSpacePending = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture)) {
                this.currentIndentSpacePending = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this.currentIndent.Length == 0)) {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.currentIndentSpacePending) {
                // The flag was cleared above if it was already set, so here it means only that
                // this text ends with NewLine. The characters trimmed are therefore exactly the
                // indent that Replace added after the final newline.
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndent.Length));
            }
            else {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void WriteLine(string textToAppend) {
            this.Write(textToAppend);
            // AppendLine bypasses Write, so no indent follows the newline itself; the pending flag
            // makes the next Write add it.
            this.GenerationEnvironment.AppendLine();
            this.currentIndentSpacePending = true;
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args) {
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args) {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Raise an error
        /// </summary>
        public void Error(string message) {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Raise a warning
        /// </summary>
        public void Warning(string message) {
            System.CodeDom.Compiler.CompilerError error = new System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Increase the indent
        /// </summary>
        public void PushIndent(string indent) {
            if ((indent == null)) {
                throw new global::System.ArgumentNullException("indent");
            }
            this.currentIndent = (this.currentIndent + indent);
            this.IndentLengths.Add(indent.Length);
        }
        
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent() {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0)) {
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
                if ((indentLength > 0)) {
                    // Substring is taken before Remove, so the returned text is exactly the tail
                    // that gets removed from currentIndent.
                    returnValue = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
                    this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
                }
            }
            return returnValue;
        }
        
        /// <summary>
        /// Remove any indentation
        /// </summary>
        public void ClearIndent() {
            this.IndentLengths.Clear();
            this.currentIndent = "";
        }
        
        #endregion

        public ToStringInstanceHelper ToStringHelper {
            get {
                return this.culture;
            }
        }
        

        public class ToStringInstanceHelper {

            private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;

            public ToStringInstanceHelper() {
            }

            public global::System.IFormatProvider FormatProvider {
                get {
                    return this.formatProvider;
                }
                set {
                    if ((value != null)) {
                        this.formatProvider = value;
                    }
                }
            }

            public string ToStringWithCulture(object objectToConvert) {
                if ((objectToConvert == null)) {
                    throw new global::System.ArgumentNullException("objectToConvert");
                }
                System.Type t = objectToConvert.GetType();
                // GetMethod with this exact parameter list matches only an overload taking a
                // single IFormatProvider. The reflection lookup is repeated on every call.
                System.Reflection.MethodInfo method = t.GetMethod("ToString", new System.Type[] {
                            typeof(System.IFormatProvider)});
                if ((method == null)) {
                    return objectToConvert.ToString();
                }
                else {
                    return ((string)(method.Invoke(objectToConvert, new object[] {
                                this.formatProvider})));
                }
            }
        }
    }

    /// <summary>
    /// Captures a timezone list, the selected zone, the manual date and time fields and the NTP
    /// server text from a DateTimeProvider at construction, then writes them as a property list in
    /// which Separator and CurrentSeparator supply the separator text.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class TimeConfigurationTemplate : TimeConfigurationTemplateBase {
        
	/// <summary>
	/// True when the provider does not default to UTC; this adds a "Default" entry ahead of the
	/// listed zones.
	/// </summary>
	private readonly bool offerDefaultTimeZone;
	/// <summary>
	/// A read-only view over the list that the constructor fills; its positions match the Index
	/// values written out.
	/// </summary>
	private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> timeZones;
	/// <summary>
	/// The position in TimeZones of the selected zone, or -1 to mark the Default entry as selected.
	/// </summary>
	private readonly int timezoneIndex;
	private readonly bool canSetDateTime;
	private readonly string ntpServer;
	/// <summary>
	/// Day through second are snapshots of dateTimeProvider.Now taken in the constructor, so the
	/// output shows the time of construction rather than the time of TransformText.
	/// </summary>
	private readonly string day;
	private readonly string month;
    private readonly string year;
    private readonly string hour;
	private readonly string minute;
	private readonly string second;
	private readonly string failureMessage;
	private readonly string successMessage;

/// <summary>
/// dateTimeProvider must be non-null because its members are read here; failureMessage and
/// successMessage default to null.
/// </summary>
public TimeConfigurationTemplate(SympholightCore.AppConfiguration.DateTimeProvider dateTimeProvider, int timezoneIndex, bool canSetDateTime, string ntpServer, string failureMessage = null, string successMessage = null) {
	offerDefaultTimeZone = !dateTimeProvider.DefaultToUtc;
	this.timezoneIndex = timezoneIndex;
	this.canSetDateTime = canSetDateTime;
	this.ntpServer = ntpServer;
    this.failureMessage = failureMessage;
	this.successMessage = successMessage;
	// AsReadOnly wraps the list without copying it, so names the loop adds after the assignment
	// are still visible through timeZones.
	var timezones = new System.Collections.Generic.List<string>();
	timeZones = timezones.AsReadOnly();
	// Stops at Timezones.Count and copies each entry's DisplayName in order, so position i here
	// becomes Index i in the output; an empty source leaves the list empty.
	for (int i = 0;; ++i) {
		if (i >= dateTimeProvider.Timezones.Count) {
			break;
		} else {
			timezones.Add(dateTimeProvider.Timezones[i].DisplayName);
		}
	}
	// Now is read once, so all six fields come from the same instant instead of separate reads
	// that could straddle a second or minute boundary.
	var now = dateTimeProvider.Now;
	// "00" pads to two digits: day 7 becomes "07" and hour 0 becomes "00". Year uses plain
	// ToString and is not padded.
	day = now.Day.ToString("00");
	month = now.Month.ToString("00");
	year = now.Year.ToString();
	hour = now.Hour.ToString("00");
	minute = now.Minute.ToString("00");
	second = now.Second.ToString("00");
}
/// <summary>
/// The failure branch matches LicenseOverview. Otherwise the method writes the success flag, the
/// optional message, CanSetDateTime as a literal true or false, and then the property list.
/// </summary>
public virtual string TransformText()
{
	if (!string.IsNullOrEmpty(FailureMessage)) {
		Write("{ \"Success\": false, \"Message\": ");
		Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
		Write(" }");
		return this.GenerationEnvironment.ToString();
	}
	Write("{ \"Success\": true");
	// The message key is added only when SuccessMessage is non-empty.
	if (!string.IsNullOrEmpty(SuccessMessage)) {
		Write(", \"Message\": ");
		Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
	}
	Write(", \"CanSetDateTime\": ");
	if (CanSetDateTime) {
		Write("true");
	} else {
		Write("false");
	}
	Write(", \"Properties\": [ ");
	Write(this.ToStringHelper.ToStringWithCulture(Separator()));
	Write(" { \"Name\": \"Timezone\", \"Group\": \"Timezone\", \"Type\": \"Select\", \"Source\": [ ");
	// The Default entry appears only when OfferDefaultTimeZone is true, and it is the selected one
	// when TimezoneIndex is -1.
	if (OfferDefaultTimeZone) {
		Write("{ \"Selected\": ");
		Write(this.ToStringHelper.ToStringWithCulture(TimezoneIndex == -1 ? "true" : ""));
		Write(", \"DisplayName\": \"Default\" }");
	}
	// With three zones and TimezoneIndex 1, only the entry whose Index is "1" gets "true" after
	// "Selected". Indices are formatted through the helper with the invariant culture.
	for (int i = 0; i < TimeZones.Count; i++)
	{
		Write("{ \"Selected\": ");
		Write(this.ToStringHelper.ToStringWithCulture(TimezoneIndex == i ? "true" : ""));
		Write(", \"Index\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(i));
		Write("\", \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(TimeZones[i]));
		Write("\" }");
	}
	Write("] }");
	// The Day, Month, Year, Hour, Minute, Second and Ntp properties are written only when
	// CanSetDateTime is true.
	if (CanSetDateTime) {
		Write(", { \"Name\": \"Day\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ ");
		Write(this.ToStringHelper.ToStringWithCulture(Separator()));
		Write("{ \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Day));
		Write("\", \"Selected\": \"true\" } ] }, { \"Name\": \"Month\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ { \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Month));
		Write("\", \"Selected\": \"true\" } ] }, { \"Name\": \"Year\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ { \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Year));
		Write("\", \"Selected\": \"true\" } ] }, { \"Name\": \"Hour\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ { \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Hour));
		Write("\", \"Selected\": \"true\" } ] }, { \"Name\": \"Minute\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ { \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Minute));
		Write("\", \"Selected\": \"true\" } ] }, { \"Name\": \"Second\", \"Group\": \"Manual\", \"Type\": \"Select\", \"Source\": [ { \"DisplayName\": \"");
		this.Write(this.ToStringHelper.ToStringWithCulture(Second));
		Write("\", \"Selected\": \"true\" } ] }");
		// CurrentSeparator reads the toggle without flipping it, so this writes whatever the next
		// Separator call would return and leaves the state unchanged.
		Write(this.ToStringHelper.ToStringWithCulture(CurrentSeparator()));
		Write(" { \"Name\": \"Ntp\", \"Group\": \"NTP\", \"Type\": \"Text\", \"Source\": ");
		// NtpServer is required to be non-null whenever CanSetDateTime is true, because the helper
		// throws on null.
		Write(this.ToStringHelper.ToStringWithCulture(NtpServer));
		Write(" } ] } ");
	}
	
	return this.GenerationEnvironment.ToString();
}

public bool OfferDefaultTimeZone
{
    get
    {
        return offerDefaultTimeZone;
    }
}

public System.Collections.ObjectModel.ReadOnlyCollection<string> TimeZones
{
    get
    {
        return timeZones;
    }
}

public int TimezoneIndex
{
    get
    {
        return timezoneIndex;
    }
}

public bool CanSetDateTime
{
    get
    {
        return canSetDateTime;
    }
}

public string NtpServer
{
    get
    {
        return ntpServer;
    }
}

public string Day
{
    get
    {
        return day;
    }
}

public string Month
{
    get
    {
        return month;
    }
}

public string Year
{
    get
    {
        return year;
    }
}

public string Hour
{
    get
    {
        return hour;
    }
}

public string Minute
{
    get
    {
        return minute;
    }
}

public string Second
{
    get
    {
        return second;
    }
}

public string FailureMessage
{
    get
    {
        return failureMessage;
    }
}

public string SuccessMessage
{
    get
    {
        return successMessage;
    }
}

/// <summary>
/// Alternates like LicenseOverview's Separator. TransformText calls it once before the timezone
/// property and once more before Day when CanSetDateTime is true.
/// </summary>
public string Separator()
{
	string returnValue = indentFirst ? "{ " : ", ";
	indentFirst = !indentFirst;
	return returnValue;
}

/// <summary>
/// Returns the value the next Separator call would give, "{ " while indentFirst is true and ", "
/// otherwise, without changing indentFirst.
/// </summary>
public string CurrentSeparator()
{
	bool first = indentFirst;
	return first ? "{ " : ", "
;
}

        /// <summary>
        /// Shared by Separator and CurrentSeparator; only Separator changes it, and it starts true
        /// on each new instance.
        /// </summary>
        private bool indentFirst = true;
    }

	/// <summary>
	/// A third copy of the same buffer, indent and formatting machinery, serving
	/// TimeConfigurationTemplate.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
	internal class TimeConfigurationTemplateBase {
		private global::System.Text.StringBuilder builder;
		private global::System.CodeDom.Compiler.CompilerErrorCollection errors;
		private System.Collections.Generic.List<int> indents;
		private bool currentIndentSpacePending;
		private System.Collections.Generic.IDictionary<string, object> session;
		private string currentIndent = "";
		private ToStringInstanceHelper culture = new ToStringInstanceHelper();

		public TimeConfigurationTemplateBase() {
		}

		protected global::System.Text.StringBuilder GenerationEnvironment {
			get {
				if ((this.builder == null)) {
					this.builder = new global::System.Text.StringBuilder();
				}
				return this.builder;
			}
			set {
				this.builder = value;
			}
		}

		public global::System.CodeDom.Compiler.CompilerErrorCollection Errors {
			get {
				if ((this.errors == null)) {
					this.errors = new global::System.CodeDom.Compiler.CompilerErrorCollection();
				}
				return this.errors;
			}
		}

		private System.Collections.Generic.List<int> IndentLengths {
			get {
				if ((this.indents == null)) {
					this.indents = new global::System.Collections.Generic.List<int>();
				}
				return this.indents;
			}
		}

		public string CurrentIndent {
			get {
				return this.currentIndent;
			}
		}

		public virtual global::System.Collections.Generic.IDictionary<string, object> Session {
		get {
				return this.session;
		}
		set {
				this.session = value;
		}
		}
        #region Transformation
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void Write(string textToAppend) {
            if (string.IsNullOrEmpty(textToAppend)) {
                return;
            }
            // If we're starting off, or if the previous text ended with a newline,
            // we have to append the current indent first.
            if (((this.GenerationEnvironment.Length == 0) 
                        || this.currentIndentSpacePending)) {
                // An indent is added only at the very start of the buffer or right after text that
                // ended with a newline.
                this.GenerationEnvironment.Append(this.currentIndent);
                this.currentIndentSpacePending = false;
            }
            // Check if the current text ends with a newline
            if (textToAppend.EndsWith(global::System.Environment.NewLine, global::System.StringComparison.CurrentCulture)) {
                this.currentIndentSpacePending = true;
            }
            // This is an optimization. If the current indent is "", then we don't have to do any
            // of the more complex stuff further down.
            if ((this.currentIndent.Length == 0)) {
                this.GenerationEnvironment.Append(textToAppend);
                return;
            }
            // Everywhere there is a newline in the text, add an indent after it
            textToAppend = textToAppend.Replace(global::System.Environment.NewLine, (global::System.Environment.NewLine + this.currentIndent));
            // If the text ends with a newline, then we should strip off the indent added at the very end
            // because the appropriate indent will be added when the next time Write() is called
            if (this.currentIndentSpacePending) {
                // For example, with indent "\t" and text "x"+NewLine, Replace produces
                // "x"+NewLine+"\t", and the trim drops the "\t" so that the next Write places it.
                this.GenerationEnvironment.Append(textToAppend, 0, (textToAppend.Length - this.currentIndent.Length));
            }
            else {
                this.GenerationEnvironment.Append(textToAppend);
            }
        }
        
        /// <summary>
        /// Write text directly into the generated output
        /// </summary>
        public void WriteLine(string textToAppend) {
            this.Write(textToAppend);
            // The newline is appended directly, so an empty argument still ends the line and sets
            // the pending indent.
            this.GenerationEnvironment.AppendLine();
            this.currentIndentSpacePending = true;
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void Write(string format, params object[] args) {
            // Uses the current culture, not the helper's provider, so these overloads can format
            // numbers differently from values written through ToStringHelper.
            this.Write(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Write formatted text directly into the generated output
        /// </summary>
        public void WriteLine(string format, params object[] args) {
            this.WriteLine(string.Format(global::System.Globalization.CultureInfo.CurrentCulture, format, args));
        }
        
        /// <summary>
        /// Raise an error
        /// </summary>
        public void Error(string message) {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Raise a warning
        /// </summary>
        public void Warning(string message) {
            global::System.CodeDom.Compiler.CompilerError error = new global::System.CodeDom.Compiler.CompilerError();
            error.ErrorText = message;
            error.IsWarning = true;
            this.Errors.Add(error);
        }
        
        /// <summary>
        /// Increase the indent
        /// </summary>
        public void PushIndent(string indent) {
            if ((indent == null)) {
                throw new global::System.ArgumentNullException("indent");
            }
            // Indents nest by concatenation; for example, pushing "  " twice gives "    " with two
            // stack entries of length 2.
            this.currentIndent = (this.currentIndent + indent);
            this.IndentLengths.Add(indent.Length);
        }
        
        /// <summary>
        /// Remove the last indent that was added with PushIndent
        /// </summary>
        public string PopIndent() {
            string returnValue = "";
            if ((this.IndentLengths.Count > 0)) {
                int indentLength = this.IndentLengths[(this.IndentLengths.Count - 1)];
                this.IndentLengths.RemoveAt((this.IndentLengths.Count - 1));
                if ((indentLength > 0)) {
                    // Works on lengths, not content, so it removes the last indentLength
                    // characters even if they differ from the pushed text.
                    returnValue = this.currentIndent.Substring((this.currentIndent.Length - indentLength));
                    this.currentIndent = this.currentIndent.Remove((this.currentIndent.Length - indentLength));
                }
            }
            return returnValue;
        }
        
        /// <summary>
        /// Remove any indentation
        /// </summary>
        public void ClearIndent() {
            this.IndentLengths.Clear();
            this.currentIndent = "";
        }
        #endregion

		public ToStringInstanceHelper ToStringHelper {
			get {
				return this.culture;
			}
		}

		public class ToStringInstanceHelper {
			private global::System.IFormatProvider formatProvider = global::System.Globalization.CultureInfo.InvariantCulture;

			public ToStringInstanceHelper() {
			}

			public global::System.IFormatProvider FormatProvider {
				get {
					return this.formatProvider;
				}
				set {
					// Ignoring null keeps formatProvider always usable by ToStringWithCulture.
					if ((value != null)) {
						this.formatProvider = value;
					}
				}
			}
            
            /// <summary>
            /// A string has a ToString(IFormatProvider) overload and returns itself, so text values
            /// pass through unchanged; only types that format numbers are affected by the provider.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert) {
				if ((objectToConvert == null)) {
					throw new global::System.ArgumentNullException("objectToConvert");
				}
				System.Type t = objectToConvert.GetType();
				System.Reflection.MethodInfo method = t.GetMethod("ToString", new System.Type[] {
							typeof(global::System.IFormatProvider)});
				if ((method == null)) {
					return objectToConvert.ToString();
				}
				else {
					return ((string)(method.Invoke(objectToConvert, new object[] {
								this.formatProvider})));
				}
			}
		}
	}
}
