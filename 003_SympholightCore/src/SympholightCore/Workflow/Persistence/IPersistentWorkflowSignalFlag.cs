using System;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of a signal flag.
    /// </summary>
    public interface IPersistentWorkflowSignalFlag
    {
        Guid Id { get; set; }
        string Name { get; set; }
        string Color { get; set; }
    }
}
