using System.Windows.Controls;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// The ActionPad GUI editor of the Automation tab (plain control: the main window only creates it and sets it as the ActionPad tab's content).
    /// </summary>
    public class GuiEditorWindow : UserControl
    {
    }
}
