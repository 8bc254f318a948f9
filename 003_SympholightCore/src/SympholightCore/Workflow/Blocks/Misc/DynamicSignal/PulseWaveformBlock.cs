using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.DynamicSignal;

/// <summary>
/// Descriptor of the pulse waveform block; PersistentWorkflowModelUpdater5To6 turns its gate into the event input.
/// Holds only what the workflow model updaters read. The block's own identifiers are not in the
/// repository, so the class and member names stand in for them.
/// </summary>
public static class PulseWaveformBlock
{
    public static readonly BoolPortDescriptor Gate = new BoolPortDescriptor("Gate", "Gate", PortDirection.In);
    public static readonly IBlockType Type = new BlockType("PulseWaveformBlock", "PulseWaveformBlock", false, new IPortDescriptor[] { Gate }, null);
}
