namespace SympholightCore.Workflow.Blocks.Parser.Model;

/// <summary>
/// Converts the '*' and '/' characters of a horizontal movement device alias into showrail device
/// property entries, one per character position (PersistentWorkflowModelUpdater4To5). The saved
/// text of these entries is not in the repository; each entry is the character followed by its
/// position.
/// </summary>
public static class LocalwfVelocityPropConverter
{
    public const string MultiplierTemplate = "*{0}";
    public const string DividerTemplate = "/{0}";

    /// <summary>Message of the error for an alias character that cannot be converted: {0} the character, {1} the property, {2} the block.</summary>
    public const string ErrorDescriptionTemplate = "Character '{0}' of property {1} of block '{2}' cannot be converted.";
}
