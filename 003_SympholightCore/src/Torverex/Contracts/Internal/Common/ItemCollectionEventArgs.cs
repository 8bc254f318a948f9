using System.Collections.Generic;

namespace Torverex.Contracts.Internal.Common
{
    /// <summary>
    /// Carries the items a change concerned, e.g. the objects a cleanup removed.
    /// </summary>
    public class ItemCollectionEventArgs<T> : System.EventArgs
    {
        public ItemCollectionEventArgs(IReadOnlyList<T> items)
        {
            Items = items;
        }

        public IReadOnlyList<T> Items { get; }
    }
}
