/*
 * Stores where one device sits in a saved layout, all as XML attributes. These are its device id,
 * position, pan, tilt and roll, per-axis scale, preview and lock flags, and its group membership
 * string. XmlAnyAttribute collects any attribute on the element that matches no field, so that
 * attribute is written back on the next save.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
  [Serializable]
  public sealed class PersistentLayoutItem : IPersistentLayoutElement
  {
    [XmlAttribute]
    public Guid Device;

    [XmlAttribute]
    public double PosX;

    [XmlAttribute]
    public double PosY;

    [XmlAttribute]
    public double PosZ;

    [XmlAttribute]
    public double Pan;

    [XmlAttribute]
    public double Tilt;

    [XmlAttribute]
    public double Roll;

    [XmlAttribute]
    public double ScaleX;

    [XmlAttribute]
    public double ScaleY;

    [XmlAttribute]
    public double ScaleZ;

    [XmlAttribute]
    public bool Preview;

    [XmlAttribute]
    public bool Locked;

    [XmlAttribute("Groups")]
    public string GroupMembership;

    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] PreviousAttributes;

    public PersistentLayoutItem()
    {
    }

    /// <summary>
    /// PreviousAttributes is an array, so the clone shares it with the original.
    /// </summary>
    public PersistentLayoutItem Clone()
    {
      return new PersistentLayoutItem
      {
        Device = Device,
        GroupMembership = GroupMembership,
        Locked = Locked,
        Pan = Pan,
        PosX = PosX,
        PosY = PosY,
        PosZ = PosZ,
        Preview = Preview,
        PreviousAttributes = PreviousAttributes,
        Roll = Roll,
        Tilt = Tilt,
        ScaleX = ScaleX,
        ScaleY = ScaleY,
        ScaleZ = ScaleZ,
      };
    }
  }
}
