/*
 * Mirrors one networked device's settings and status as a set of typed properties, filled from
 * device-info messages and written back through a remote-control client. The constructor registers
 * every descriptor and then copies a first message into them with UpdateFromDeviceInfoMessage,
 * which runs again for each later message and overwrites all values. Writes are possible only
 * while OperationInterface holds a client: StartSaveConfiguration and the password methods forward
 * to it, and its three completion events clear the dirty flags of the property group each one
 * covers. The date-time provider is shared between timezone lookup on read and the save call.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using Torverex.Base;
using Torverex.Base.Devices;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Controllers.RemoteControl;

namespace SympholightCore.ENet.Management
{
    /// <summary>
    /// Read-only descriptors here are only ever filled from device messages; the Write descriptors
    /// can also be changed locally, and CanWrite adds the condition that a client is attached.
    /// </summary>
    public sealed class ENet2DeviceConfigurationSympholight : DeviceConfiguration
    {
        /// <summary>
        /// Used in two places: turning the message's timezone index into a TimeZoneInfo, and handed
        /// to the client on save.
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;
        /// <summary>
        /// Backing field for OperationInterface; it is changed only through that setter so that
        /// event handlers stay attached to the current client only.
        /// </summary>
        private RemoteControlClient operationInterface;


        /// <summary>
        /// Internal, so instances are built only inside this assembly; nameProperty is passed in
        /// rather than declared here and is registered first along with the other descriptors.
        /// </summary>
        internal ENet2DeviceConfigurationSympholight(ENetDeviceInfoSympholight address, IDateTimeProvider dateTimeProvider, StringPropertyDescriptor nameProperty) : base(nameProperty)
        {
            // Only the message is checked for null; dateTimeProvider is not, but the update at the
            // end of the constructor calls it, so a null provider fails there.
            if (address == null)
                throw new ArgumentNullException(A.EHC.H(302658));
            this.dateTimeProvider = dateTimeProvider;
            // All descriptors are registered before the first UpdateFromDeviceInfoMessage call at
            // the end, so every value the message sets already belongs to this configuration.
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
            RegisterProperty(BackupEnabledProperty);
            RegisterProperty(BackupPartnerAddressProperty);
            RegisterProperty(ControllersInShowProperty);
            RegisterProperty(ConnectedControllersProperty);
            RegisterProperty(IsMutedProperty);
            // Seeds every registered property from the message that first reported the device;
            // later messages go through the same method.
            UpdateFromDeviceInfoMessage(address);
        }
        #region Properties

        /// <summary>
        /// The five descriptors from here to the temperatures are ReadOnly and reflect identity and
        /// hardware; IP, mask and MAC come from the sender fields of the message.
        /// </summary>
        public static readonly PropertyDescriptor<IPAddress> IpAddressProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(102356), PropertyAccess.ReadOnly, false, A.EHC.H(302679), IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> SubnetMaskProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(302738), PropertyAccess.ReadOnly, false, A.EHC.H(302761), IPAddress.None);
        public static readonly PropertyDescriptor<PhysicalAddress> MacAddressProperty = new PropertyDescriptor<PhysicalAddress>(A.EHC.H(302822), PropertyAccess.ReadOnly, false, A.EHC.H(302845), PhysicalAddress.None);
        public static readonly PropertyDescriptor<VersionNo> SoftwareVersionProperty = new PropertyDescriptor<VersionNo>(A.EHC.H(65965), PropertyAccess.ReadOnly, false, A.EHC.H(302934), default(VersionNo));
        public static readonly PropertyDescriptor<VersionNo> HardwareVersionProperty = new PropertyDescriptor<VersionNo>(A.EHC.H(303005), PropertyAccess.ReadOnly, false, A.EHC.H(303038), default(VersionNo));
        public static readonly PropertyDescriptor<SympholightHardwareBase> HardwareBaseProperty = new PropertyDescriptor<SympholightHardwareBase>(A.EHC.H(303109), PropertyAccess.ReadOnly, false, A.EHC.H(303140), SympholightHardwareBase.Unknown);
        /// <summary>
        /// Both temperature descriptors are given null, so until a message arrives there is no
        /// reading rather than a zero.
        /// </summary>
        public static readonly PropertyDescriptor<ENetTemperature> CoreTemperatureProperty = new PropertyDescriptor<ENetTemperature>(A.EHC.H(303205), PropertyAccess.ReadOnly, false, A.EHC.H(303248), null);
        public static readonly PropertyDescriptor<ENetTemperature> ChassisTemperatureProperty = new PropertyDescriptor<ENetTemperature>(A.EHC.H(303380), PropertyAccess.ReadOnly, false, A.EHC.H(303419), null);
        public static readonly PropertyDescriptor<ENetSympholightSystemStatus> SystemStatusProperty = new PropertyDescriptor<ENetSympholightSystemStatus>(A.EHC.H(282150), PropertyAccess.ReadOnly, false, A.EHC.H(303540), ENetSympholightSystemStatus.Ok);
        public static readonly PropertyDescriptor<Guid> InstanceIdProperty = new PropertyDescriptor<Guid>(A.EHC.H(303605), PropertyAccess.ReadOnly, false, A.EHC.H(303628), default(Guid));
        /// <summary>
        /// Filled from the message's WebserverPort field, not from a field of the same name.
        /// </summary>
        public static readonly PropertyDescriptor<ushort> ConfigurationServerPortProperty = new PropertyDescriptor<ushort>(A.EHC.H(303764), PropertyAccess.ReadOnly, false, A.EHC.H(303815), Convert.ToUInt16(0));
        public static readonly PropertyDescriptor<string> ShowNameProperty = new PropertyDescriptor<string>(A.EHC.H(303876), PropertyAccess.ReadOnly, false, A.EHC.H(303895), default(string));
        public static readonly PropertyDescriptor<DateTime> ShowTimestampProperty = new PropertyDescriptor<DateTime>(A.EHC.H(303972), PropertyAccess.ReadOnly, false, A.EHC.H(304001), default(DateTime));
        /// <summary>
        /// First writable group: EngineFps, AutoRestoreShow, AutomaticNodeReplacementMode,
        /// MaximumLogFileAge and Timezone, the five whose dirty flags are cleared together when the
        /// client raises ConfigurationApplied.
        /// </summary>
        public static readonly PropertyDescriptor<Int32> EngineFpsProperty = new PropertyDescriptor<Int32>(A.EHC.H(66101), PropertyAccess.Write, false, A.EHC.H(304131), 30);
        public static readonly PropertyDescriptor<bool> AutoRestoreShowProperty = new PropertyDescriptor<bool>(A.EHC.H(304258), PropertyAccess.Write, false, A.EHC.H(304291), false);
        public static readonly PropertyDescriptor<bool> AutomaticNodeReplacementModeProperty = new PropertyDescriptor<bool>(A.EHC.H(304408), PropertyAccess.Write, false, A.EHC.H(304471), false);
        public static readonly PropertyDescriptor<Int16> MaximumLogFileAgeProperty = new PropertyDescriptor<Int16>(A.EHC.H(304621), PropertyAccess.Write, false, A.EHC.H(304660), Convert.ToInt16(90));
        /// <summary>
        /// Given TimeZoneInfo.Utc; on each update it is replaced by the provider's lookup of the
        /// message's timezone index.
        /// </summary>
        public static readonly PropertyDescriptor<TimeZoneInfo> TimezoneProperty = new PropertyDescriptor<TimeZoneInfo>(A.EHC.H(304800), PropertyAccess.Write, false, A.EHC.H(304817), TimeZoneInfo.Utc);
        /// <summary>
        /// DateTime is ReadOnly even though Timezone is writable, so the device clock can only be
        /// observed here.
        /// </summary>
        public static readonly PropertyDescriptor<DateTime> DateTimeProperty = new PropertyDescriptor<DateTime>(A.EHC.H(304890), PropertyAccess.ReadOnly, false, A.EHC.H(304917), default(DateTime));
        /// <summary>
        /// Second writable group: the eight NetworkPort1/NetworkPort2 descriptors (configuration,
        /// IP, mask, gateway), all cleared together on NetworkSettingsDone.
        /// </summary>
        public static readonly PropertyDescriptor<NetworkPortConfiguration> NetworkPort1ConfigurationProperty = new PropertyDescriptor<NetworkPortConfiguration>(A.EHC.H(304998), PropertyAccess.Write, false, A.EHC.H(305039), NetworkPortConfiguration.Auto);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1IpAddressProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305118), PropertyAccess.Write, false, A.EHC.H(305153), IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1SubnetMaskProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305220), PropertyAccess.Write, false, A.EHC.H(305257), IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort1GatewayProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305324), PropertyAccess.Write, false, A.EHC.H(305359), IPAddress.None);
        public static readonly PropertyDescriptor<NetworkPortConfiguration> NetworkPort2ConfigurationProperty = new PropertyDescriptor<NetworkPortConfiguration>(A.EHC.H(305426), PropertyAccess.Write, false, A.EHC.H(305467), NetworkPortConfiguration.Auto);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2IpAddressProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305546), PropertyAccess.Write, false, A.EHC.H(305581), IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2SubnetMaskProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305648), PropertyAccess.Write, false, A.EHC.H(305685), IPAddress.None);
        public static readonly PropertyDescriptor<IPAddress> NetworkPort2GatewayProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(305752), PropertyAccess.Write, false, A.EHC.H(305787), IPAddress.None);
        /// <summary>
        /// PerformanceIndex through IsMuted are read-only status values copied from each message.
        /// </summary>
        public static readonly PropertyDescriptor<uint> PerformanceIndexProperty = new PropertyDescriptor<uint>(A.EHC.H(305854), PropertyAccess.ReadOnly, false, A.EHC.H(305889), 0);
        public static readonly PropertyDescriptor<bool> BackupEnabledProperty = new PropertyDescriptor<bool>(A.EHC.H(306014), PropertyAccess.ReadOnly, false, A.EHC.H(306043), default(bool));
        public static readonly PropertyDescriptor<IPAddress> BackupPartnerAddressProperty = new PropertyDescriptor<IPAddress>(A.EHC.H(306142), PropertyAccess.ReadOnly, false, A.EHC.H(306193), System.Net.IPAddress.None);
        public static readonly PropertyDescriptor<int> ControllersInShowProperty = new PropertyDescriptor<int>(A.EHC.H(306272), PropertyAccess.ReadOnly, false, A.EHC.H(306311), 0);
        public static readonly PropertyDescriptor<int> ConnectedControllersProperty = new PropertyDescriptor<int>(A.EHC.H(306428), PropertyAccess.ReadOnly, false, A.EHC.H(306043), default(int));
        public static readonly PropertyDescriptor<bool> IsMutedProperty = new PropertyDescriptor<bool>(A.EHC.H(306471), PropertyAccess.ReadOnly, false, A.EHC.H(306043), default(bool));

        /// <summary>
        /// Holds the last message passed to UpdateFromDeviceInfoMessage, stored under its base type
        /// ENetDeviceInfo.
        /// </summary>
        internal ENetDeviceInfo CurrentDeviceInfoMessage { get; private set; }

        #endregion Properties

        /// <summary>
        /// Setting a new client moves the three event subscriptions from the old client to the new
        /// one; assigning null detaches and leaves the configuration unable to write or save.
        /// </summary>
        internal RemoteControlClient OperationInterface
        {
            get => operationInterface;
            set
            {
                // Unsubscribing first means re-assigning the same client does not add its handlers
                // twice, and a replaced client no longer clears flags on this object.
                if (operationInterface != null)
                {
                    operationInterface.ConfigurationApplied -= NETOperationInterfaceConnectionLost;
                    operationInterface.NameApplied -= NETOperationInterfaceDevicePasswordReportReceived;
                    operationInterface.NetworkSettingsDone -= NETOicDevicePortSettingsChanged;
                }
                // The field changes between unsubscribe and subscribe, so handlers are removed
                // from the old value and added to the new one.
                operationInterface = value;
                if (operationInterface != null)
                {
                    operationInterface.ConfigurationApplied += NETOperationInterfaceConnectionLost;
                    operationInterface.NameApplied += NETOperationInterfaceDevicePasswordReportReceived;
                    operationInterface.NetworkSettingsDone += NETOicDevicePortSettingsChanged;
                }
            }
        }

        /// <summary>
        /// Combines the base rule with client presence: a Write descriptor still reports false
        /// while OperationInterface is null, and a ReadOnly descriptor stays false whatever the
        /// client.
        /// </summary>
        public override bool CanWrite(PropertyDescriptorBase descriptor)
        {
            return base.CanWrite(descriptor) && OperationInterface != null;
        }

        /// <inheritdoc />
        public override void StartSaveConfiguration()
        {
            // Does nothing when no client is attached; otherwise the client receives this whole
            // configuration and the shared provider, and flags are cleared later by its events
            // rather than here.
            OperationInterface?.ApplyConfiguration(this, dateTimeProvider);
        }

        /// <summary>
        /// Like SetPassword, a silent no-op when no client is attached, so callers get no sign that
        /// nothing was sent.
        /// </summary>
        public void SuggestPassword(string password)
        {
            OperationInterface?.SuggestPassword(password);
        }

        public void SetPassword(string password)
        {
            OperationInterface?.SetPassword(password);
        }

        /// <summary>
        /// Overwrites every property from the message, writable ones included, so local edits not
        /// yet saved are replaced by device values on each call.
        /// </summary>
        internal void UpdateFromDeviceInfoMessage(ENetDeviceInfoSympholight message)
        {
            // Stored before any property is set, so the stored message already matches the values
            // being written.
            CurrentDeviceInfoMessage = message;
            SetPropertyValueInternal(NameProperty, message.DeviceNameUnicode);
            // The cast reads AddressIpSender and the following sender and version members as
            // declared on ENetDeviceInfo, even where the derived message type declares members of
            // the same name.
            SetPropertyValueInternal(IpAddressProperty, ((ENetDeviceInfo)message).AddressIpSender.ManagedAddress);
            SetPropertyValueInternal(SubnetMaskProperty, ((ENetDeviceInfo)message).IpSubNetMaskSender.ManagedAddress);
            SetPropertyValueInternal(MacAddressProperty, ((ENetDeviceInfo)message).AddressMacSender.PhysicalAddress);
            SetPropertyValueInternal(SoftwareVersionProperty, ((ENetDeviceInfo)message).VersionSoftware);
            SetPropertyValueInternal(HardwareVersionProperty, ((ENetDeviceInfo)message).VersionHardware);
            SetPropertyValueInternal(HardwareBaseProperty, message.HardwareBase);
            SetPropertyValueInternal(CoreTemperatureProperty, message.CoreTemperature);
            SetPropertyValueInternal(ChassisTemperatureProperty, message.ChassisTemperature);
            SetPropertyValueInternal(SystemStatusProperty, message.SystemStatus);
            SetPropertyValueInternal(InstanceIdProperty, message.InstanceId);
            SetPropertyValueInternal(ConfigurationServerPortProperty, message.WebserverPort);
            SetPropertyValueInternal(ShowNameProperty, message.ShowName);
            // Only the .DateTime member of ShowTimestamp is kept, and the same is done for the
            // device clock below.
            SetPropertyValueInternal(ShowTimestampProperty, message.ShowTimestamp.DateTime);
            SetPropertyValueInternal(EngineFpsProperty, message.EngineFps);
            SetPropertyValueInternal(AutoRestoreShowProperty, message.AutoRestoreShow);
            SetPropertyValueInternal(AutomaticNodeReplacementModeProperty, message.AutomaticNodeReplacementMode);
            SetPropertyValueInternal(MaximumLogFileAgeProperty, message.MaximumLogFileAge);
            // The index is cast to int and resolved by the provider, so the timezone shown depends
            // on the provider's index-to-zone mapping.
            SetPropertyValueInternal(TimezoneProperty, dateTimeProvider.GetTimeZoneInfo((int)message.TimezoneIndex));
            SetPropertyValueInternal(DateTimeProperty, message.DateTime.DateTime);
            SetPropertyValueInternal(NetworkPort1ConfigurationProperty, message.NetworkPort1Configuration);
            SetPropertyValueInternal(NetworkPort1IpAddressProperty, message.NetworkPort1IpAddress.ManagedAddress);
            SetPropertyValueInternal(NetworkPort1SubnetMaskProperty, message.NetworkPort1SubnetMask.ManagedAddress);
            SetPropertyValueInternal(NetworkPort1GatewayProperty, message.NetworkPort1Gateway.ManagedAddress);
            SetPropertyValueInternal(NetworkPort2ConfigurationProperty, message.NetworkPort2Configuration);
            SetPropertyValueInternal(NetworkPort2IpAddressProperty, message.NetworkPort2IpAddress.ManagedAddress);
            SetPropertyValueInternal(NetworkPort2SubnetMaskProperty, message.NetworkPort2SubnetMask.ManagedAddress);
            SetPropertyValueInternal(NetworkPort2GatewayProperty, message.NetworkPort2Gateway.ManagedAddress);
            SetPropertyValueInternal(PerformanceIndexProperty, message.PerformanceIndex);
            SetPropertyValueInternal(BackupEnabledProperty, message.BackupEnabled);
            // IP-typed message fields are converted through ManagedAddress before storage, as for
            // the sender and port addresses above.
            SetPropertyValueInternal(BackupPartnerAddressProperty, message.BackupPartnerAddress.ManagedAddress);
            SetPropertyValueInternal(ControllersInShowProperty, message.ControllersInShow);
            SetPropertyValueInternal(ConnectedControllersProperty, message.ConnectedControllers);
            SetPropertyValueInternal(IsMutedProperty, message.IsMuted);
        }

        /// <summary>
        /// Runs on the client's ConfigurationApplied event and marks the five general writable
        /// settings as no longer changed; network and name flags are left as they are.
        /// </summary>
        private void NETOperationInterfaceConnectionLost(object sender, EventArgs e)
        {
            SetPropertyDirtyFlag(MaximumLogFileAgeProperty, false);
            SetPropertyDirtyFlag(TimezoneProperty, false);
            SetPropertyDirtyFlag(EngineFpsProperty, false);
            SetPropertyDirtyFlag(AutoRestoreShowProperty, false);
            SetPropertyDirtyFlag(AutomaticNodeReplacementModeProperty, false);
        }

        /// <summary>
        /// Runs on the client's NameApplied event and clears only the Name property's dirty flag.
        /// </summary>
        private void NETOperationInterfaceDevicePasswordReportReceived(object sender, EventArgs e)
        {
            SetPropertyDirtyFlag(NameProperty, false);
        }

        /// <summary>
        /// Runs on the client's NetworkSettingsDone event and clears the dirty flags of all eight
        /// port settings at once, for both ports, whichever of them were edited.
        /// </summary>
        private void NETOicDevicePortSettingsChanged(object sender, EventArgs eventArgs)
        {
            SetPropertyDirtyFlag(NetworkPort1ConfigurationProperty, false);
            SetPropertyDirtyFlag(NetworkPort1IpAddressProperty, false);
            SetPropertyDirtyFlag(NetworkPort1SubnetMaskProperty, false);
            SetPropertyDirtyFlag(NetworkPort1GatewayProperty, false);
            SetPropertyDirtyFlag(NetworkPort2ConfigurationProperty, false);
            SetPropertyDirtyFlag(NetworkPort2IpAddressProperty, false);
            SetPropertyDirtyFlag(NetworkPort2SubnetMaskProperty, false);
            SetPropertyDirtyFlag(NetworkPort2GatewayProperty, false);
        }
    }
}
