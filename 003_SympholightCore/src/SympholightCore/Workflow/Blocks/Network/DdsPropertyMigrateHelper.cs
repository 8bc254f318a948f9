namespace SympholightCore.Workflow.Blocks.Network;

/// <summary>
/// Names of the numbered DDS field properties PersistentWorkflowModelUpdater4To5 reads and
/// writes. A field property identifier is the property identifier followed by the field number
/// (the updater reads the number back from the trailing digits). The saved name of the default
/// value properties is not in the repository, so the member name stands in for it.
/// </summary>
public static class DdsPropertyMigrateHelper
{
    public const string DdsFieldIdentifierTemplate = "{0}{1}";
    public const string DdsDefaultValue = "DdsDefaultValue";
}
