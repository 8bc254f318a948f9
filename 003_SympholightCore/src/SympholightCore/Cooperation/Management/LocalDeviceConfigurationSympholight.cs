/*
 * Builds a read-only snapshot of the local device's settings and status out of one
 * ENetLocalDeviceInfoSympholight message. The static descriptors define each value's key, editor
 * tag and default. The constructor registers every descriptor on the instance and only then calls
 * ApplyDeviceInfo, which copies the message fields into those descriptors one by one. Nothing here
 * reads the message again after construction, so the values stay as they were when the object was
 * built.
 */
using Torverex.Base.Devices;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Protocol;
using System;
using System.Net;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Sealed subclass of DeviceConfiguration whose values come only from the info message passed
    /// to the internal constructor. Code outside the assembly can read the values but cannot create
    /// instances.
    /// </summary>
    public sealed class LocalDeviceConfigurationSympholight : DeviceConfiguration
    {
        /// <summary>
        /// Each descriptor is built with PropertyAccess.Read and the same false flag. The string
        /// passed first is the key, and it does not always match the field name: compare
        /// "SystemStatusProperty" here with "renderEngineFPS" and "performanceIndex" further down.
        /// Address-type descriptors default to IPAddress.None.
        /// </summary>
        public static readonly PropertyDescriptor<IPAddress> IpAddressProperty = new PropertyDescriptor<IPAddress>("IpAddress", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> SubnetMaskProperty = new PropertyDescriptor<IPAddress>("SubnetMask", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<System.Net.NetworkInformation.PhysicalAddress> MacAddressProperty = new PropertyDescriptor<System.Net.NetworkInformation.PhysicalAddress>("MacAddress", PropertyAccess.Read, false, editor: "ETR_MACADDRESS", defaultValue: System.Net.NetworkInformation.PhysicalAddress.None);
        public static readonly PropertyDescriptor<VersionNo> SoftwareVersionProperty = new PropertyDescriptor<VersionNo>("SoftwareVersion", PropertyAccess.Read, false, editor: "ETR_VERSION_STRING", defaultValue: default(VersionNo));
        public static readonly PropertyDescriptor<VersionNo> HardwareVersionProperty = new PropertyDescriptor<VersionNo>("HardwareVersion", PropertyAccess.Read, false, editor: "ETR_VERSION_STRING", defaultValue: default(VersionNo));
        public static readonly PropertyDescriptor<SympholightHardwareBase> HardwareBaseProperty = new PropertyDescriptor<SympholightHardwareBase>("HardwareBase", PropertyAccess.Read, false, editor: "ENM_SYMPHOLIGHT_HARDWAREBASE", defaultValue: default(SympholightHardwareBase));
        /// <summary>
        /// Both temperature descriptors default to null rather than to a temperature value.
        /// </summary>
        public static readonly PropertyDescriptor<ENetTemperature> CoreTemperatureProperty = new PropertyDescriptor<ENetTemperature>("CoreTemperature", PropertyAccess.Read, false, editor: "ETR_TEMPERATURE", defaultValue: null);
        public static readonly PropertyDescriptor<ENetTemperature> ChassisTemperatureProperty = new PropertyDescriptor<ENetTemperature>("ChassisTemperature", PropertyAccess.Read, false, editor: "ETR_TEMPERATURE", defaultValue: null);
        /// <summary>
        /// Here and on the following descriptors, the key keeps the "Property" suffix of the field
        /// name. Any code that looks properties up by string must use these exact keys.
        /// </summary>
        public static readonly PropertyDescriptor<ENetSympholightSystemStatus> SystemStatusProperty = new PropertyDescriptor<ENetSympholightSystemStatus>("SystemStatusProperty", PropertyAccess.Read, false, editor: "ENM_SYMPHOLIGHT_SYSTEM_STATUS", defaultValue: default(ENetSympholightSystemStatus));
        public static readonly PropertyDescriptor<Guid> InstanceIdProperty = new PropertyDescriptor<Guid>("InstanceIdProperty", PropertyAccess.Read, false, editor: "ETR_GUID_STRING", defaultValue: default(Guid));
        public static readonly PropertyDescriptor<UInt16> ConfigurationServerPortProperty = new PropertyDescriptor<UInt16>("ConfigurationServerPortProperty", PropertyAccess.Read, false, editor: "ETR_INTVALUE", defaultValue: 0);
        public static readonly PropertyDescriptor<string> ShowNameProperty = new PropertyDescriptor<string>("ShowNameProperty", PropertyAccess.Read, false, editor: "ETR_SHOW_NAME", defaultValue: null);
        public static readonly PropertyDescriptor<DateTime> ShowTimestampProperty = new PropertyDescriptor<DateTime>("ShowTimestampProperty", PropertyAccess.Read, false, editor: "ETR_SHOW_TIMESTAMP", defaultValue: default(DateTime));
        /// <summary>
        /// The editor tag declares a range of 1 to 88. The default of 30 lies inside that range.
        /// </summary>
        public static readonly PropertyDescriptor<int> EngineFpsProperty = new PropertyDescriptor<int>("renderEngineFPS", PropertyAccess.Read, false, editor: "ETR_INTRANGE(1-88)", defaultValue: 30);
        public static readonly PropertyDescriptor<bool> AutoRestoreShowProperty = new PropertyDescriptor<bool>("autoRestoreFile", PropertyAccess.Read, false, editor: "ETR_BOOL", defaultValue: false);
        public static readonly PropertyDescriptor<bool> AutomaticNodeReplacementModeProperty = new PropertyDescriptor<bool>("automaticNodeReplacementMode", PropertyAccess.Read, false, editor: "ETR_BOOL", defaultValue: false);
        public static readonly PropertyDescriptor<Int16> MaximumLogFileAgeProperty = new PropertyDescriptor<Int16>("maximumLogFileAge", PropertyAccess.Read, false, editor: "ETR_INTVALUE", defaultValue: (Int16)90);
        /// <summary>
        /// The default is TimeZoneInfo.Utc, a shared static instance, not a newly created zone.
        /// </summary>
        public static readonly PropertyDescriptor<TimeZoneInfo> TimezoneProperty = new PropertyDescriptor<TimeZoneInfo>("timezone", PropertyAccess.Read, false, editor: "ETR_STRING", defaultValue: TimeZoneInfo.Utc);
        public static readonly PropertyDescriptor<DateTime> DateTimeProperty = new PropertyDescriptor<DateTime>("DateTime", PropertyAccess.Read, false, editor: "ETR_ONLYREAD", defaultValue: default(DateTime));
        /// <summary>
        /// The two network ports have identical descriptor sets and differ only in key and editor
        /// tag. Both port modes default to NetworkPortConfiguration.IpaSacn.
        /// </summary>
        public static readonly PropertyDescriptor<NetworkPortConfiguration> NetworkPort1ConfigurationProperty = new PropertyDescriptor<NetworkPortConfiguration>("NetworkPort1ConfigurationProperty", PropertyAccess.Read, false, editor: "ENM_SYM_NET1_PORT_MODE", defaultValue: NetworkPortConfiguration.IpaSacn);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1IpAddressProperty = new PropertyDescriptor<IPAddress>("NetworkPort1IpAddressProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1SubnetMaskProperty = new PropertyDescriptor<IPAddress>("NetworkPort1SubnetMaskProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1GatewayProperty = new PropertyDescriptor<IPAddress>("NetworkPort1GatewayProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<NetworkPortConfiguration> NetworkPort2ConfigurationProperty = new PropertyDescriptor<NetworkPortConfiguration>("NetworkPort2ConfigurationProperty", PropertyAccess.Read, false, editor: "ENM_SYM_NET2_PORT_MODE", defaultValue: NetworkPortConfiguration.IpaSacn);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2IpAddressProperty = new PropertyDescriptor<IPAddress>("NetworkPort2IpAddressProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2SubnetMaskProperty = new PropertyDescriptor<IPAddress>("NetworkPort2SubnetMaskProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2GatewayProperty = new PropertyDescriptor<IPAddress>("NetworkPort2GatewayProperty", PropertyAccess.Read, false, editor: "ETR_IPADDRESS", defaultValue: IPAddress.None);
        public static readonly PropertyDescriptor<uint> PerformanceIndexProperty = new PropertyDescriptor<uint>("performanceIndex", PropertyAccess.Read, false, editor: "ETR_INTVALUE", defaultValue: 0u);

        /// <summary>
        /// The nameProperty argument goes to the base constructor. After that, every descriptor is
        /// registered before any value is written.
        /// </summary>
        internal LocalDeviceConfigurationSympholight(ENetLocalDeviceInfoSympholight deviceInfo, StringPropertyDescriptor nameProperty)
            : base(nameProperty)
        {
            // NameProperty is not declared in this class and comes from the base. It is registered
            // here alongside the local descriptors so that ApplyDeviceInfo can set it like the
            // rest.
            RegisterProperty(NameProperty);
            RegisterProperty(IpAddressProperty);
            RegisterProperty(SubnetMaskProperty);
            RegisterProperty(MacAddressProperty);
            RegisterProperty(SoftwareVersionProperty);
            RegisterProperty(HardwareVersionProperty);
            RegisterProperty(HardwareBaseProperty);
            RegisterProperty(CoreTemperatureProperty);
            RegisterProperty(ChassisTemperatureProperty);
            RegisterProperty(SystemStatusProperty);
            RegisterProperty(InstanceIdProperty);
            RegisterProperty(ConfigurationServerPortProperty);
            RegisterProperty(ShowNameProperty);
            RegisterProperty(ShowTimestampProperty);
            RegisterProperty(EngineFpsProperty);
            RegisterProperty(AutoRestoreShowProperty);
            RegisterProperty(AutomaticNodeReplacementModeProperty);
            RegisterProperty(MaximumLogFileAgeProperty);
            RegisterProperty(TimezoneProperty);
            RegisterProperty(DateTimeProperty);
            RegisterProperty(NetworkPort1ConfigurationProperty);
            RegisterProperty(NetworkPort1IpAddressProperty);
            RegisterProperty(NetworkPort1SubnetMaskProperty);
            RegisterProperty(NetworkPort1GatewayProperty);
            RegisterProperty(NetworkPort2ConfigurationProperty);
            RegisterProperty(NetworkPort2IpAddressProperty);
            RegisterProperty(NetworkPort2SubnetMaskProperty);
            RegisterProperty(NetworkPort2GatewayProperty);
            RegisterProperty(PerformanceIndexProperty);

            // This call runs last, so every descriptor that ApplyDeviceInfo writes to has already
            // been registered on this instance.
            ApplyDeviceInfo(deviceInfo);
        }

        public override void StartSaveConfiguration()
        {
            
        }

        /// <summary>
        /// Maps each message field onto the descriptor of the same meaning, using
        /// SetPropertyValueInternal. The field types match the descriptors' generic types, so no
        /// conversion happens. Values are stored exactly as received, with no checking or
        /// defaulting.
        /// </summary>
        private void ApplyDeviceInfo(ENetLocalDeviceInfoSympholight deviceInfo)
        {
            // A null deviceInfo throws a NullReferenceException here, before any value is set.
            SetPropertyValueInternal(NameProperty, deviceInfo.Name);
            SetPropertyValueInternal(IpAddressProperty, deviceInfo.IpAddress);
            SetPropertyValueInternal(SubnetMaskProperty, deviceInfo.SubnetMask);
            SetPropertyValueInternal(MacAddressProperty, deviceInfo.MacAddress);
            SetPropertyValueInternal(SoftwareVersionProperty, deviceInfo.SoftwareVersion);
            SetPropertyValueInternal(HardwareVersionProperty, deviceInfo.HardwareVersion);
            SetPropertyValueInternal(HardwareBaseProperty, deviceInfo.HardwareBase);
            SetPropertyValueInternal(CoreTemperatureProperty, deviceInfo.CoreTemperature);
            SetPropertyValueInternal(ChassisTemperatureProperty, deviceInfo.ChassisTemperature);
            SetPropertyValueInternal(SystemStatusProperty, deviceInfo.SystemStatus);
            SetPropertyValueInternal(InstanceIdProperty, deviceInfo.InstanceId);
            SetPropertyValueInternal(ConfigurationServerPortProperty, deviceInfo.ConfigurationServerPort);
            SetPropertyValueInternal(ShowNameProperty, deviceInfo.ShowName);
            SetPropertyValueInternal(ShowTimestampProperty, deviceInfo.ShowTimestamp);
            // The frame rate is not checked against the editor's 1–88 range, so an out-of-range
            // value from the message is stored unchanged.
            SetPropertyValueInternal(EngineFpsProperty, deviceInfo.RenderEngineFPS);
            SetPropertyValueInternal(AutoRestoreShowProperty, deviceInfo.AutoRestoreFile);
            SetPropertyValueInternal(AutomaticNodeReplacementModeProperty, deviceInfo.AutomaticNodeReplacementMode);
            SetPropertyValueInternal(MaximumLogFileAgeProperty, deviceInfo.MaximumLogFileAge);
            SetPropertyValueInternal(TimezoneProperty, deviceInfo.Timezone);
            SetPropertyValueInternal(DateTimeProperty, deviceInfo.DateTime);
            SetPropertyValueInternal(NetworkPort1ConfigurationProperty, deviceInfo.NetworkPort1Configuration);
            SetPropertyValueInternal(NetworkPort1IpAddressProperty, deviceInfo.NetworkPort1IpAddress);
            SetPropertyValueInternal(NetworkPort1SubnetMaskProperty, deviceInfo.NetworkPort1SubnetMask);
            SetPropertyValueInternal(NetworkPort1GatewayProperty, deviceInfo.NetworkPort1Gateway);
            SetPropertyValueInternal(NetworkPort2ConfigurationProperty, deviceInfo.NetworkPort2Configuration);
            SetPropertyValueInternal(NetworkPort2IpAddressProperty, deviceInfo.NetworkPort2IpAddress);
            SetPropertyValueInternal(NetworkPort2SubnetMaskProperty, deviceInfo.NetworkPort2SubnetMask);
            SetPropertyValueInternal(NetworkPort2GatewayProperty, deviceInfo.NetworkPort2Gateway);
            // The order of these calls mirrors the registration order but has no effect on the
            // result, because each call writes a different descriptor.
            SetPropertyValueInternal(PerformanceIndexProperty, deviceInfo.PerformanceIndex);
        }
    }
}
