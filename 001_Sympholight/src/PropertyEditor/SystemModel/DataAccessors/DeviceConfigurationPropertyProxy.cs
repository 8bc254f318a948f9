/*
 * Exposes one typed device configuration property as a plain Value property; reads and writes go
 * straight to the configuration through the stored descriptor, with no caching and no undo
 * recording.
 */
using Torverex.Contracts.Internal.Devices;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public sealed class DeviceConfigurationPropertyProxy<TValueType>
    {
        private readonly IDeviceConfiguration _deviceConfiguration;
        private readonly PropertyDescriptor<TValueType> _descriptor;

        public DeviceConfigurationPropertyProxy(IDeviceConfiguration deviceConfiguration, PropertyDescriptor<TValueType> descriptor)
        {
            _deviceConfiguration = deviceConfiguration;
            _descriptor = descriptor;
        }

        public TValueType Value { get { return _deviceConfiguration.GetPropertyValue(_descriptor); } set { _deviceConfiguration.SetPropertyValue(_descriptor, value); } }
    }
}
