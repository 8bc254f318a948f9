namespace SympholightCore.Workflow.Blocks.Misc.DynamicSignal;

/// <summary>
/// Helpers for the dynamic signal blocks (the ramp and waveform blocks of this namespace).
/// </summary>
public static class DynamicSignalUtil
{
    /// <summary>
    /// Whether a block of the given type gets the absolute input (EcAbsolute) when a version 4
    /// workflow is updated: true for the dynamic signal blocks.
    /// </summary>
    public static bool NeedsAbsolutePort(string blockType)
    {
        return blockType == CircadianRampBlock.Type.Identifier
            || blockType == CustomRampBlock.Type.Identifier
            || blockType == PulseWaveformBlock.Type.Identifier;
    }
}
