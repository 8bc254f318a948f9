using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A list of export items that owns them: an added item gets the list as parent.
  /// </summary>
  public abstract class IeItemList<TItem> : IIeItem, IList<TItem>
    where TItem : class, IIeItem
  {
    private readonly List<TItem> _items = new List<TItem>();

    protected IeItemList(IIeItem parent, string name)
    {
      Parent = parent;
      Name = name;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlIgnore]
    public string Name { get; }

    [XmlIgnore]
    public int Count => _items.Count;

    [XmlIgnore]
    public bool IsReadOnly => false;

    public TItem this[int index]
    {
      get => _items[index];
      set
      {
        if (value == null)
          return;
        value.Parent = this;
        _items[index] = value;
      }
    }

    public virtual void Dispose()
    {
      foreach (TItem item in _items)
        item?.Dispose();
      _items.Clear();
      Parent = null;
    }

    public virtual void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      foreach (TItem item in _items)
        item.OnDeserialized(this);
    }

    public abstract IIeItem ShallowCopy(IIeItem parent);

    /// <summary>
    /// Null items are ignored.
    /// </summary>
    public virtual void Add(TItem item)
    {
      if (item == null)
        return;
      item.Parent = this;
      _items.Add(item);
    }

    public void Clear() => _items.Clear();

    public bool Contains(TItem item) => _items.Contains(item);

    public void CopyTo(TItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

    public bool Remove(TItem item)
    {
      if (item != null)
        item.Parent = null;
      return _items.Remove(item);
    }

    public int IndexOf(TItem item) => _items.IndexOf(item);

    public void Insert(int index, TItem item)
    {
      if (item == null)
        return;
      item.Parent = this;
      _items.Insert(index, item);
    }

    public void RemoveAt(int index) => _items.RemoveAt(index);

    public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
  }
}
