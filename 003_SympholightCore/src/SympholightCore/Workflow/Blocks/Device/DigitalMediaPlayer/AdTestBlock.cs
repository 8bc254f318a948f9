namespace SympholightCore.Workflow.Blocks.Device.DigitalMediaPlayer;

/// <summary>
/// The removed AD testing block. PersistentWorkflowModelUpdater6To7 drops the media player input
/// and the connections that still point at its file name port. The port's own identifier is not
/// in the repository, so the member name stands in for it.
/// </summary>
public static class AdTestBlock
{
    public const string TESTFILENAME = "TESTFILENAME";
}
