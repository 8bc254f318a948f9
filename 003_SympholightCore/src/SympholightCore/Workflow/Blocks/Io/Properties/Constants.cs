namespace SympholightCore.Workflow.Blocks.Io.Properties;

/// <summary>
/// Identifiers of the version 3 I/O block ports, properties and content objects that
/// PersistentWorkflowModelUpdater3To4 looks for. Holds only what that updater reads; the saved
/// identifiers are not in the repository, so the member names stand in for them.
/// </summary>
public static class Constants
{
    public const string ConfigurationIn = "ConfigurationIn";
    public const string ConfigurationModeId = "ConfigurationModeId";
    public const string CueChannelId = "CueChannelId";
    public const string DefaultValueId = "DefaultValueId";
    public const string DoubleOutputPortId = "DoubleOutputPortId";
    public const string DynamicConfiguration = "DynamicConfiguration";
    public const string DynamicConfigurationPortId = "DynamicConfigurationPortId";
    public const string SceneChannelId = "SceneChannelId";
    public const string Script = "Script";
    public const string StringInputPortId = "StringInputPortId";
}
