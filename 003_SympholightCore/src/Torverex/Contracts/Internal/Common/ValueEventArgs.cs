namespace Torverex.Contracts.Internal.Common
{
    /// <summary>
    /// Carries one value with an event.
    /// </summary>
    public class ValueEventArgs<T> : System.EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
