using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Collections;

namespace Torverex.Base.Utilities.Extensions
{
    /// <summary>
    /// Inserts several items into an observable collection at once.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Inserts the items in their order, the first at <paramref name="index"/>; each insert is
        /// told to the observers.
        /// </summary>
        public static void InsertRange<T>(this ObservableCollection<T> collection, int index, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                collection.Insert(index++, item);
            }
        }

        /// <summary>
        /// Inserts the items at <paramref name="index"/>, moved into the collection's range (an
        /// index past the end appends, a negative one inserts at the start), with one reset.
        /// </summary>
        public static void InsertRangeCorrected<T>(this ObservableRangeCollection<T> collection, int index, IEnumerable<T> items)
        {
            if (index < 0)
            {
                index = 0;
            }

            if (index > collection.Count)
            {
                index = collection.Count;
            }

            collection.InsertRange(index, items);
        }
    }
}
