using System.Collections.ObjectModel;

namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Moves a saved template from one workflow model version to the next.
    /// </summary>
    public interface IPersistentWorkflowTemplateUpdater
    {
        ReadOnlyCollection<int> GetSupportedWorkflowModelVersions();
        ReadOnlyCollection<int> GetSupportedWorkflowTemplateVersions();
        bool UpdateTemplate(ref IPersistentWorkflowTemplate previousTemplate);
    }
}
