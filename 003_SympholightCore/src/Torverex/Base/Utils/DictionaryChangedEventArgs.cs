using System;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// An entry of a dictionary changed: its key, and its value before and after.
    /// </summary>
    public class DictionaryChangedEventArgs<TKey, TValue> : EventArgs
    {
        public DictionaryChangedEventArgs(TKey key, TValue oldValue, TValue newValue)
        {
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public TKey Key { get; }

        public TValue OldValue { get; }

        public TValue NewValue { get; }
    }
}
