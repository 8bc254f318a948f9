/*
 * Declares an output-only position block type with an active Int64 position port and an event
 * output, built in the static constructor from StringTable entries.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Playback
{
    internal static class PositionOutputType
    {
        public static readonly IBlockType Type;

        public static readonly Int64PortDescriptor iosOutPosition;
        public static readonly EventOutPortDescriptor iosOutEvent;

        static PositionOutputType()
        {
            iosOutPosition = new Int64PortDescriptor(StringTable.Get(21963), StringTable.Get(22004), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            iosOutEvent = new EventOutPortDescriptor(StringTable.Get(22023), StringTable.Get(22062), null);

            // The position output pushes its value on resume after a pause, as the value outputs
            // of the playback control and position control types do.
            iosOutPosition.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue) });

            Type = new BlockType(
                StringTable.Get(22105),
                StringTable.Get(22170),
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    iosOutPosition,
                    iosOutEvent
                }
            );
        }
    }
}
