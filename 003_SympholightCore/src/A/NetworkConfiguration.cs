using System;
using System.Net;
using System.Net.NetworkInformation;

namespace A
{
    /// <summary>
    /// Network configuration.
    /// </summary>
    internal class NetworkConfiguration
    {
        public IPAddress IpAddress;
        public IPAddress SubnetMask;
        public PhysicalAddress MacAddress;
        public string Name;
        public string BroadcastAddress;
        public string DefaultGateway;
        private Guid _systemDeviceId;

        public NetworkConfiguration(Guid idSystemDevice)
        {
            SystemDeviceId = idSystemDevice;
            DefaultGateway = "0.0.0.0";
            BroadcastAddress = "255.255.255.255";
            SubnetMask = new IPAddress(new[] { (byte)255, (byte)255, (byte)255, (byte)0 });
        }

        /// <summary>
        /// Gets the system device id.
        /// </summary>
        /// <value>The system device id.</value>
        public Guid SystemDeviceId
        {
            get => _systemDeviceId;
            private set => _systemDeviceId = value;
        }

        public void SetMacAddressFromSystemId(Guid systemId)
        {
            // Guid.ToByteArray always gives 16 bytes, so the MAC uses bytes 8 through 13 and the
            // length check in the loop never stops it early.
            var byteArray = systemId.ToByteArray();
            var macArray = new byte[6];
            for (var i = 0; i < 6 && i < byteArray.Length; i++)
            {
                macArray[i] = byteArray[i + 8];
            }
            MacAddress = new PhysicalAddress(macArray);
        }

        public string GetFormattedMacAddress()
        {
            // PhysicalAddress.ToString gives twelve uppercase hex digits with no separators, e.g.
            // 0A1B2C3D4E5F, which is split into pairs and lowercased to 0a:1b:2c:3d:4e:5f.
            var text = MacAddress.ToString();
            return (text.Substring(0, 2) + ":" + text.Substring(2, 2) + ":" + text.Substring(4, 2) + ":" + text.Substring(6, 2) + ":" + text.Substring(8, 2) + ":" + text.Substring(10, 2)).ToLowerInvariant();
        }
    }
}
