using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of one workflow block.
    /// </summary>
    public interface IPersistentWorkflowBlock
    {
        Guid Id { get; set; }
        string TemplateVersion { get; set; }
        string Type { get; set; }
        string DisplayName { get; set; }
        double PosX { get; set; }
        double PosY { get; set; }
        Guid TabView { get; set; }
        Guid TemplateId { get; set; }
        string TargetId { get; set; }
        WorkflowScheduleModes ScheduleMode { get; set; }
        Guid ScheduleInstance { get; set; }
        List<IPersistentWorkflowProperty> Properties { get; set; }
        List<IPersistentWorkflowPort> Ports { get; set; }
        List<IPersistentWorkflowInterchangeableInput> InterchangeableInputs { get; set; }
    }
}
