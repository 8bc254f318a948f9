using System;
using System.Collections.Generic;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved form of a workflow template: its blocks, connections and signal flags.
    /// </summary>
    public interface IPersistentWorkflowTemplate
    {
        IBlockType Type { get; }
        Guid TabId { get; set; }
        Guid TemplateId { get; set; }
        Guid TemplateBlockId { get; set; }
        string Name { get; set; }
        string Category { get; set; }
        int PersistentWorkflowTemplateVersion { get; set; }
        int TargetWorkflowModelVersion { get; set; }
        int Version { get; set; }
        List<PersistentWorkflowBlock> Blocks { get; set; }
        List<PersistentWorkflowConnection> Connections { get; set; }
        List<PersistentWorkflowSignalFlag> SignalFlags { get; set; }
        bool HasUnsavedUpdaterChanges { get; set; }
        IPersistentWorkflowTemplate GetDeepCopy();
    }
}
