using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The groups of one item family of an exported layout.
  /// </summary>
  [Serializable]
  [XmlType("LayoutGroups")]
  public class IeLayoutGroups : IeItemList<IeLayoutGroup>
  {
    public IeLayoutGroups()
      : this(null)
    {
    }

    public IeLayoutGroups(IIeItem parent)
      : base(parent, "LayoutGroups")
    {
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutGroups(parent);
    }
  }
}
