/*
 * Routed event arguments that carry only the event and its source, with no extra data.
 */
using System.Windows;

namespace Sympholight.Util {
    internal sealed class PlainRoutedEventArgs : RoutedEventArgs {
        public PlainRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) {
        }
    }
}
