namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Texts of the DALI blocks. Their resource table is not part of this source tree, so each text
    /// is its key.
    /// </summary>
    internal static class DaliResources
    {
        public static readonly string ExceptionParameterMustBeSpecified = nameof(ExceptionParameterMustBeSpecified);
        public static readonly string DefaultSceneName = nameof(DefaultSceneName);
        public static readonly string SceneNameIncludingNoPostFix = nameof(SceneNameIncludingNoPostFix);
        public static readonly string GroupBlockSceneSetupDefaultFormula = nameof(GroupBlockSceneSetupDefaultFormula);
        public static readonly string ScenesToStringAbbrevation = nameof(ScenesToStringAbbrevation);
    }
}
