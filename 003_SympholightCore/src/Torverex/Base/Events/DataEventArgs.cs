using System;

namespace Torverex.Base.Events
{
    /// <summary>
    /// Carries a value.
    /// </summary>
    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
