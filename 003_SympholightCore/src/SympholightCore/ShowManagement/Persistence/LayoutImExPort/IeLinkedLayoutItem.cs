using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The membership of a fixture in a group of an exported layout: the fixture's ID.
  /// </summary>
  [Serializable]
  [XmlType("LinkedLayoutItem")]
  public class IeLinkedLayoutItem : IIeItem
  {
    public IeLinkedLayoutItem()
      : this(null, Guid.Empty)
    {
    }

    public IeLinkedLayoutItem(IIeItem parent, Guid id)
    {
      Parent = parent;
      Id = id;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlIgnore]
    public string Name => LayoutItem?.Name;

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlIgnore]
    public LayoutItemFamily ItemFamily { get; set; }

    /// <summary>
    /// The linked fixture, found by ID among the items of the group's item family.
    /// </summary>
    [XmlIgnore]
    public IeLayoutItem LayoutItem { get; set; }

    public void Dispose()
    {
      Parent = null;
      LayoutItem = null;
    }

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      IeLayoutItemType layoutItemType = Parent?.Parent?.Parent?.Parent as IeLayoutItemType;
      if (layoutItemType != null)
        LayoutItem = layoutItemType.LayoutItems.GetLayoutItemById(Id);
    }

    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLinkedLayoutItem(parent, Id) { ItemFamily = ItemFamily };
    }
  }
}
