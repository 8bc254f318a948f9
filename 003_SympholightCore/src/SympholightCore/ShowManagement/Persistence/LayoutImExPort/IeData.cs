using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A layout export file: the layout with its fixtures, groups and background items, the DMX
  /// universes the fixtures are patched to and the controllers driving them.
  /// </summary>
  [Serializable]
  [XmlRoot("LayoutExport")]
  public class IeData : IIeItem
  {
    public IeData()
      : this(0)
    {
    }

    public IeData(int modelVersionNo)
    {
      ModelVersionNo = modelVersionNo;
      Layout = new IeLayout(this);
      DmxUniverses = new IeDmxUniverses(this);
      Controllers = new IeControllers(this);
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlIgnore]
    public string Name => Layout.Name;

    [XmlAttribute]
    public int ModelVersionNo { get; set; }

    [XmlElement("Layout")]
    public IeLayout Layout { get; set; }

    [XmlArray("DmxUniverses")]
    public IeDmxUniverses DmxUniverses { get; }

    [XmlArray("Controllers")]
    [XmlArrayItem(typeof(IeController))]
    [XmlArrayItem(typeof(IeIpController))]
    public IeControllers Controllers { get; }

    public void Dispose()
    {
      Layout.Dispose();
      DmxUniverses.Dispose();
      Controllers.Dispose();
    }

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      Layout.OnDeserialized(this);
      DmxUniverses.OnDeserialized(this);
      Controllers.OnDeserialized(this);
    }

    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeData(ModelVersionNo) { Parent = parent };
    }
  }
}
