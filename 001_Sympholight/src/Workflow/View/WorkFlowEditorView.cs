using System.Windows.Controls;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// The workflow editor of the Automation tab (plain control: the main window only creates it and sets it as the workflow tab's content).
    /// </summary>
    public class WorkFlowEditorView : UserControl
    {
    }
}
