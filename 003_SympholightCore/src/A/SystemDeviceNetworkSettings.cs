using System;
using System.Net;
using System.Net.NetworkInformation;

namespace A
{
  internal class SystemDeviceNetworkSettings
  {
    public IPAddress IpAddress;
    public IPAddress SubnetMask;
    public PhysicalAddress MacAddress;
    public string Hostname;
    public string Description;
    public string Name;
    private readonly Guid systemDeviceId;

    public SystemDeviceNetworkSettings(Guid systemDeviceId)
    {
      this.systemDeviceId = systemDeviceId;
      this.Name = OPS.K(349241);
      this.Description = OPS.K(349256);
      this.SubnetMask = new IPAddress(new byte[4] {byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte) 0});
    }

    public Guid SystemDeviceId
    {
      get
      {
        return this.systemDeviceId;
      }
    }

    /// <summary>
    /// Copies bytes 8–13 of the Guid's 16-byte array, so if those bytes are 0A 1B 2C 3D 4E 5F, the
    /// MAC becomes 0A1B2C3D4E5F.
    /// </summary>
    public void SetMacAddressFromGuid(Guid guid)
    {
      byte[] byteArray = guid.ToByteArray();
      byte[] numArray = new byte[6];
      for (int index = 0; index < 6 && index < byteArray.Length; ++index)
        numArray[index] = byteArray[index + 8];
      this.MacAddress = new PhysicalAddress(numArray);
    }

    public string GetMacAddressString()
    {
      // MacAddress must already be set and six bytes long, since ToString yields twelve uppercase
      // hex digits that are cut into pairs joined by OPS.K(1581).
      string s = this.MacAddress.ToString();
      return (s.Substring(0, 2) + OPS.K(1581) + s.Substring(2, 2) + OPS.K(1581) + s.Substring(4, 2) + OPS.K(1581) + s.Substring(6, 2) + OPS.K(1581) + s.Substring(8, 2) + OPS.K(1581) + s.Substring(10, 2)).ToLowerInvariant();
    }
  }
}
