using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of a block port.
    /// </summary>
    public interface IPersistentWorkflowPort
    {
        string Identifier { get; set; }
        string DisplayName { get; set; }
        PortDirection Direction { get; set; }
        PortClass Type { get; set; }
        PortMode Mode { get; set; }
        string ValueType { get; set; }
        List<IPersistentWorkflowModelAttribute> Attributes { get; set; }
        List<Guid> SignalFlags { get; set; }
    }
}
