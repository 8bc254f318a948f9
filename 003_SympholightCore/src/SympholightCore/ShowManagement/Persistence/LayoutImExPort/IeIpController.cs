using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// An exported controller reached over IP.
  /// </summary>
  [Serializable]
  [XmlType("IpController")]
  public class IeIpController : IeController
  {
    public IeIpController()
    {
    }

    public IeIpController(IIeItem parent, string name, Guid id, string deviceType)
      : base(parent, name, id, deviceType)
    {
    }

    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeIpController(parent, Name, Id, DeviceType);
    }
  }
}
