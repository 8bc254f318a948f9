using System.Windows.Controls;

namespace Sympholight.ContentTab.Scenes.SceneTree
{
    /// <summary>
    /// The scene tree in the Content tab's library tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class TreeListBox : UserControl
    {
    }
}
