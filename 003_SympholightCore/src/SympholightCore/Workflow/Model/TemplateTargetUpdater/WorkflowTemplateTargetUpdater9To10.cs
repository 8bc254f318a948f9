using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.ShowManagement.Persistence.Workflow;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model.TemplateTargetUpdater
{
    /// <summary>
    /// Upgrades a template from workflow model 9, template format 0, to model 10. Updaters run one
    /// after another in a chain, each accepting exactly one model version.
    /// </summary>
    public class WorkflowTemplateTargetUpdater9To10 : IPersistentWorkflowTemplateUpdater
    {
        public ReadOnlyCollection<int> GetSupportedWorkflowModelVersions()
        {
            return new List<int>() { 9 }.AsReadOnly();
        }

        public ReadOnlyCollection<int> GetSupportedWorkflowTemplateVersions()
        {
            return new List<int>() { 0 }.AsReadOnly();
        }

		/// <summary>
		/// Updates the content of the template from workflow model version 9 to 10.
		/// </summary>
		/// <param name="previousTemplate">The previous template to update</param>
		/// <returns>True, if the template could be updated, false, if the update was not successful</returns>
        public bool UpdateTemplate(ref IPersistentWorkflowTemplate previousTemplate)
        {
            var previousPersistentTemplate = previousTemplate as PersistentWorkflowTemplate;
            // Templates that are not PersistentWorkflowTemplate, or that are at another version,
            // are rejected without any change.
            if (previousPersistentTemplate == null || (previousPersistentTemplate.TargetWorkflowModelVersion != 9 || previousPersistentTemplate.PersistentWorkflowTemplateVersion != 0))
            {
                return false;
            }

            previousPersistentTemplate.TargetWorkflowModelVersion = 10;
            IPersistentWorkflowContentUpdater updater = new PersistentWorkflowContentUpdater9To10();
            // The blocks, connections and signal flags are passed by ref, so the content updater
            // may replace these collections.
            updater.UpdateContent(ref previousPersistentTemplate.Blocks, ref previousPersistentTemplate.Connections, ref previousPersistentTemplate.SignalFlags);
            return true;
        }
    }
}
