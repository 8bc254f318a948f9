/*
 * Imports a workflow template from a file; the bool result reports the outcome and the template
 * comes back through out. Template updaters are registered separately.
 */
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.ShowManagement.Persistence
{
    public interface IPersistentWorkflowTemplateImporter
    {
        void RegisterWorkflowTemplateUpdater(IPersistentWorkflowTemplateUpdater templateUpdater);
        bool Import(string filePath, out IPersistentWorkflowTemplate importedTemplate);
    }
}
