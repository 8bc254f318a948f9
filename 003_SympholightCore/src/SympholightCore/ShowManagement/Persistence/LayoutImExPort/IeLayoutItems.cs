using System;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The fixtures of one item family of an exported layout.
  /// </summary>
  [Serializable]
  [XmlType("LayoutItems")]
  public class IeLayoutItems : IeItemList<IeLayoutItem>
  {
    public IeLayoutItems()
      : this(null)
    {
    }

    public IeLayoutItems(IIeItem parent)
      : base(parent, "LayoutItems")
    {
    }

    public IeLayoutItem GetLayoutItemById(Guid id)
    {
      return this.FirstOrDefault(item => item.Id == id);
    }

    /// <summary>
    /// Creates a link to the item with <paramref name="id"/>; null when there is no such item.
    /// </summary>
    public IeLinkedLayoutItem CreateLinkedLayoutItemById(Guid id)
    {
      IeLayoutItem item = GetLayoutItemById(id);
      return item == null ? null : new IeLinkedLayoutItem(null, id) { LayoutItem = item, ItemFamily = item.ItemFamily };
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutItems(parent);
    }
  }
}
