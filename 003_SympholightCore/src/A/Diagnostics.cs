/*
 * Renders a device diagnostics snapshot as an HTML fragment: an optional error span, then a
 * striped two-column table of property names and values. The constructor captures each value once,
 * as a string or a flag. TransformText then appends the markup through the inherited Write into
 * the shared GenerationEnvironment builder and returns the builder's whole content. The rows for
 * device time, duty time, power cycles, both temperatures, CPU load and memory usage appear only
 * when their value is non-empty; every other row is always written. NextRowClass keeps the
 * odd/even striping continuous across whichever rows are actually emitted.
 */
using System;

namespace A
{
    using System;
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class Diagnostics : DiagnosticsBase
    {
        /// <summary>
        /// Values are kept exactly as the caller formatted them, and the template inserts them into
        /// the markup as given, without formatting them itself.
        /// </summary>
        private readonly string deviceName;
        private readonly string model;
        private readonly string version;
        private readonly string licenseLevel;
        /// <summary>
        /// Stored as text because the constructor converts the incoming bool, so the template
        /// treats it like every other displayed value.
        /// </summary>
        private readonly string isMuted;
        private readonly string engineStatus;
        private readonly string uptime;
        private readonly string deviceTime;
        private readonly string dutyTime;
        private readonly string powerCycles;
        private readonly string coreTemperature;
        /// <summary>
        /// These flags only decide whether an extra error span opens before the matching
        /// temperature value. They have no visible effect when that temperature string is null or
        /// empty, because the whole row is skipped then.
        /// </summary>
        private readonly bool coreTemperatureError;
        private readonly string chassisTemperature;
        private readonly bool chassisTemperatureError;
        private readonly string devicesCount;
        private readonly string cpuLoad;
        private readonly string memoryUsage;
        private readonly string lateDatagrams;
        /// <summary>
        /// May be null; only a non-empty message produces the leading error span.
        /// </summary>
        private readonly string failureMessage;
        private readonly string backupStatus;
        private readonly string dataCollectionStatus;
        private readonly string dataTargetStatus;

        /// <summary>
        /// Copies each argument into its field without validation, except deviceName, which is
        /// relabelled, and isMuted, which is turned into text. The parameter order differs from the
        /// field order, and failureMessage is last and optional, so positional callers must follow
        /// this signature. Any string rendered unconditionally must be non-null, because
        /// ToStringWithCulture throws ArgumentNullException on null.
        /// </summary>
        public Diagnostics(string deviceName, 
			string model, 
			string version, 
			string licenseLevel, 
			bool isMuted, 
			string engineStatus, 
			string uptime, 
			string deviceTime, 
			string dutyTime, 
			string powerCycles, 
			string coreTemperature, 
			bool coreTemperatureError, 
			string chassisTemperature, 
			bool chassisTemperatureError, 
			string devicesCount, 
			string cpuLoad, 
			string memoryUsage, 
			string lateDatagrams, 
			string backupStatus, 
			string datacollectionStatus, 
			string datacollectionTargetStatus,
			string failureMessage = null)
        {
			// Replaces three fixed service tokens with readable labels, in this order and at every
			// occurrence, leaving the rest of the name untouched. deviceName must not be null, or
			// the first Replace throws NullReferenceException before any output is built.
			this.deviceName = deviceName.Replace("NVISION20", "N-Vision 2.0").Replace("CADIXFRONTENDSERVICE", "Cadix Frontend").Replace("CADIXBACKENDSERVICE", "Cadix Backend");
			this.model = model;
			this.version = version;
			this.licenseLevel = licenseLevel;
			// bool.ToString yields "True" or "False", and that exact text is what the "Is muted"
			// row shows.
			this.isMuted = isMuted.ToString();
			this.engineStatus = engineStatus;
			this.uptime = uptime;
			this.deviceTime = deviceTime;
			this.dutyTime = dutyTime;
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
			// The data collection parameter names differ in spelling from the fields they fill, so
			// a rename must update both sides.
			this.dataCollectionStatus = datacollectionStatus;
			this.dataTargetStatus = datacollectionTargetStatus;
        }
        
        /// <summary>
        /// Returns the entire builder content, not only what this call added. Neither the builder
        /// nor the row-class flag is reset here, so a second call on the same instance appends
        /// another copy, and its stripes continue from where the first call stopped.
        /// </summary>
        public virtual string TransformText()
        {
            // IsNullOrEmpty lets both null (the parameter default) and an empty message skip the
            // error span.
            if (!string.IsNullOrEmpty(this.FailureMessage)) {
            this.Write("\t\t\t<span class=\"error\">\r\n\t\t\t\t");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
            this.Write("\r\n\t\t\t</span>\r\n");
            }
            // The table header is static and takes no row class, so the first data row below
            // starts the stripes with odd.
            this.Write("\t\t<table class=\"tbl striped\">\r\n\t\t\t<thead>\r\n\t\t\t\t<tr>\r\n\t\t\t\t\t<th class=\"padded right pr" +
                    "opfouter\"><span class=\"prop\">General properties</span></th>\r\n\t\t\t\t\t<th class" +
                    "=\"padded right propfouter\"><span class=\"prop\">Value</span></th>\r\n\t\t\t\t</tr>\r\n\t\t" +
                    "\t</thead>\r\n\t\t\t<tr class=\"");
            // Each row calls NextRowClass exactly once, just before its cells, so the class
            // sequence follows only the rows actually written.
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Device name</span></td" +
                    ">\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceName));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Model</span></td>\r\n\t" +
                    "\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Model));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">HMI version</span></" +
                    "td>\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Version));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">License level</span><" +
                    "/td>\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.LicenseLevel));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Is muted</span></td" +
                    ">\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.IsMuted));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Engine status</span>" +
                    "</td>\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.EngineStatus));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Uptime</span></td>" +
                    "\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.Uptime));
            this.Write("</td>\r\n\t\t\t</tr>\r\n");
            
			// From here on, optional rows are guarded by IsNullOrEmpty, so a null or empty value
			// drops the whole row and consumes no stripe class. Example: with device time present,
			// it is the eighth row and gets even; if duty time is empty and power cycles is
			// present, power cycles comes ninth and gets odd.
			if (!string.IsNullOrEmpty(this.DeviceTime))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Device time</span></" +
                    "td>\r\n\t\t\t\t<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceTime));
            this.Write("</td>\r\n			</tr>\r\n");
            }
            // A single space is written between the optional blocks whether or not the previous
            // row was emitted; it only affects whitespace in the markup.
            this.Write(" ");
            
			if (!string.IsNullOrEmpty(this.DeviceDutyTime))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">Duty time</span></t" +
                    "d>\r\n				<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceDutyTime));
            this.Write("</td>\r\n			</tr>\r\n");
            }
            this.Write(" ");
            
