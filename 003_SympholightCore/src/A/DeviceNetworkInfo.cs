/*
 * Holds one system device's network settings, with a default subnet mask of 255.255.255.0. Its MAC
 * address can be derived from a Guid and printed as six separated lowercase hex pairs.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace A
{
    internal class DeviceNetworkInfo
    {
        public IPAddress IpAddress;

        public IPAddress SubnetMask;

        public PhysicalAddress MacAddress;

        public string Description;

        public string Gateway;

        public string HostName;

        private Guid systemDeviceId;

        public DeviceNetworkInfo(Guid systemDeviceId)
        {
            this.SystemDeviceId = systemDeviceId;
            this.HostName = UPJ.E(331803);
            this.Gateway = UPJ.E(331818);
            this.SubnetMask = new IPAddress(new byte[] { 255, 255, 255, 0 });
        }

        public Guid SystemDeviceId
        {
            get
            {
                return this.systemDeviceId;
            }

            private set
            {
                this.systemDeviceId = value;
            }
        }

        public void SetMacAddressFromGuid(Guid source)
        {
            byte[] guidBytes = source.ToByteArray();
            byte[] macBytes = new byte[6];
            for (int i = 0; (i < 6 && i < guidBytes.Length); i++)
            {
                // Takes bytes 8 to 13 of the 16-byte Guid array, so two Guids that differ only in
                // their first eight bytes give the same MAC.
                macBytes[i] = guidBytes[(i + 8)];
            }
            this.MacAddress = new PhysicalAddress(macBytes);
        }

        public string GetMacAddressString()
        {
            string mac = this.MacAddress.ToString();
            // PhysicalAddress.ToString gives twelve uppercase hex digits with no separators, such
            // as 0A1B2C3D4E5F. This splits them into six pairs joined by the separator string and
            // lowercases the result. It needs MacAddress set to a six-byte address.
            return (mac.Substring(0, 2) + UPJ.E(1516) + mac.Substring(2, 2) + UPJ.E(1516) + mac.Substring(4, 2) + UPJ.E(1516) + mac.Substring(6, 2) + UPJ.E(1516) + mac.Substring(8, 2) + UPJ.E(1516) + mac.Substring(10, 2)).ToLowerInvariant();
        }
    }
}
