using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The controllers of an export.
  /// </summary>
  [Serializable]
  [XmlType("Controllers")]
  public class IeControllers : IeItemList<IeController>
  {
    public IeControllers()
      : this(null)
    {
    }

    public IeControllers(IIeItem parent)
      : base(parent, "Controllers")
    {
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeControllers(parent);
    }
  }
}
