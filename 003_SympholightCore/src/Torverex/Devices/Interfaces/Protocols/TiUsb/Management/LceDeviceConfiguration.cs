using Torverex.Base.Devices;
using Torverex.Contracts.Internal.Devices;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Management
{
    /// <summary>
    /// Configuration of a TI USB interface (LCE): its name and the serial number it reports.
    /// </summary>
    public class LceDeviceConfiguration : DeviceConfiguration
    {
        public static readonly PropertyDescriptor<string> SerialNoProperty = new PropertyDescriptor<string>("SerialNo", PropertyAccess.ReadOnly, false, "{0}", string.Empty);

        public LceDeviceConfiguration(StringPropertyDescriptor nameProperty, string serialNo)
            : base(nameProperty)
        {
            RegisterProperty(NameProperty);
            RegisterProperty(SerialNoProperty);
            SetPropertyValueInternal(SerialNoProperty, serialNo ?? string.Empty);
        }
    }
}
