/*
 * Dock site that copies the command bindings of its MainWindow ancestor into each floating window
 * it initializes, so commands bound on the main window also resolve there.
 */
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Media;

namespace Sympholight;

internal sealed class ExtendedDockSite : DockSite
{
    protected override void InitializeFloatingWindow(Window window)
    {
        base.InitializeFloatingWindow(window);
        CopyCommandBindings(this.GetAncestor<MainWindow>(), window);
    }

    private static void CopyCommandBindings(UIElement element, Window w)
    {
        // If there is no MainWindow ancestor, nothing is copied.
        if (element != null && w != null)
        {
            foreach (CommandBinding commandBinding in element.CommandBindings)
            {
                w.CommandBindings.Add(commandBinding);
            }
        }
    }
}
