using System;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of a connection from an output port to an input port.
    /// </summary>
    public interface IPersistentWorkflowConnection
    {
        Guid InBlockId { get; set; }
        string InPortIdentifier { get; set; }
        Guid OutBlockId { get; set; }
        string OutPortIdentifier { get; set; }
        Guid SignalFlagId { get; set; }
        bool SignalFlagIdSpecified { get; set; }
        string Color { get; set; }
    }
}
