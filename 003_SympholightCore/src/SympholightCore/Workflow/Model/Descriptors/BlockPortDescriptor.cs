namespace SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// Naming of numbered dynamic ports: the identifier of dynamic port n is the template formatted
/// with n (PersistentWorkflowModelUpdater4To5 reads the number back from the trailing digits).
/// The saved prefix is not in the repository; "DynamicPort" stands in for it.
/// </summary>
public static class BlockPortDescriptor
{
    public const string DynamicPortDisplayNameTemplate = "DynamicPort{0}";
}
