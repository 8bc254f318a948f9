namespace A
{
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class TaskModule : TaskModuleBase
    {
        private readonly string taskId;
        
        private readonly string taskExecuteText;

        private readonly string taskDescription;

        private readonly string failureMessage;

        private readonly string successMessage;

        public TaskModule(string taskId, string taskExecuteText, string taskDescription, string failureMessage = null, string successMessage = null)
        {
            this.taskId = taskId;
            this.taskExecuteText = taskExecuteText;
            this.taskDescription = taskDescription;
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
            this.Write(EHC.H(202680));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.TaskDescription));
            this.Write(EHC.H(202926));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.TaskExecuteText));
            this.Write(EHC.H(202999));
            this.Write(this.ToStringHelper.ToStringWithCulture(this.TaskId));
            this.Write(EHC.H(203108));
            return this.GenerationEnvironment.ToString();
        }
        
        public string TaskId
        {
            get
            {
                return this.taskId;
            }
        }
        
        public string TaskExecuteText
        {
            get
            {
                return this.taskExecuteText;
            }
        }
        
        public string TaskDescription
        {
            get
            {
                return this.taskDescription;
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
    }
}
