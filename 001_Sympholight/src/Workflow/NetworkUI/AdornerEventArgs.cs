using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the events raised when an adorner (such as a connection feedback indicator)
    /// is shown or removed.
    /// </summary>
    public class AdornerEventArgs : RoutedEventArgs
    {
        public AdornerEventArgs(RoutedEvent routedEvent, object source, FrameworkElement adorner)
            : base(routedEvent, source)
        {
            Adorner = adorner;
        }

        public FrameworkElement Adorner { get; }
    }
}
