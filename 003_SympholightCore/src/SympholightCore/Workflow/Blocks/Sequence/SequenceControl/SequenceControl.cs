using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Sequence.SequenceControl
{
    /// <summary>
    /// Holds the block type of the cue-navigation block: event inputs go to the next or previous
    /// cue of the target sequence, a data input goes to a cue by its number (1-based); the outputs
    /// carry the current cue number and relay the sequence's cue events.
    /// </summary>
    internal static class SequenceControl
    {
        public static readonly IBlockType Descriptor;

        #region Port Descriptions
        public static readonly EventInPortDescriptor PortNextCue = new EventInPortDescriptor("NextCue", "Next Cue");
        public static readonly EventInPortDescriptor PortPreviousCue = new EventInPortDescriptor("PreviousCue", "Previous Cue");

        /// <summary>
        /// Goes to the cue of this number when a value arrives.
        /// </summary>
        public static readonly Int64PortDescriptor PortSequenceCue = new Int64PortDescriptor("Cue", "Cue", PortDirection.In, AllowedPortModes.Passive);
        public static readonly Int64PortDescriptor PortSequenceCueOut = new Int64PortDescriptor("CueOut", "Cue", PortDirection.Out, AllowedPortModes.Active);

        public static readonly EventOutPortDescriptor EventSequenceCueChanged = new EventOutPortDescriptor("CueChanged", "Cue Changed");
        public static readonly EventOutPortDescriptor EventSequenceCueCompleted = new EventOutPortDescriptor("CueCompleted", "Cue Completed");
        #endregion

        static SequenceControl()
        {
            Descriptor = new BlockType("SequenceCueControl", "Sequence Cue Control",
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    PortNextCue,
                    PortPreviousCue,
                    PortSequenceCue,
                    PortSequenceCueOut,
                    EventSequenceCueChanged,
                    EventSequenceCueCompleted
                });
        }
    }
}
