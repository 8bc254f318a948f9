// Part of the ENet controller stand-in: the settings the program sends to a controller (name,
// address, subnet mask; layer 1 Configuration, this tree's own wire form). It prints them and
// takes the name, which its device infos carry from then on, and answers with a device info. Its
// address is that of its network namespace, so the address and mask are only printed.
using System.IO;
using System.Net;
using System.Text;

namespace ENetControllerStandIn
{
    public sealed partial class ControllerStandIn
    {
        private const ushort LayerConfiguration = 4, ConfigurationSettings = 1;

        private void HandleConfiguration(BinaryReader reader)
        {
            var name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
            var address = new IPAddress(reader.ReadBytes(4));
            var mask = new IPAddress(reader.ReadBytes(4));
            OnLog("configuration received: name " + name + ", address " + address + ", mask " + mask);
            Name = name;
            SendDeviceInfo();
        }
    }
}
