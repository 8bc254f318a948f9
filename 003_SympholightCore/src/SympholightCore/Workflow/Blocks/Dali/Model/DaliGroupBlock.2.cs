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
    }
}
