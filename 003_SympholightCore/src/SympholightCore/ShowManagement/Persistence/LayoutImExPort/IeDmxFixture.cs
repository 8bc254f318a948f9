using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A DMX fixture of an exported layout, with its universe and start address.
  /// </summary>
  [Serializable]
  [XmlType("DmxFixture")]
  public class IeDmxFixture : IeLayoutItem
  {
    public IeDmxFixture()
    {
    }

    public IeDmxFixture(IIeItem parent, string name, string deviceType, string manufacturer, LayoutItemFamily itemFamily, Guid id,
      double posX, double posY, double posZ, double rotZ, double rotY, double rotX, double scaleX, double scaleY, double scaleZ)
      : base(parent, name, deviceType, manufacturer, itemFamily, id, posX, posY, posZ, rotZ, rotY, rotX, scaleX, scaleY, scaleZ)
    {
    }

    /// <summary>
    /// The DMX start address; -1 when the fixture is not addressed.
    /// </summary>
    [XmlAttribute]
    public int StartAddress { get; set; } = -1;

    /// <summary>
    /// The ID of the universe (DMX bus) the fixture is patched to.
    /// </summary>
    [XmlAttribute]
    public Guid UniverseId { get; set; }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeDmxFixture(parent, Name, DeviceType, Manufacturer, ItemFamily, Id, PosX, PosY, PosZ, RotZ, RotY, RotX, ScaleX, ScaleY, ScaleZ)
      {
        StartAddress = StartAddress,
        UniverseId = UniverseId
      };
    }
  }
}
