using System;

namespace Torverex.Base.Events
{
    /// <summary>
    /// Tells the new and the previous value of an attribute that changed.
    /// </summary>
    public class AttributeChangedEventArgs<T> : EventArgs
    {
        public AttributeChangedEventArgs(T newValue, T oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }

        public T NewValue { get; }

        public T OldValue { get; }
    }
}
