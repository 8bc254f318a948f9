using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Property of the value input blocks: whether only a changed value fires the update event.
    /// </summary>
    internal static class DaliValueInputRequestUpdate
    {
        public static readonly BoolBlockPropertyDescriptor RequestUpdateProperty =
            new BoolBlockPropertyDescriptor("RequestUpdate", "RequestUpdate", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty);
    }
}
