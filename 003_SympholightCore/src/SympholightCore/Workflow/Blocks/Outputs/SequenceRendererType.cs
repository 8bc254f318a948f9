using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Blocks.Outputs
{
    /// <summary>
    /// Port layout of the sequence renderer; RunInternal matches incoming ports against these
    /// instances by reference.
    /// </summary>
    internal static class SequenceRendererType
    {
        /// <summary>
        /// Position and start position are both scaled by 1000 when applied, so they share the same
        /// input unit.
        /// </summary>
        public static readonly Int64PortDescriptor iosInPosition = new Int64PortDescriptor(name: "Position", displayName: "Position");
        public static readonly Int64PortDescriptor iosInExcludeCollection = new Int64PortDescriptor(name: "ExcludeCollection", displayName: "Exclude collection");
        public static readonly Int64PortDescriptor iosInPriority = new Int64PortDescriptor(name: "Priority", displayName: "Priority");
        public static readonly BoolPortDescriptor iosInLoop = new BoolPortDescriptor(name: "Loop", displayName: "Loop");
        public static readonly Int64PortDescriptor iosInSetStartPosition = new Int64PortDescriptor(name: "SetStartPosition", displayName: "Set start position");

        /// <summary>
        /// Not immutable, so the block's ports can be edited after creation.
        /// </summary>
        public static readonly IBlockType Type = new BlockType(
            name: "SequenceRenderer",
            displayName: "Sequence renderer",
            immutable: false,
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
