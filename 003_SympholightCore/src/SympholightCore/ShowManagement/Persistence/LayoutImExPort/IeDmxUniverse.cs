using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// A DMX universe (DMX bus) that fixtures of an exported layout are patched to.
  /// </summary>
  [Serializable]
  [XmlType("DmxUniverse")]
  public class IeDmxUniverse : IIeItem
  {
    public IeDmxUniverse()
      : this(null, Guid.Empty, -1, string.Empty)
    {
    }

    public IeDmxUniverse(IIeItem parent, Guid id, int universeNo, string name)
    {
      Parent = parent;
      Id = id;
      UniverseNo = universeNo;
      Name = name;
      ChannelCount = -1;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlAttribute]
    public int UniverseNo { get; set; }

    [XmlAttribute]
    public int ChannelCount { get; set; }

    public void Dispose()
    {
      Parent = null;
    }

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
    }

    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeDmxUniverse(parent, Id, UniverseNo, Name) { ChannelCount = ChannelCount };
    }
  }
}
