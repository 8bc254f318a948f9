using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Flow.Sequence
{
    /// <summary>
    /// Describes the mutex group block: event inputs play, stop, pause or continue the target
    /// group's current sequence or step to the previous or next one, a number goes to a sequence
    /// (1-based); looping the group and going on with the next sequence are each a port or a
    /// property. Its runtime is MutexRuntimeBlock; its ids are this tree's own.
    /// </summary>
    internal static class MutexGroupDescriptor
    {
        public static readonly IBlockType Descriptor;
        public static readonly EventInPortDescriptor Play = new EventInPortDescriptor("Play", "Play");
        public static readonly EventInPortDescriptor Stop = new EventInPortDescriptor("Stop", "Stop");
        public static readonly EventInPortDescriptor Pause = new EventInPortDescriptor("Pause", "Pause");
        public static readonly EventInPortDescriptor Continue = new EventInPortDescriptor("Continue", "Continue");
        public static readonly EventInPortDescriptor PreviousSequenceItem = new EventInPortDescriptor("PreviousSequence", "Previous Sequence");
        public static readonly EventInPortDescriptor NextSequenceItem = new EventInPortDescriptor("NextSequence", "Next Sequence");
        public static readonly Int64PortDescriptor Goto = new Int64PortDescriptor("GotoSequence", "Go to Sequence", PortDirection.In, AllowedPortModes.Passive);
        public static readonly InterchangeableInputDescriptor LoopSequenceProperty;
        public static readonly InterchangeableInputDescriptor AutoPlayNextSequenceItemProperty;

        static MutexGroupDescriptor()
        {
            LoopSequenceProperty = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("LoopGroup", "Loop Group", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("LoopGroup", "Loop Group", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Loop Group"),
                InterchangeableInputType.Property);
            AutoPlayNextSequenceItemProperty = new InterchangeableInputDescriptor(
                new BoolPortDescriptor("ContinueWithNextSequence", "Continue with Next Sequence", PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor("ContinueWithNextSequence", "Continue with Next Sequence", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Continue with Next Sequence"),
                InterchangeableInputType.Property);

            Descriptor = new BlockType("MutexGroup", "Mutex Group", false,
                new IPortDescriptor[] { Play, Stop, Pause, Continue, PreviousSequenceItem, NextSequenceItem, Goto },
                new BlockPropertyDescriptor[0],
                new[] { LoopSequenceProperty, AutoPlayNextSequenceItemProperty });
        }
    }
}
