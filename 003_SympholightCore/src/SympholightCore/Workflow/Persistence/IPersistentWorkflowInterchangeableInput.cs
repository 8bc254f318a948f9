using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of an input that holds either a property or a port.
    /// </summary>
    public interface IPersistentWorkflowInterchangeableInput
    {
        InterchangeableInputType Type { get; set; }
        IPersistentWorkflowProperty Property { get; set; }
        IPersistentWorkflowPort Port { get; set; }
    }
}
