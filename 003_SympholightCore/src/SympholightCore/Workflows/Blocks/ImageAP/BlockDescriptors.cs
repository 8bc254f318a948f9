using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflows.Blocks.ImageAP
{
    /// <summary>
    /// Describes the ActionPad image block (ImageAPBlock): its image input (the name of an image
    /// of the media library) and visibility input, each a port or a property, go to the image
    /// control; its outputs follow the control's visibility and image. The type, port and property
    /// ids are this tree's own.
    /// </summary>
    internal static class BlockDescriptors
    {
        public static readonly IBlockType ImageAP;

        /// <summary>The image input: the display name of a media library image.</summary>
        public static readonly InterchangeableInputDescriptor ImageAPImage;

        /// <summary>The visibility input.</summary>
        public static readonly InterchangeableInputDescriptor ImageAPIsVisible;

        /// <summary>The control's visibility.</summary>
        public static readonly BoolPortDescriptor ImageAPIsVisiblePort;

        /// <summary>The control's image.</summary>
        public static readonly StringPortDescriptor ImageAPMLImagePathPort;

        static BlockDescriptors()
        {
            ImageAPImage = new InterchangeableInputDescriptor(
                new StringPortDescriptor("Image", "Image", PortDirection.In, AllowedPortModes.Passive),
                new StringBlockPropertyDescriptor("Image", "Image", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Image"),
                InterchangeableInputType.Port);
            ImageAPIsVisible = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Visible", "Visible", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Visible", "Visible", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Visible"),
                InterchangeableInputType.Port);
            ImageAPIsVisiblePort = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            ImageAPMLImagePathPort = new StringPortDescriptor("CurrentImage", "Current image", PortDirection.Out, AllowedPortModes.Active);

            ImageAP = new BlockType("ImageAP", "Image", true,
                new IPortDescriptor[] { ImageAPIsVisiblePort, ImageAPMLImagePathPort },
                new BlockPropertyDescriptor[0],
                new[] { ImageAPImage, ImageAPIsVisible });
        }
    }
}
