// Compile-only stand-in for Actipro's docking: the dock site, docking windows and their containers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>The root of a docking layout.</summary>
    public class DockSite : ContentControl
    {
        /// <summary>Called for each window that a docking window floats in, before it is shown.</summary>
        protected virtual void InitializeFloatingWindow(Window window)
        {
            window.Owner = Window.GetWindow(this);
        }
    }

    /// <summary>A window that docks in a dock site.</summary>
    public abstract class DockingWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(DockingWindow));

        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register(
            nameof(CanClose), typeof(bool?), typeof(DockingWindow));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool? CanClose
        {
            get => (bool?)GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        /// <summary>Closes the window (compile-only: there is no dock site that shows it).</summary>
        public void Close()
        {
        }

        /// <summary>Brings the window to the front (compile-only).</summary>
        public void Activate()
        {
        }

        /// <summary>Docks the window in a container (compile-only).</summary>
        public void Attach(ItemsControl container)
        {
        }

        /// <summary>Removes the window from its dock site for good (compile-only).</summary>
        public void Destroy()
        {
        }
    }

    /// <summary>A tool window.</summary>
    public class ToolWindow : DockingWindow
    {
        public ToolWindow()
        {
        }

        public ToolWindow(DockSite dockSite)
        {
        }
    }

    /// <summary>A document window.</summary>
    public class DocumentWindow : DockingWindow
    {
    }

    /// <summary>Splits its children side by side or one above the other.</summary>
    public class SplitContainer : StackPanel
    {
    }

    /// <summary>Holds tool windows as tabs.</summary>
    public class ToolWindowContainer : ItemsControl
    {
    }

    /// <summary>Holds document windows as tabs.</summary>
    public class TabbedMdiContainer : ItemsControl
    {
    }

    /// <summary>Hosts the document windows of a workspace.</summary>
    public class TabbedMdiHost : ContentControl
    {
    }

    /// <summary>The area of a dock site where documents are shown.</summary>
    public class Workspace : ContentControl
    {
    }
}
