using System;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The item families of an exported layout, one entry per family.
  /// </summary>
  [Serializable]
  [XmlType("LayoutItemTypes")]
  public class IeLayoutItemTypes : IeItemList<IeLayoutItemType>
  {
    public IeLayoutItemTypes()
      : this(null)
    {
    }

    public IeLayoutItemTypes(IIeItem parent)
      : base(parent, "LayoutItemTypes")
    {
    }

    /// <summary>
    /// Returns the entry of <paramref name="itemFamily"/>, creating it when missing.
    /// </summary>
    public IeLayoutItemType GetLayoutItemType(LayoutItemFamily itemFamily)
    {
      IeLayoutItemType layoutItemType = this.FirstOrDefault(type => type.ItemFamily == itemFamily);
      if (layoutItemType == null)
      {
        layoutItemType = new IeLayoutItemType(this, itemFamily);
        Add(layoutItemType);
      }

      return layoutItemType;
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutItemTypes(parent);
    }
  }
}
