using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.Configuration
{
    /// <summary>
    /// Describes the ActionPad label block (WfbApLabelConfiguration): its text and enabled inputs
    /// (each a port or a property) go to the label, whose visibility follows enabled; its outputs
    /// follow the label's text and visibility. The type, port and property ids are this tree's own.
    /// </summary>
    internal static class WApLabelConfiguration
    {
        public static readonly IBlockType Instance;

        /// <summary>The enabled input: shows or hides the label.</summary>
        public static readonly InterchangeableInputDescriptor Enabled;

        /// <summary>The text input.</summary>
        public static readonly InterchangeableInputDescriptor Text;

        /// <summary>The label's visibility.</summary>
        public static readonly BoolPortDescriptor VisibleOutput;

        /// <summary>The label's text.</summary>
        public static readonly StringPortDescriptor TextOutput;

        static WApLabelConfiguration()
        {
            Enabled = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("Enabled", "Enabled", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("Enabled", "Enabled", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Enabled"),
                InterchangeableInputType.Port);
            Text = new InterchangeableInputDescriptor(
                new StringPortDescriptor("Text", "Text", PortDirection.In, AllowedPortModes.Passive),
                new StringBlockPropertyDescriptor("Text", "Text", string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Text"),
                InterchangeableInputType.Port);
            VisibleOutput = new BoolPortDescriptor("IsVisible", "Is visible", PortDirection.Out, AllowedPortModes.Active);
            TextOutput = new StringPortDescriptor("CurrentText", "Current text", PortDirection.Out, AllowedPortModes.Active);

            Instance = new BlockType("ApLabelConfiguration", "Label", true,
                new IPortDescriptor[] { VisibleOutput, TextOutput },
                new BlockPropertyDescriptor[0],
                new[] { Enabled, Text });
        }
    }
}
