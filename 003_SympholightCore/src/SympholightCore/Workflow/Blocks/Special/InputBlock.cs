using SympholightCore.Content.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Special
{
    /// <summary>
    /// Shared descriptors of the content object input block, which writes the value of its data port into a property of a content object. The type declares
    /// no fixed ports; the designer adds the data port, the property naming the content object
    /// property and the optional execution input.
    /// </summary>
    internal static class InputBlock
    {
        /// <summary>
        /// The content object the block works on (any content class).
        /// </summary>
        public static readonly ContentObjectBlockPropertyDescriptor ContentObjectProperty = new ContentObjectBlockPropertyDescriptor(
            "ContentObject",
            "Content object",
            ContentObjectDataTypeDynamicInstanceSource.UnfilteredType,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "The content object whose property the block uses.",
            "Content object");

        /// <summary>
        /// Type
        /// </summary>
        public static readonly IBlockType Type = new BlockType("InputBlock", "Input", false, new IPortDescriptor[0], new BlockPropertyDescriptor[] { ContentObjectProperty });
    }
}
