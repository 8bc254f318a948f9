/*
 * Holds the linked layout items under one layout group for layout import and export. It wraps a
 * plain list and keeps each item's parent link and item family matched to this collection. Add,
 * Insert and the indexer setter mark an item with this collection as its parent and copy in its
 * family. Add also tries to resolve the item's layout item by Id through the ancestor three levels
 * up. After XML deserialization, OnDeserialized must be called with the owning IeLayoutGroup so
 * that the family is restored and the call passes down to each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
    public class IeLinkedLayoutItems : IIeItem, IDisposable, IList<IeLinkedLayoutItem>, IIeSubList
    {
        /// <summary>
        /// Backing store; every list member of this class delegates to it.
        /// </summary>
        private readonly IList<IeLinkedLayoutItem> _linkedLayoutItems;
        private IIeItem _parent;
        private readonly string _name = A.OPS.K(167637);
        private LayoutItemFamily _itemFamily;

        /// <summary>
        /// Leaves the parent null and the family None; OnDeserialized supplies both once the
        /// collection is attached to its group.
        /// </summary>
        public IeLinkedLayoutItems()
            : this(null, LayoutItemFamily.None)
        { }

        public IeLinkedLayoutItems(IIeItem parent, LayoutItemFamily itemFamily)
        {
            this.Parent = parent;
            this.ItemFamily = itemFamily;
            this._linkedLayoutItems = new List<IeLinkedLayoutItem>();
        }

        /// <summary>
        /// Only this collection's own parent link is dropped; the cleared items keep their Parent
        /// pointing here.
        /// </summary>
        public void Dispose()
        {
            this._linkedLayoutItems.Clear();
            this.Parent = null;
        }

        #region Implementation of IIeItem

        /// <summary>
        /// The item's parent
        /// </summary>
        [XmlIgnore]
        public IIeItem Parent
        {
            get
            {
                return this._parent;
            }
            set
            {
                this._parent = value;
            }
        }

        /// <summary>
        /// The item's name.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                return this._name;
            }
        }

        /// <summary>
        /// Not serialized. It is restored from the parent group in OnDeserialized and copied onto
        /// each item as it is added, inserted or assigned.
        /// </summary>
        [XmlIgnore]
        public LayoutItemFamily ItemFamily
        {
            get
            {
                return this._itemFamily;
            }
            private set
            {
                this._itemFamily = value;
            }
        }

        #endregion

        #region Implementation of IList

        /// <summary>
        /// Returns the count of linked layout items in the collection
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                return this._linkedLayoutItems.Count;
            }
        }

        /// <summary>
        /// Is the collection read only?  Since locking isn't implemented, this is always false.
        /// </summary>
        public bool IsReadOnly
        {
            get { return this._linkedLayoutItems.IsReadOnly; }
        }

        /// <summary>
        /// Indexed accessor for the collection.
        /// </summary>
        public IeLinkedLayoutItem this[int index]
        {
            get
            {
                return this._linkedLayoutItems[index];
            }
            // A null value is stored as is. The replaced item loses its parent only when it is a
            // different object, so assigning an item back to its own index keeps its parent.
            set
            {
                if (value != null)
                {
                    value.Parent = this;
                    value.ItemFamily = ItemFamily;
                }

                IeLinkedLayoutItem oldItem = this._linkedLayoutItems[index];
                if (oldItem != null && !ReferenceEquals(oldItem, value))
                {
                    oldItem.Parent = null;
                }

                this._linkedLayoutItems[index] = value;
            }
        }

        #endregion

        #region Implementation of IIeSubList

        /// <summary>
        /// Returns a List comprised of all its linked layout items.
        /// </summary>
        public IList<IIeItem> SubList
        {
            get
            {
                // Builds a new list on each call, so adding to or removing from the result does
                // not change this collection, though the items themselves are shared.
                List<IIeItem> items = new List<IIeItem>(this._linkedLayoutItems.ToArray());
                return items;
            }
        }

        #endregion

        #region Implementation of IIeItem

        /// <summary>
        /// Set parent after deserialization happens.  
        /// </summary>
        public void OnDeserialized(IIeItem parent)
        {
            this.Parent = parent;
            // The cast requires the parent to be an IeLayoutGroup: any other type throws
            // InvalidCastException, and null throws NullReferenceException. Parent and family are
            // set before any item is visited.
            this.ItemFamily = ((IeLayoutGroup)parent).ItemFamily;
            // Propagate deserialized event
            foreach (IIeItem item in this._linkedLayoutItems)
            {
                item.OnDeserialized(this);
            }
        }

        /// <summary>
        /// Creates an empty copy with the same item family.
        /// </summary>
        public IIeItem ShallowCopy(IIeItem parent)
        {
            // No items are copied; only the family carries over.
            return new IeLinkedLayoutItems(parent, this.ItemFamily);
        }

        #endregion

        #region Implementation of IEnumerable<IeLinkedLayoutItem>

        public IEnumerator<IeLinkedLayoutItem> GetEnumerator()
        {
            return this._linkedLayoutItems.GetEnumerator();
        }

        #endregion

        #region Implementation of ICollection<IeLinkedLayoutItem>

        public void Add(IeLinkedLayoutItem item)
        {
            if (item == null)
                return;
            item.Parent = this;
            item.ItemFamily = this.ItemFamily;

            //get the layout item from the layout group if possible
            IeLayoutItemType layoutGroup = this.Parent?.Parent?.Parent as IeLayoutItemType;
            if (layoutGroup != null)
            {
                //assign layout item
                item.LayoutItem = layoutGroup.LayoutItems.GetLayoutItemById(item.Id);
            }

            this._linkedLayoutItems.Add(item);
        }

        public void Clear()
        {
            this._linkedLayoutItems.Clear();
        }

        public bool Contains(IeLinkedLayoutItem item)
        {
            return this._linkedLayoutItems.Contains(item);
        }

        public void CopyTo(IeLinkedLayoutItem[] array, int arrayIndex)
        {
            // A null array, a negative index or too little room returns without copying and
            // without throwing.
            if (array == null || arrayIndex < 0 || array.Length - arrayIndex < this._linkedLayoutItems.Count)
                return;
            this._linkedLayoutItems.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Unlike RemoveAt, Remove and Clear leave the removed items' Parent unchanged.
        /// </summary>
        public bool Remove(IeLinkedLayoutItem item)
        {
            return this._linkedLayoutItems.Remove(item);
        }

        #endregion

        #region Implementation of IList<IeLinkedLayoutItem>

        public int IndexOf(IeLinkedLayoutItem item)
        {
            return this._linkedLayoutItems.IndexOf(item);
        }

        /// <summary>
        /// Sets parent and family like Add but does not look up the item's LayoutItem.
        /// </summary>
        public void Insert(int index, IeLinkedLayoutItem item)
        {
            if (item == null)
                return;
            item.Parent = this;
            item.ItemFamily = this.ItemFamily;
            this._linkedLayoutItems.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index throws from the list here, before any parent link is changed.
            IeLinkedLayoutItem oldItem = this._linkedLayoutItems[index];
            if (oldItem != null)
            {
                oldItem.Parent = null;
            }

            this._linkedLayoutItems.RemoveAt(index);
        }

        #endregion
        #region Implementation of IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._linkedLayoutItems.GetEnumerator();
        }

        #endregion
    }
}
