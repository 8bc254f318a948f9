using System;
using System.Linq;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// One item family of an exported layout: the wildcard group of the family (its ID, name and
  /// effect frame), its fixtures and its other groups.
  /// </summary>
  [Serializable]
  [XmlType("LayoutItemType")]
  public class IeLayoutItemType : IIeItem
  {
    public IeLayoutItemType()
      : this(null, LayoutItemFamily.None)
    {
    }

    public IeLayoutItemType(IIeItem parent, LayoutItemFamily itemFamily)
    {
      Parent = parent;
      ItemFamily = itemFamily;
      Name = itemFamily.ToString();
      IsEffectFrameAutoSize = true;
      LayoutItems = new IeLayoutItems(this);
      LayoutGroups = new IeLayoutGroups(this);
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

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

    [XmlArray("LayoutItems")]
    public IeLayoutItems LayoutItems { get; }

    [XmlArray("LayoutGroups")]
    public IeLayoutGroups LayoutGroups { get; }

    public IeLayoutGroup GetLayoutGroupByName(string name)
    {
      return LayoutGroups.FirstOrDefault(group => group.Name == name);
    }

    public void Dispose()
    {
      LayoutItems.Dispose();
      LayoutGroups.Dispose();
      Parent = null;
    }

    /// <summary>
    /// The fixtures are set up before the groups, so the groups' links find them.
    /// </summary>
    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      LayoutItems.OnDeserialized(this);
      LayoutGroups.OnDeserialized(this);
    }

    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayoutItemType(parent, ItemFamily)
      {
        Name = Name,
        Id = Id,
        IsEffectFrameAutoSize = IsEffectFrameAutoSize,
        EffectFramePosX = EffectFramePosX,
        EffectFramePosY = EffectFramePosY,
        EffectFramePosZ = EffectFramePosZ,
        EffectFrameSizeX = EffectFrameSizeX,
        EffectFrameSizeY = EffectFrameSizeY,
        EffectFrameSizeZ = EffectFrameSizeZ,
        EffectFrameRotX = EffectFrameRotX,
        EffectFrameRotY = EffectFrameRotY,
        EffectFrameRotZ = EffectFrameRotZ
      };
    }
  }
}
