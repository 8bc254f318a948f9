namespace SympholightCore.Devices;

/// <summary>
/// Type identifier of the old fade-channel-until-less block whose mode PersistentWorkflowModelUpdater10To11 remaps.
/// The identifier follows the naming of the old block types in PersistentWorkflowModelUpdater10To11, the only place that names
/// this block; the block itself is not in the repository.
/// </summary>
public static class FadeChannelUntilLess
{
    public const string Identifier = "Torverex.Scripting.Block.FadeChannelUntilLess";
}
