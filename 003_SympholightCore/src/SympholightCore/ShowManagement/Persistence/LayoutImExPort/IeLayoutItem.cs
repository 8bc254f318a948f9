using System;
using System.Xml.Serialization;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A fixture of an exported layout: its device type, name, ID and placement. Pan, tilt and roll
  /// are kept as rotations about Z, Y and X.
  /// </summary>
  [Serializable]
  [XmlType("LayoutItem")]
  [XmlInclude(typeof(IeDmxFixture))]
  public class IeLayoutItem : IIeItem
  {
    public IeLayoutItem()
      : this(null, string.Empty, string.Empty, string.Empty, LayoutItemFamily.None, Guid.Empty)
    {
    }

    public IeLayoutItem(IIeItem parent, string name, string deviceType, string manufacturer, LayoutItemFamily itemFamily, Guid id,
      double posX = 0.0, double posY = 0.0, double posZ = 0.0,
      double rotZ = 0.0, double rotY = 0.0, double rotX = 0.0,
      double scaleX = 1.0, double scaleY = 1.0, double scaleZ = 1.0)
    {
      Parent = parent;
      Name = name;
      DeviceType = deviceType;
      Manufacturer = manufacturer;
      ItemFamily = itemFamily;
      Id = id;
      PosX = posX;
      PosY = posY;
      PosZ = posZ;
      RotZ = rotZ;
      RotY = rotY;
      RotX = rotX;
      ScaleX = scaleX;
      ScaleY = scaleY;
      ScaleZ = scaleZ;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public string DeviceType { get; set; }

    [XmlAttribute]
    public string Manufacturer { get; set; }

    [XmlAttribute]
    public LayoutItemFamily ItemFamily { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlAttribute]
    public double PosX { get; set; }

    [XmlAttribute]
    public double PosY { get; set; }

    [XmlAttribute]
    public double PosZ { get; set; }

    [XmlAttribute]
    public double RotX { get; set; }

    [XmlAttribute]
    public double RotY { get; set; }

    [XmlAttribute]
    public double RotZ { get; set; }

    [XmlAttribute]
    public double ScaleX { get; set; }

    [XmlAttribute]
    public double ScaleY { get; set; }

    [XmlAttribute]
    public double ScaleZ { get; set; }

    /// <summary>
    /// The device of the system model made for this item on import.
    /// </summary>
    [XmlIgnore]
    public ISystemDevice SystemDevice { get; set; }

    /// <summary>
    /// The layout item made for this item on import.
    /// </summary>
    [XmlIgnore]
    public LayoutItem LayoutItem { get; set; }

    public virtual void Dispose()
    {
      Parent = null;
    }

    public virtual void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
    }

    public virtual IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutItem(parent, Name, DeviceType, Manufacturer, ItemFamily, Id, PosX, PosY, PosZ, RotZ, RotY, RotX, ScaleX, ScaleY, ScaleZ);
    }
  }
}
