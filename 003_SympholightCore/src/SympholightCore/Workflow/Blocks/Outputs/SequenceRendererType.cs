/*
 * Declares the sequence renderer block type with five input ports: four carry Int64 values and one
 * carries a bool, each with an identifier and a display name.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Blocks.Outputs
{
    internal static class SequenceRendererType
    {
        /// <summary>
        /// SequenceRenderer compares incoming descriptors against these fields by reference, so
        /// each must stay a single shared instance.
        /// </summary>
        public static readonly Int64PortDescriptor iosInPosition = new Int64PortDescriptor("Position", "Position", PortDirection.In);
        public static readonly Int64PortDescriptor iosInExcludeCollection = new Int64PortDescriptor("ExcludeCollection", "Exclude collection", PortDirection.In);
        public static readonly Int64PortDescriptor iosInPriority = new Int64PortDescriptor("Priority", "Priority", PortDirection.In);
        public static readonly BoolPortDescriptor iosInLoop = new BoolPortDescriptor("Loop", "Loop", PortDirection.In);
        public static readonly Int64PortDescriptor iosInSetStartPosition = new Int64PortDescriptor("SetStartPosition", "Set start position", PortDirection.In);

        /// <summary>
        /// Port values are not fetched and pushed when a connection is made. The array lists all
        /// five inputs.
        /// </summary>
        public static readonly IBlockType Type = new BlockType(
            "SequenceRenderer",
            "Sequence renderer",
            fetchAndPropagatePortValuesOnConnect: false,
            ports: new IPortDescriptor[]
            {
                iosInPosition,
                iosInExcludeCollection,
                iosInPriority,
                iosInLoop,
                iosInSetStartPosition
            }
        );
    }
}
