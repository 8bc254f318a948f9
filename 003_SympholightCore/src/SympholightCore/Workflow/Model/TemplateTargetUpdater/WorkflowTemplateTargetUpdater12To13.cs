/*
 * Migrates a persisted workflow template from model version 12 to 13. It checks the template's
 * versions, raises the model version, then passes the blocks, connections and signal flags to
 * PersistentWorkflowContentUpdater12To13.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.ShowManagement.Persistence.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model.TemplateTargetUpdater
{
    public class WorkflowTemplateTargetUpdater12To13 : IPersistentWorkflowTemplateUpdater
    {
        public ReadOnlyCollection<int> GetSupportedWorkflowModelVersions()
        {
            return new List<int>() { 12 }.AsReadOnly();
        }

        public ReadOnlyCollection<int> GetSupportedWorkflowTemplateVersions()
        {
            return new List<int>() { 0 }.AsReadOnly();
        }

        public bool UpdateTemplate(ref IPersistentWorkflowTemplate previousTemplate)
        {
            var previousPersistentTemplate = previousTemplate as PersistentWorkflowTemplate;
            // Returns false and leaves the template alone unless it is a
            // PersistentWorkflowTemplate at model version 12 and template version 0.
            if (previousPersistentTemplate == null || (previousPersistentTemplate.TargetWorkflowModelVersion != 12 || previousPersistentTemplate.PersistentWorkflowTemplateVersion != 0))
            {
                return false;
            }

            // The version is set before the content update runs.
            previousPersistentTemplate.TargetWorkflowModelVersion = 13;
            IPersistentWorkflowContentUpdater updater = new PersistentWorkflowContentUpdater12To13();
            // The three members go by ref, so the content updater may replace the collections
            // themselves as well as their contents.
            updater.UpdateContent(ref previousPersistentTemplate.Blocks, ref previousPersistentTemplate.Connections, ref previousPersistentTemplate.SignalFlags);
            return true;
        }
    }
}
