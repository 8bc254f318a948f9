namespace SympholightCore.Workflow.Blocks.Parser.Model;

/// <summary>
/// The separator PersistentWorkflowModelUpdater4To5 puts between the converted entries of a
/// device alias. The saved separator is not in the repository; ';' is the list separator the
/// workflow files use elsewhere (legacy string lists).
/// </summary>
public static class LocalwfPropValueConverter<T>
{
    public const string Operator = ";";
}