			if (!string.IsNullOrEmpty(this.PowerCycles))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">Power cycles</span><" +
                    "/td>\r\n				<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.PowerCycles));
            this.Write("</td>\r\n			</tr>\r\n");
            }
            this.Write(" ");
            
			// Both temperature rows have the same shape: the row opens, an error span is added
			// only when the matching flag is true, and the value is written between two WSW.P
			// fragments that the chassis row also uses.
			if (!string.IsNullOrEmpty(this.CoreTemperature))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">Core temperature" +
                    "</span></td>\r\n				<td class=\"padded right propfouter\">");
            
			if (this.CoreTemperatureError)
			{
            this.Write("					<span class=\"error\">");
			}
            this.Write(WSW.P(188068));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.CoreTemperature));
            this.Write(WSW.P(283653));
            }
            this.Write(" ");
            
			if (!string.IsNullOrEmpty(this.ChassisTemperature))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">Chassis temperatur" +
                    "e</span></td>\r\n				<td class=\"padded right propfouter\">");
            
			// Same pattern as the core temperature row, driven by ChassisTemperatureError.
			if (this.ChassisTemperatureError)
			{
            this.Write("					<span class=\"error\">");
			}
            this.Write(WSW.P(188068));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.ChassisTemperature));
            this.Write(WSW.P(283653));
            }
            this.Write(" ");
            
			// CPU load and memory usage follow the plain optional-row pattern, with no error
			// styling.
			if (!string.IsNullOrEmpty(this.CpuLoad))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">CPU load</span></td" +
                    ">\r\n				<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.CpuLoad));
            this.Write("</td>\r\n			</tr>\r\n");
            }
            this.Write(" ");
            
			if (!string.IsNullOrEmpty(this.MemoryUsage))
			{
            this.Write("			<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n				<td class=\"padded right propfouter\"><span class=\"prop\">Memory usage</span" +
                    "></td>\r\n				<td class=\"padded right propfouter\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.MemoryUsage));
            this.Write("</td>\r\n			</tr>\r\n");
            }
            // The last five rows are unconditional, so DevicesCount, LateDatagrams, BackupStatus,
            // DataCollectionStatus and DataTargetStatus must be non-null, or ToStringWithCulture
            // throws.
            this.Write("\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Number of active devi" +
                    "ces</span></td>\r\n\t\t\t\t<td class=\"padded right propfouter\"> ");
            // The literal before each of these last values ends with a space, so each value cell
            // begins with one.
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DevicesCount));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Number of late UDP da" +
                    "tagrams</span></td>\r\n\t\t\t\t<td class=\"padded right propfouter\"> ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.LateDatagrams));
            this.Write(" </td>\r\n\t\t\t</tr>\r\n\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Backup status</span><" +
                    "/td>\r\n\t\t\t\t<td class=\"padded right propfouter\"> ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.BackupStatus));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Data collection statu" +
                    "s</span></td>\r\n\t\t\t\t<td class=\"padded right propfouter\"> ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DataCollectionStatus));
            this.Write("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr class=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowClass()));
            this.Write("\">\r\n\t\t\t\t<td class=\"padded right propfouter\"><span class=\"prop\">Data target status</s" +
                    "pan></td>\r\n\t\t\t\t<td class=\"padded right propfouter\"> ");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DataTargetStatus));
            this.Write(" </td>\r\n\t\t\t</tr>\r\n\t\t</table>");
            return this.GenerationEnvironment.ToString();
        }

		/// <summary>
		/// Read-only accessors that the template body reads instead of the fields; DeviceName
		/// returns the already relabelled name.
		/// </summary>
		public string DeviceName { get { return this.deviceName; } }
		public string Model { get { return this.model; } }
		public string Version { get { return this.version; } }
		public string LicenseLevel { get { return this.licenseLevel; } }
		public string IsMuted { get { return this.isMuted; } }
		public string EngineStatus { get { return this.engineStatus; } }
		public string Uptime { get { return this.uptime; } }
		public string DeviceTime { get { return this.deviceTime; } }
		/// <summary>
		/// DeviceDutyTime is backed by the dutyTime field; the property and the field have
		/// different names.
		/// </summary>
		public string DeviceDutyTime { get { return this.dutyTime; } }
		public string PowerCycles { get { return this.powerCycles; } }
		public string CoreTemperature { get { return this.coreTemperature; } }
		public bool CoreTemperatureError { get { return this.coreTemperatureError; } }
		public string ChassisTemperature { get { return this.chassisTemperature; } }
		public bool ChassisTemperatureError { get { return this.chassisTemperatureError; } }
		public string DevicesCount { get { return this.devicesCount; } }
		public string CpuLoad { get { return this.cpuLoad; } }
		public string MemoryUsage { get { return this.memoryUsage; } }
		public string LateDatagrams { get { return this.lateDatagrams; } }
		public string FailureMessage { get { return this.failureMessage; } }
		public string BackupStatus { get { return this.backupStatus; } }
		public string DataCollectionStatus { get { return this.dataCollectionStatus; } }
		public string DataTargetStatus { get { return this.dataTargetStatus; } }

		/// <summary>
		/// Starts true so the first emitted row is odd; the flag belongs to the instance and flips
		/// on every NextRowClass call.
		/// </summary>
		private bool firstOdd = true;
		/// <summary>
		/// Returns the class for the current flag and then flips it. Example: three calls return
		/// odd, even, odd, and the next call would return even.
		/// </summary>
		public string NextRowClass() { var result = firstOdd ? "odd" : "even"; firstOdd = !firstOdd; return result; }
    }
}
