using A;
using System.CodeDom.Compiler;

namespace SympholightCore.Templates
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "16.0.0.0")]
    internal class DiskSpacePage : DiskSpacePageBase
    {
        private readonly int usedSpace;
        private readonly string availableSpaceDescription;
        private readonly string successMessage;

        public DiskSpacePage(int usedSpace, string availableSpaceDescription, string successMessage = null)
        {
            this.usedSpace = usedSpace;
            this.availableSpaceDescription = availableSpaceDescription;
            this.successMessage = successMessage;
        }

        public virtual string TransformText()
        {
            if (!string.IsNullOrEmpty(SuccessMessage))
            {
                Write(WSW.P(175974));
                Write(ToStringHelper.ToStringWithCulture(SuccessMessage));
                Write(WSW.P(175941));
            }
            Write(WSW.P(268823));
            Write(ToStringHelper.ToStringWithCulture(AvailableSpaceDescription));
            Write(WSW.P(268973));
            Write(ToStringHelper.ToStringWithCulture(UsedSpace));
            Write(WSW.P(269084));
            return GenerationEnvironment.ToString();
        }

        public int UsedSpace
        {
            get { return usedSpace; }
        }

        public string AvailableSpaceDescription
        {
            get { return availableSpaceDescription; }
        }

        public string SuccessMessage
        {
            get { return successMessage; }
        }
    }
}
