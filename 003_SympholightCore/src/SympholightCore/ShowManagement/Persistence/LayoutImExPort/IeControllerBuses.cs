/*
 * Holds a controller's buses and keeps each bus's Parent pointing at this collection. Add, Insert
 * and the indexer setter attach a bus, and Remove, RemoveAt and replacement detach one. The Name
 * is fixed to "Buses", and there is no parameterless constructor; IeController creates the
 * collection with itself as parent. OnDeserialized re-points the collection at the given parent
 * and passes itself down to every bus. SubList exposes the buses as generic items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("Buses")]
  public class IeControllerBuses : IIeItem, IList<IeControllerBus>, IIeSubList
  {
    #region Fields

    private readonly IList<IeControllerBus> _buses;

    #endregion Fields

    #region Constructors

    public IeControllerBuses(IIeItem parent)
    {
      Parent = parent;
      Name = "Buses";
      _buses = new List<IeControllerBus>();
    }

    #endregion Constructors

    #region Methods

    public void Dispose()
    {
      foreach (IeControllerBus bus in _buses)
      {
        bus?.Dispose();
      }
      _buses.Clear();
      Parent = null;
    }

    #endregion Methods

    #region Properties
    
    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlIgnore]
    public string Name
    {
      get;
    }

    #endregion Properties

    #region IList<IeControllerBus> Members

    public IEnumerator<IeControllerBus> GetEnumerator()
    {
      return _buses.GetEnumerator();
    }

    public void Add(IeControllerBus item)
    {
      if (item == null)
      {
        return;
      }

      item.Parent = this;

      _buses.Add(item);
    }

    public void Clear()
    {
      _buses.Clear();
    }

    public bool Contains(IeControllerBus item)
    {
      return _buses.Contains(item);
    }

    public void CopyTo(IeControllerBus[] array, int arrayIndex)
    {
      _buses.CopyTo(array, arrayIndex);
    }

    [XmlIgnore]
    public int Count
    {
      get { return _buses.Count; }
    }

    [XmlIgnore]
    public bool IsReadOnly
    {
      get { return _buses.IsReadOnly; }
    }

    public bool Remove(IeControllerBus item)
    {
      // Parent is cleared for any non-null item before removal is tried, even if it is not in this
      // collection.
      if (item != null)
      {
        item.Parent = null;
      }
      return _buses.Remove(item);
    }

    public int IndexOf(IeControllerBus item)
    {
      return _buses.IndexOf(item);
    }

    public void Insert(int index, IeControllerBus item)
    {
      if (item == null)
      {
        return;
      }

      // An index outside 0..Count is ignored instead of throwing. Count itself is allowed and
      // appends, so with 3 buses index 3 inserts at the end and index 4 does nothing.
      if (index < 0 || index > Count)
      {
        return;
      }

      item.Parent = this;
      _buses.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
      // Reading the bus first makes a bad index throw before any parent changes.
      IeControllerBus item = _buses[index];
      if (item != null)
      {
        item.Parent = null;
      }
      _buses.RemoveAt(index);
    }

    [XmlIgnore]
    public IeControllerBus this[int index]
    {
      get { return _buses[index]; }
      // When the value is the bus already at that index, the reference check leaves its parent
      // set.
      set
      {
        if (value != null)
        {
          value.Parent = this;
        }
        IeControllerBus old = _buses[index];
        if (old != null && !ReferenceEquals(old, value))
        {
          old.Parent = null;
        }
        _buses[index] = value;
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return _buses.GetEnumerator();
    }

    #endregion IList<IeControllerBus> Members

    #region IIeSubList Interface

    public IList<IIeItem> SubList
    {
      get
      {
        // Returns a new list on each call, so adding to or removing from it does not change the
        // buses.
        var res = new List<IIeItem>(_buses.ToArray());
        return res;
      }
    }

    #endregion IIeSubList Interface

    #region Overridables

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      foreach (IeControllerBus bus in _buses)
      {
        bus.OnDeserialized(this);
      }
    }

    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeControllerBuses(parent);
    }

    #endregion Overridables
  }
}
