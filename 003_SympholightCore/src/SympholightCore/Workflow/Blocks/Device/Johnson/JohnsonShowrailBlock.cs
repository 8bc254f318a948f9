namespace SympholightCore.Workflow.Blocks.Device.Johnson;

/// <summary>
/// Parts of the Johnson showrail device port identifiers that PersistentWorkflowModelUpdater4To5
/// looks for in connections to a movement block. The saved identifiers are not in the
/// repository, so the member names stand in for them.
/// </summary>
public static class JohnsonShowrailBlock
{
    public const string MOVEHEIGHT = "MOVEHEIGHT";
    public const string MOVELENGTH = "MOVELENGTH";
}
