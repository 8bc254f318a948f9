using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    /// <summary>
    /// The output ports of the DALI group block; the static constructor in DaliGroupBlock.cs
    /// assigns them before it builds the block type.
    /// </summary>
    public static partial class DaliGroupBlock
    {
        public static readonly DoublePortDescriptor TargetArcValueOut;
        public static readonly DoublePortDescriptor TargetHueValueOut;
        public static readonly DoublePortDescriptor TargetSaturationValueOut;
        public static readonly Int64PortDescriptor TargetColorTemperatureOut;
        public static readonly Int64PortDescriptor SceneNumberOut;
        public static readonly StringPortDescriptor StateTextOut;

        // The event inputs under the names the runtime block reads them by, in the order of its
        // command handling.
        internal static EventInPortDescriptor OffIn => EventIn1;
        internal static EventInPortDescriptor StandbyIn => EventIn2;
        internal static EventInPortDescriptor MinimumLevelIn => EventIn3;
        internal static EventInPortDescriptor MaximumLevelIn => EventIn4;
        internal static EventInPortDescriptor StepDownIn => EventIn5;
        internal static EventInPortDescriptor StepUpIn => EventIn6;
        internal static EventInPortDescriptor StepDownAndOffIn => EventIn7;
        internal static EventInPortDescriptor OnIn => EventIn8;
        internal static EventInPortDescriptor StepOnIn => EventIn9;
        internal static EventInPortDescriptor StepOffIn => EventIn10;
        internal static EventInPortDescriptor StepDownAndOnIn => EventIn11;
        internal static EventInPortDescriptor ToggleIn => EventIn12;
        internal static EventInPortDescriptor GoToLastActiveLevelIn => EventIn13;
        internal static EventInPortDescriptor ResetIn => EventIn14;
        internal static EventInPortDescriptor RefreshIn => EventIn15;
        internal static EventInPortDescriptor ToggleSceneIn => EventIn16;
    }
}
