/*
 * Keeps the ordered list of background items for a layout and keeps each item's Parent linked to
 * the list. Add, Insert and the indexer setter attach an item, and Remove, RemoveAt and
 * replacement through the indexer detach one. Add and Insert ignore null items, and Remove returns
 * false for null without touching the list. Clear only empties the list, while Dispose first
 * disposes every non-null item and then drops the list's own parent.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("BackgroundItems")]
  public class IeBackgroundItems : IIeItem, IList<IeBackgroundItem>
  {
    #region Fields

    /// <summary>
    /// Backing store; reads, counts and lookups pass through to it unchanged.
    /// </summary>
    private IList<IeBackgroundItem> _items;

    #endregion Fields

    #region Constructors

    public IeBackgroundItems()
    {
      _items = new List<IeBackgroundItem>();
    }

    #endregion

    #region IIeItem Members

    public void Dispose()
    {
      foreach (IeBackgroundItem item in _items)
      {
        if (item != null)
        {
          item.Dispose();
        }
      }
      _items.Clear();
      Parent = null;
    }

    /// <summary>
    /// Getter-only and never assigned in this class, so Name stays null.
    /// </summary>
    [XmlIgnore]
    public string Name
    {
      get;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    public void OnDeserialized(IIeItem parent)
    {
    }

    /// <summary>
    /// Returns a new, empty list attached to the given parent; the items are not copied.
    /// </summary>
    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeBackgroundItems
      {
        Parent = parent,
      };
    }

    #endregion

    #region IList<IeBackgroundItem> Interface

    public IEnumerator<IeBackgroundItem> GetEnumerator()
    {
      return _items.GetEnumerator();
    }

    public void Add(IeBackgroundItem item)
    {
      if (item == null)
      {
        return;
      }
      item.Parent = this;
      _items.Add(item);
    }

    public void Clear()
    {
      _items.Clear();
    }

    public bool Contains(IeBackgroundItem item)
    {
      return _items.Contains(item);
    }

    public void CopyTo(IeBackgroundItem[] array, int arrayIndex)
    {
      _items.CopyTo(array, arrayIndex);
    }

    [XmlIgnore]
    public int Count
    {
      get
      {
        return _items.Count;
      }
    }

    [XmlIgnore]
    public bool IsReadOnly
    {
      get
      {
        return _items.IsReadOnly;
      }
    }

    public bool Remove(IeBackgroundItem item)
    {
      if (item == null)
      {
        return false;
      }
      // Parent is cleared before the removal is tried, so an item that was not in this list also
      // loses its parent while false is returned.
      item.Parent = null;
      return _items.Remove(item);
    }

    public int IndexOf(IeBackgroundItem item)
    {
      return _items.IndexOf(item);
    }

    public void Insert(int index, IeBackgroundItem item)
    {
      if (item == null)
      {
        return;
      }
      item.Parent = this;
      _items.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
      // Reading the item first means an out-of-range index throws before any parent is changed.
      IeBackgroundItem item = _items[index];
      if (item != null)
      {
        item.Parent = null;
      }
      _items.RemoveAt(index);
    }

    public IeBackgroundItem this[int index]
    {
      get
      {
        return _items[index];
      }
      set
      {
        // The new value's parent is set before the old one's is cleared. When the same item is put
        // back at its own index, its parent is kept.
        if (value != null)
        {
          value.Parent = this;
        }
        IeBackgroundItem old = _items[index];
        if (old != null && !ReferenceEquals(old, value))
        {
          old.Parent = null;
        }
        _items[index] = value;
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _items.GetEnumerator();
    }

    #endregion
  }
}
