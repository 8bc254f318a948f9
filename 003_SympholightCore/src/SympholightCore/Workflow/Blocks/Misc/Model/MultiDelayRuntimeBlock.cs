/*
 * Describes a runtime block type with one double output and one string property "PropertyId"
 * defaulting to "3". The output's identifier is copied from the design-time ValueOut port so the
 * two match, and the static constructor builds the type from these two descriptors.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Runtime;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Describes the runtime block type of the MultiDelay block.
    /// </summary>
    internal static class MultiDelayRuntimeBlock
    {
        public static string Name;

        public static readonly IBlockType Type;

        /// <summary>
        /// Reuses ValueOutPort's identifier but declares the runtime output as a double, while the
        /// design-time port may also carry Int64 or String.
        /// </summary>
        public static readonly DoublePortDescriptor OutputPort = new DoublePortDescriptor(MultiDelayBlock.ValueOutPort.Identifier, "Output", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
        public static readonly StringBlockPropertyDescriptor PropertyIdProperty = new StringBlockPropertyDescriptor("PropertyId", MultiDelayBlock.HoldTimeIndexPrefix, "3", WorkflowPropertyAccess.DesignTimeRuntimeReadable, MultiDelayBlock.HoldTimeIndexPrefix, null);

        static MultiDelayRuntimeBlock()
        {
            IPortDescriptor[] ports = { OutputPort };
            BlockPropertyDescriptor[] properties = { PropertyIdProperty };

            Type = new BlockType("MultiDelayModel", "Sends out a 'Hello World!' message", true, ports, properties);
        }

    }
}
