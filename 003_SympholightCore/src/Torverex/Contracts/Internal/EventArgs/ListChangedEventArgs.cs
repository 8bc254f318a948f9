using System.Collections.Generic;

namespace Torverex.Contracts.Internal.EventArgs
{
    /// <summary>
    /// Tells which items left and which came into a list, and how.
    /// </summary>
    public class ListChangedEventArgs<T> : System.EventArgs
    {
        public ListChangedEventArgs(IList<T> oldItems, IList<T> newItems, ListAction action)
        {
            OldItems = oldItems;
            NewItems = newItems;
            Action = action;
        }

        public IList<T> OldItems { get; }

        public IList<T> NewItems { get; }

        public ListAction Action { get; }
    }
}
