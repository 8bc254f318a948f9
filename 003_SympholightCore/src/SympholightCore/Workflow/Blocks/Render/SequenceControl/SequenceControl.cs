using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Render.SequenceControl
{
    /// <summary>
    /// Holds the block type of the render sequence-control block: event inputs play, stop, pause,
    /// resume and finish the target sequence, a data input sets its opacity; the outputs carry its
    /// opacity and playback state and relay its playback events.
    /// </summary>
    internal static class SequenceControl
    {
        public static readonly IBlockType Descriptor;

        #region Port Descriptions
        public static readonly EventInPortDescriptor PortPlay = new EventInPortDescriptor("Play", "Play");
        public static readonly EventInPortDescriptor PortStop = new EventInPortDescriptor("Stop", "Stop");
        public static readonly EventInPortDescriptor PortPause = new EventInPortDescriptor("Pause", "Pause");
        public static readonly EventInPortDescriptor PortResume = new EventInPortDescriptor("Resume", "Resume");
        public static readonly EventInPortDescriptor PortFinish = new EventInPortDescriptor("Finish", "Finish");

        /// <summary>
        /// Sets the opacity of the sequence when a value arrives.
        /// </summary>
        public static readonly DoublePortDescriptor PortOpacity = new DoublePortDescriptor("Opacity", "Opacity", PortDirection.In, AllowedPortModes.Passive);
        public static readonly DoublePortDescriptor PortOpacityOut = new DoublePortDescriptor("OpacityOut", "Opacity", PortDirection.Out, AllowedPortModes.Active);

        /// <summary>
        /// The sequence's PlaybackState as its numeric value.
        /// </summary>
        public static readonly Int64PortDescriptor PortPlaybackState = new Int64PortDescriptor("PlaybackState", "Playback State", PortDirection.Out, AllowedPortModes.Active);

        public static readonly EventOutPortDescriptor EventStarted = new EventOutPortDescriptor("Started", "Started");
        public static readonly EventOutPortDescriptor EventStopped = new EventOutPortDescriptor("Stopped", "Stopped");
        public static readonly EventOutPortDescriptor EventPaused = new EventOutPortDescriptor("Paused", "Paused");
        public static readonly EventOutPortDescriptor EventResumed = new EventOutPortDescriptor("Resumed", "Resumed");
        public static readonly EventOutPortDescriptor EventCompleted = new EventOutPortDescriptor("Completed", "Completed");
        #endregion

        static SequenceControl()
        {
            Descriptor = new BlockType("RenderSequenceControl", "Sequence Control",
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    PortPlay,
                    PortStop,
                    PortPause,
                    PortResume,
                    PortFinish,
                    PortOpacity,
                    PortOpacityOut,
                    PortPlaybackState,
                    EventStarted,
                    EventStopped,
                    EventPaused,
                    EventResumed,
                    EventCompleted
                });
        }
    }
}
