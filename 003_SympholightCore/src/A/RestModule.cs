namespace A
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System;
    // the text template's generated base: the tree's T4 runtime base
    using RWB = A.TemplateBase;
    
    
    [GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    internal class RestModule : RWB
    {
        private bool rowToggle;
        
        private readonly string failureMessage;
        
        private readonly string successMessage;

        public readonly List<RestModule.Method> Methods = new List<RestModule.Method>();

        public RestModule(string failureMessage = null, string successMessage = null)
        {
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
            this.Write(EHC.H(225669));
            foreach (var restModule in this.Methods)
            {
                this.Write(EHC.H(178441));
                this.Write(this.ToStringHelper.ToStringWithCulture(this.NextRowStyle()));
                this.Write(EHC.H(225905));
                if (restModule.Parameters.Count == 0)
                {
                    this.Write(EHC.H(225988));
                    this.Write(this.ToStringHelper.ToStringWithCulture(restModule.MethodCallLink));
                    this.Write(EHC.H(185277));
                    this.Write(this.ToStringHelper.ToStringWithCulture(restModule.Name));
                    this.Write(EHC.H(226007));
                }
                else
                {
                    this.Write(this.ToStringHelper.ToStringWithCulture(restModule.Name));
                }
                this.Write(EHC.H(226016));
                this.Write(this.ToStringHelper.ToStringWithCulture(restModule.Description));
                this.Write(EHC.H(226117));
                if (restModule.Parameters.Count > 0)
                {
                    this.Write(EHC.H(178441));
                    this.Write(this.ToStringHelper.ToStringWithCulture(this.CurrentRowStyle()));
                    this.Write(EHC.H(226166));
                    this.Write(this.ToStringHelper.ToStringWithCulture(restModule.MethodCallLink));
                    this.Write(EHC.H(226291));
                    foreach (var restModuleParameters in restModule.Parameters)
                    {
                        this.Write(EHC.H(226471));
                        this.Write(this.ToStringHelper.ToStringWithCulture(restModuleParameters.Item1));
                        this.Write(EHC.H(226524));
                        this.Write(this.ToStringHelper.ToStringWithCulture(restModuleParameters.Item1));
                        this.Write(EHC.H(226619));
                        this.Write(this.ToStringHelper.ToStringWithCulture(restModuleParameters.Item2));
                        this.Write(EHC.H(226638));
                        this.Write(this.ToStringHelper.ToStringWithCulture(restModuleParameters.Item3));
                        this.Write(EHC.H(226695));
                    }
                    this.Write(EHC.H(226748));
                }
            }
            this.Write(EHC.H(186792));
            return this.GenerationEnvironment.ToString();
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
            this.rowToggle = !this.rowToggle;
            return (this.rowToggle ? EHC.H(184064) : EHC.H(184057));
        }
        
        public string CurrentRowStyle()
        {
            return (this.rowToggle ? EHC.H(184064) : EHC.H(184057));
        }

        internal sealed class Method
        {
            private readonly string name;

            private readonly string description;

            private readonly string methodCallLink;

            public readonly List<Tuple<string, string, string>> Parameters = new List<Tuple<string, string, string>>();

            public Method(string name, string description, string methodCallLink)
            {
                this.name = name.Replace(EHC.H(157636), EHC.H(202667)).Replace(EHC.H(164006), EHC.H(230994)).Replace(EHC.H(131154), EHC.H(231003));
                this.description = description;
                this.methodCallLink = methodCallLink;
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
            }

            public string Description
            {
                get
                {
                    return this.description;
                }
            }

            public string MethodCallLink
            {
                get
                {
                    return this.methodCallLink;
                }
            }
        }
    }
}
