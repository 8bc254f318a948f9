using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;

namespace Sympholight
{
    /// <summary>
    /// The dock site of one main window tab (Setup, Content, Output): it holds the tab's split of
    /// tool windows as its child.
    /// </summary>
    internal sealed class TabDockSite : DockSite
    {
        public UIElement Child
        {
            get { return Content as UIElement; }
            set { Content = value; }
        }
    }
}
