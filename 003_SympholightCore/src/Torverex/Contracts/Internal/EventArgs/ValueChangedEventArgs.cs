namespace Torverex.Contracts.Internal.EventArgs
{
    /// <summary>
    /// Tells the value before and after a change.
    /// </summary>
    public class ValueChangedEventArgs<T> : System.EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
