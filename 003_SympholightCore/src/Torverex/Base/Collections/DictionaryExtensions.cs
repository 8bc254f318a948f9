using System.Collections.Generic;

namespace Torverex.Base.Collections
{
    /// <summary>
    /// Adds several entries to a dictionary at once.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Puts every entry of <paramref name="entries"/> into <paramref name="dictionary"/>; an
        /// entry whose key is there already replaces the old value.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> entries)
        {
            foreach (var entry in entries)
                dictionary[entry.Key] = entry.Value;
        }
    }
}
