using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A DMX output of an exported controller, known by the ID of the universe it drives.
  /// </summary>
  [Serializable]
  [XmlType("DmxUniverseBus")]
  public class IeDmxUniverseCtrlBus : IeControllerBus
  {
    public IeDmxUniverseCtrlBus()
      : this(null, Guid.Empty)
    {
    }

    public IeDmxUniverseCtrlBus(IIeItem parent, Guid universeId)
      : base(parent, "DmxUniverse", universeId)
    {
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeDmxUniverseCtrlBus(parent, Id);
    }
  }
}
