using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// Describes the image block (ImageBlock), the runtime block of an ActionPad web frame: its
    /// visibility and address inputs (each a port or a property) go to the control, and its
    /// visibility and address outputs follow the control. The type, port and property ids are
    /// this tree's own.
    /// </summary>
    internal static class ImageBlockType
    {
        /// <summary>The block type.</summary>
        public static readonly IBlockType BlockType;

        /// <summary>The visibility input.</summary>
        public static readonly InterchangeableInputDescriptor VisibleInput;

        /// <summary>The address input.</summary>
        public static readonly InterchangeableInputDescriptor UrlInput;

        /// <summary>The visibility output.</summary>
        public static readonly BoolPortDescriptor IsVisiblePort;

        /// <summary>The address output.</summary>
        public static readonly StringPortDescriptor CurrentUrlPort;

        static ImageBlockType()
        {
            VisibleInput = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Visible", "Visible", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Visible", "Visible", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Visible"),
                InterchangeableInputType.Port);
            UrlInput = new InterchangeableInputDescriptor(
                new StringPortDescriptor("Url", "Url", PortDirection.In, AllowedPortModes.Passive),
                new StringBlockPropertyDescriptor("Url", "Url", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Url"),
                InterchangeableInputType.Port);
            IsVisiblePort = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            CurrentUrlPort = new StringPortDescriptor("CurrentUrl", "Current url", PortDirection.Out, AllowedPortModes.Active);

            BlockType = new BlockType("ApImageBlock", "Image", true,
                new IPortDescriptor[] { IsVisiblePort, CurrentUrlPort },
                new BlockPropertyDescriptor[0],
                new[] { VisibleInput, UrlInput });
        }
    }
}
