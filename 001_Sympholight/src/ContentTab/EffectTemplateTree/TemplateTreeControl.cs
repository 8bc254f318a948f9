using System.Windows.Controls;

namespace Sympholight.ContentTab.EffectTemplateTree
{
    /// <summary>
    /// The effect template tree in the Content tab's library tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class TemplateTreeControl : UserControl
    {
    }
}
