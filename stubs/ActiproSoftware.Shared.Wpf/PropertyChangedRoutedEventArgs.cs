// Compile-only stand-in for Actipro's shared WPF assembly: the routed event of a changed property value.
using System.Windows;

namespace ActiproSoftware.Windows
{
    /// <summary>Carries the old and the new value of a changed property.</summary>
    public class PropertyChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public PropertyChangedRoutedEventArgs(T oldValue, T newValue)
            : this(null, oldValue, newValue)
        {
        }

        public PropertyChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    /// <summary>Handles a PropertyChangedRoutedEventArgs event.</summary>
    public delegate void PropertyChangedRoutedEventHandler<T>(object sender, PropertyChangedRoutedEventArgs<T> e);
}
