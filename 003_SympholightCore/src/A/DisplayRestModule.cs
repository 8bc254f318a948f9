namespace A
{
    using System.CodeDom.Compiler;
    using System;
    
    
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class DisplayRestModule : DisplayRestModuleBase
    {
        private readonly string deviceName;
        
        private readonly string engineFps;

        private readonly bool autoRestoreShow;

        private readonly bool automaticNodeReplacementMode;

        private readonly string maximumLogFileAge;

        private readonly bool logDebugToFile;

        private readonly bool isEbusLoggingEnabled;

        private readonly string failureMessage;

        private readonly string successMessage;

        private bool rowToggle = true;

        public DisplayRestModule(string deviceName, string engineFps, bool autoRestoreShow, bool automaticNodeReplacementMode, string maximumLogFileAge, bool logDebugToFile, bool isEbusLoggingEnabled, string failureMessage = null, string successMessage = null)
        {
            this.deviceName = deviceName.Replace(EHC.H(157636), EHC.H(202667));
            this.engineFps = engineFps;
            this.autoRestoreShow = autoRestoreShow;
            this.automaticNodeReplacementMode = automaticNodeReplacementMode;
            this.maximumLogFileAge = maximumLogFileAge;
            this.logDebugToFile = logDebugToFile;
            this.isEbusLoggingEnabled = isEbusLoggingEnabled;
            this.failureMessage = failureMessage;
            this.successMessage = successMessage;
        }

        /// <summary>
        /// Create the template
        /// </summary>
        public virtual string TransformText()
        {
            if (!(string.IsNullOrEmpty(this.FailureMessage)))
            {
                this.Write(EHC.H(177345));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.FailureMessage));
                this.Write(EHC.H(177390));
            }
            this.Write(EHC.H(138575));
            if (!(string.IsNullOrEmpty(this.SuccessMessage)))
            {
                this.Write(EHC.H(177423));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.SuccessMessage));
                this.Write(EHC.H(177390));
            }
            this.Write(EHC.H(177472));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(192299));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.DeviceName));
            this.Write(EHC.H(192731));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(193155));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.EngineFps));
            this.Write(EHC.H(193607));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(193953));
            this.Write(this.ToStringHelper.ToStringWithCulture(AutoRestoreShow ? EHC.H(178138) : EHC.H(138112)));
            this.Write(EHC.H(194357));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(194703));
            this.Write(this.ToStringHelper.ToStringWithCulture(AutomaticNodeReplacementMode ? EHC.H(178138) : EHC.H(138112)));
            this.Write(EHC.H(195207));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(195583));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.MaximumLogFileAge));
            this.Write(EHC.H(196083));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(196427));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.LogDebugToFile ? EHC.H(178138) : EHC.H(138112)));
            this.Write(EHC.H(196843));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(197237));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.IsEbusLoggingEnabled ? EHC.H(178138) : EHC.H(138112)));
            this.Write(EHC.H(197663));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(198837));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(200143));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
            this.Write(EHC.H(201463));
            return this.GenerationEnvironment.ToString();
        }

        public string DeviceName
        {
            get
            {
                return this.deviceName;
            }
        }
        
        public string EngineFps
        {
            get
            {
                return this.engineFps;
            }
        }

        public bool AutoRestoreShow
        {
            get
            {
                return this.autoRestoreShow;
            }
        }

        public bool AutomaticNodeReplacementMode
        {
            get
            { 
                return this.automaticNodeReplacementMode;
            }
        }
        
        public string MaximumLogFileAge
        {
            get
            {
                return this.maximumLogFileAge;
            }
        }
        
        public bool LogDebugToFile
        {
            get
            {
                return this.logDebugToFile;
            }
        }
        
        public bool IsEbusLoggingEnabled
        {
            get
            {
                return this.isEbusLoggingEnabled;
            }
        }
        
        public string FailureMessage
        {
            get
            {
                return this.failureMessage;
            }
        }
        
        public string SuccessMessage
        {
            get
            {
                return this.successMessage;
            }
        }

        public string NextRowStyle()
        {
            string returnValue = this.rowToggle ? EHC.H(184064) : EHC.H(184057);
            this.rowToggle = !this.rowToggle;
            return returnValue;
        }
    }
}
