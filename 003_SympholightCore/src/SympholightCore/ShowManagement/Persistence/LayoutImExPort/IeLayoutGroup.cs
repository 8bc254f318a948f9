using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A (non-wildcard) group of an exported layout with its effect frame and linked fixtures.
  /// </summary>
  [Serializable]
  [XmlType("LayoutGroup")]
  public class IeLayoutGroup : IIeItem
  {
    public IeLayoutGroup()
      : this(null, string.Empty, Guid.Empty, LayoutItemFamily.None, true, 0, 0, 0, 0, 0, 0, 0, 0, 0)
    {
    }

    public IeLayoutGroup(IIeItem parent, string name, Guid id, LayoutItemFamily itemFamily, bool isEffectFrameAutoSize,
      double effectFramePosX, double effectFramePosY, double effectFramePosZ,
      double effectFrameSizeX, double effectFrameSizeY, double effectFrameSizeZ,
      double effectFrameRotX, double effectFrameRotY, double effectFrameRotZ)
    {
      Parent = parent;
      Name = name;
      Id = id;
      ItemFamily = itemFamily;
      IsEffectFrameAutoSize = isEffectFrameAutoSize;
      EffectFramePosX = effectFramePosX;
      EffectFramePosY = effectFramePosY;
      EffectFramePosZ = effectFramePosZ;
      EffectFrameSizeX = effectFrameSizeX;
      EffectFrameSizeY = effectFrameSizeY;
      EffectFrameSizeZ = effectFrameSizeZ;
      EffectFrameRotX = effectFrameRotX;
      EffectFrameRotY = effectFrameRotY;
      EffectFrameRotZ = effectFrameRotZ;
      LinkedLayoutItems = new IeLinkedLayoutItems(this, itemFamily);
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    /// <summary>
    /// The name the group had in the exported show, when it was renamed on import.
    /// </summary>
    [XmlAttribute]
    public string OriginName { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlAttribute]
    public LayoutItemFamily ItemFamily { get; set; }

    [XmlAttribute]
    public bool IsEffectFrameAutoSize { get; set; }

    [XmlAttribute]
    public double EffectFramePosX { get; set; }

    [XmlAttribute]
    public double EffectFramePosY { get; set; }

    [XmlAttribute]
    public double EffectFramePosZ { get; set; }

    [XmlAttribute]
    public double EffectFrameSizeX { get; set; }

    [XmlAttribute]
    public double EffectFrameSizeY { get; set; }

    [XmlAttribute]
    public double EffectFrameSizeZ { get; set; }

    [XmlAttribute]
    public double EffectFrameRotX { get; set; }

    [XmlAttribute]
    public double EffectFrameRotY { get; set; }

    [XmlAttribute]
    public double EffectFrameRotZ { get; set; }

    [XmlArray("LinkedLayoutItems")]
    public IeLinkedLayoutItems LinkedLayoutItems { get; }

    public void Dispose()
    {
      LinkedLayoutItems.Dispose();
      Parent = null;
    }

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      LinkedLayoutItems.OnDeserialized(this);
    }

    /// <summary>
    /// Copies the group without its links.
    /// </summary>
    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutGroup(parent, Name, Id, ItemFamily, IsEffectFrameAutoSize,
        EffectFramePosX, EffectFramePosY, EffectFramePosZ,
        EffectFrameSizeX, EffectFrameSizeY, EffectFrameSizeZ,
        EffectFrameRotX, EffectFrameRotY, EffectFrameRotZ)
      {
        OriginName = OriginName
      };
    }
  }
}
