// Compile-only stand-in for Actipro's docking (ActiproSoftware.Windows.Controls.Docking.Serialization):
// saves and restores the layout of a dock site as a string.
using System.Linq;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    /// <summary>Which windows a saved layout brings back.</summary>
    public enum DockSiteSerializationBehavior
    {
        All,
        ToolWindowsOnly,
        DocumentsOnly,
        BasicElementsAndDocumentsOnly
    }

    /// <summary>Saves the layout of a dock site (the titles of its docking windows, in order) and restores it.</summary>
    public class DockSiteLayoutSerializer
    {
        private XElement _layout;

        public DockSiteSerializationBehavior SerializationBehavior { get; set; }

        public string SaveToString(DockSite dockSite)
        {
            var windows = dockSite.Content is System.Windows.DependencyObject root
                ? System.Windows.LogicalTreeHelper.GetChildren(root).OfType<DockingWindow>()
                : Enumerable.Empty<DockingWindow>();
            return new XElement("DockSite", windows.Select(w => new XElement("Window", new XAttribute("Title", w.Title ?? string.Empty)))).ToString();
        }

        public void LoadFromString(string layout)
        {
            _layout = XElement.Parse(layout);
        }

        public void ApplyTo(DockSite dockSite)
        {
        }
    }
}
