using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Torverex.Base.Collections
{
    /// <summary>
    /// An observable collection that changes many items at once and then tells its observers
    /// once (as a reset, which every binding understands).
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            InsertRange(Count, items);
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items.ToList())
            {
                Items.Insert(index++, item);
            }

            RaiseReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (var item in items.ToList())
            {
                Items.Remove(item);
            }

            RaiseReset();
        }

        /// <summary>
        /// Removes count items from index on and returns them.
        /// </summary>
        public List<T> RemoveRange(int index, int count)
        {
            return ReplaceRange(index, count, Enumerable.Empty<T>());
        }

        /// <summary>
        /// Makes the collection hold exactly the items.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            var newItems = items.ToList();
            Items.Clear();
            foreach (var item in newItems)
            {
                Items.Add(item);
            }

            RaiseReset();
        }

        /// <summary>
        /// Replaces count items from index on by the items and returns the replaced ones.
        /// </summary>
        public List<T> ReplaceRange(int index, int count, IEnumerable<T> items)
        {
            CheckReentrancy();
            var newItems = items.ToList();
            var removed = Items.Skip(index).Take(count).ToList();
            for (int i = 0; i < removed.Count; i++)
            {
                Items.RemoveAt(index);
            }

            foreach (var item in newItems)
            {
                Items.Insert(index++, item);
            }

            RaiseReset();
            return removed;
        }

        private int _updateDepth;

        /// <summary>
        /// Starts a batch: the range changes until the matching EndUpdate tell nobody.
        /// </summary>
        public void BeginUpdate()
        {
            _updateDepth++;
        }

        /// <summary>
        /// Ends a batch; the last EndUpdate tells the observers once, even when nothing changed.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateDepth > 0 && --_updateDepth == 0)
            {
                RaiseReset();
            }
        }

        private void RaiseReset()
        {
            if (_updateDepth > 0)
            {
                return;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
