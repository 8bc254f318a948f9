namespace SympholightCore.Workflow.Blocks.Parser.Model;

/// <summary>
/// Converts the '+' and '-' characters of a vertical movement device alias into showrail device
/// property entries, one per character position (PersistentWorkflowModelUpdater4To5). The saved
/// text of these entries is not in the repository; each entry is the character followed by its
/// position.
/// </summary>
public static class PlusMinusPropConverter
{
    public const string MultiplierTemplate = "+{0}";
    public const string DividerTemplate = "-{0}";
}
