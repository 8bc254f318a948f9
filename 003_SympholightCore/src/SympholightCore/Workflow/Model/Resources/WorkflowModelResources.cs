namespace SympholightCore.Workflow.Model.Resources
{
    /// <summary>
    /// Texts of the workflow model.
    /// </summary>
    public static class WorkflowModelResources
    {
        public const string PortAttributeSubTypeInvalid = "The type is not a port attribute.";
        public const string PortAttributeInvalidType = "The port attribute type is not registered.";
        public const string UserBlockCategory = "User";
    }
}
