// Compile-only stand-in for Actipro's ribbon: the ribbon menu, a list of menu items.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>A ribbon menu; its items are the menu's buttons and separators.</summary>
    public class Menu : ItemsControl
    {
    }
}
