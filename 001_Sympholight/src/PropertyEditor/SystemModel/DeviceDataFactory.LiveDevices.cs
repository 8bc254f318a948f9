/*
 * Builds property-grid rows for a system device's live hardware and bus interfaces by appending
 * property data accessors to a list the caller supplies, each under a category string.
 * ProcessLiveDeviceProperties chooses configuration descriptors from the live device's type.
 * ProcessBusInterface and ProcessChildDevice turn known bus interface attributes into rows.
 * EnumerateLiveDeviceProperties adds an address row for two live device types.
 * EnumerateVideoBusInterface adds identifier and capture-format rows for a video capture bus
 * interface. The methods share no state beyond that list and the AddProperty, AddAccessor and
 * AddDescriptor helpers, and rows are appended in the order the calls are made.
 */
using ActiproSoftware.Documents;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Autofac;
using Torverex.Base;
using Torverex.Contracts;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Description;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Management;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
using Torverex.Devices.Interfaces.Protocols.MDns.Topology;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.VideoInput.Contracts;
using Torverex.VideoInput.Contracts.DeviceManagement;
using Sympholight.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Gets the SystemModel property data from a device.
    /// </summary>
    public partial class DeviceDataFactory : SpecificTypeDataFactory
    {
        #region Private Methods

        /// <summary>
        /// Adds one row per configuration descriptor chosen by liveDevice.DeviceType, all read from
        /// the live device's configuration object. Device types without a case in the switch add
        /// nothing. The device argument is read only by the Sympl branch, which uses the node type
        /// to decide whether a temperature row is shown.
        /// </summary>
        private void ProcessLiveDeviceProperties(ISystemDevice device, ILiveDevice liveDevice, List<IPropertyDataAccessor> dataAccessors, object instance)
        {
            IDeviceConfiguration config = liveDevice.DeviceConfiguration;
            // A live device without a configuration contributes no rows, and every case below
            // relies on config being non-null after this point.
            if (config == null)
                return;

            switch (liveDevice.DeviceType)
            {
                case LiveDeviceType.ENet1:
                    {
                        // ENet1 devices expose only three rows: IP address, MAC address and
                        // software version.
                        AddProperty(config, ENet1DeviceConfiguration.IpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        // MAC address rows go through MacToStringConverter so they are shown in a
                        // readable form instead of as the raw value.
                        AddProperty(config, ENet1DeviceConfiguration.MacAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet1DeviceConfiguration.SoftwareVersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                    }
                    break;
                case LiveDeviceType.ENet2Legacy:
                    {
                        // The legacy ENet2 layout has no hardware unique id, group id, chassis
                        // sensors or relays, but it does have date/time and fan rows.
                        AddProperty(config, ENet2DeviceConfigurationLegacy.IpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.SubnetMaskProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.PortProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.MacAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.ConnectedToMacAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.HardwareVersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.DateTimeProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.RunlevelProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.TemperatureProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.FanTypeProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.FanRpmProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                    }
                    break;

                case LiveDeviceType.ENet2Sympl:
                    {
                        // Only the IP address and subnet mask rows pass an explicit null converter
                        // and a trailing true flag to AddProperty; the other rows in this case use
                        // the defaults.
                        AddProperty(config, ENet2DeviceConfigurationSympl.IpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, null, true);
                        AddProperty(config, ENet2DeviceConfigurationSympl.SubnetMaskProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, null, true);
                        AddProperty(config, ENet2DeviceConfigurationSympl.PortProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.MacAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.ConnectedToMacAddressProperty, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationSympl.HardwareUniqueIdProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.SoftwareVersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.HardwareVersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.DeviceGroupIdProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.RunlevelProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        // The per-node temperature row is left out when SymplProNodeTypes.IsPure
                        // returns true for the device type. The chassis humidity, chassis
                        // temperature and relay rows below are added in either case.
                        if (!SymplProNodeTypes.IsPure(device.Type))
                        {
                            AddProperty(config, ENet2DeviceConfigurationSympl.TemperatureProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        }
                        // These descriptors belong to other configuration classes but are read
                        // from the same config object, so that object must support them for the
                        // rows to have values.
                        AddProperty(config, ENet2DeviceConfigurationSymplPro.HumidityChassisProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplPro.TemperatureChassisProperty, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay1Property, DevicePropertyGridStrings.PropertyGrid_Relays, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay2Property, DevicePropertyGridStrings.PropertyGrid_Relays, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay3Property, DevicePropertyGridStrings.PropertyGrid_Relays, dataAccessors);
                    }
                    break;
                case LiveDeviceType.TiUsb:
                    {
                        AddProperty(config, LceDeviceConfiguration.SerialNoProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                    }
                    break;
                case LiveDeviceType.SymplTraceController:
                    {
                        // The reachable address is the only row added when the controller lacks
                        // full access, so a restricted controller shows just this one entry.
                        AddProperty(config, SymplTraceControllerDeviceConfiguration.ReachableAddressProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                        // The cast assumes a SymplTraceController always carries a
                        // SymplTraceControllerDeviceConfiguration; any other configuration type
                        // throws an InvalidCastException here.
                        if (((SymplTraceControllerDeviceConfiguration)config).HasFullAccessToDevice)
                        {
                            ((SymplTraceControllerDeviceConfiguration)config).RefreshFromDevice();
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.VersionProperty, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetEnableDhcpClientProperty, DevicePropertyGridStrings.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetSubnetMaskProperty, DevicePropertyGridStrings.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetGatewayIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiEnableDhcpClientProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiSubnetMaskProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiGatewayIpAddressProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiSsidProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            // The Wi-Fi password goes through the same AddProperty path as the
                            // other rows, with no converter and no special read-only flag passed
                            // here.
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiPasswordProperty, DevicePropertyGridStrings.PropertyGrid_Wifi, dataAccessors);
                            // System time, asset tracking, DALI and IPv6 rows share the
                            // PropertyGraph_General category, while the light and relay rows use
                            // PropertyGrid_RelayControl.
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.SystemTimeProperty, DevicePropertyGridStrings.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableAssetTrackingProperty, DevicePropertyGridStrings.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.DaliDimmingCurveProperty, DevicePropertyGridStrings.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.DaliMinLevelProperty, DevicePropertyGridStrings.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableLightControlProperty, DevicePropertyGridStrings.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.RelayBehaviorProperty, DevicePropertyGridStrings.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlIntensityOnProperty, DevicePropertyGridStrings.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlIntensityOffProperty, DevicePropertyGridStrings.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlMotionDelayProperty, DevicePropertyGridStrings.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableIPv6Property, DevicePropertyGridStrings.PropertyGraph_General, dataAccessors);
                        }
                    }
                    break;
                case LiveDeviceType.SymplTraceSensor:
                    {
                        // The name row requires NameProperty to be a PropertyDescriptor<string>;
                        // any other descriptor type throws on this cast.
                        AddProperty(config, (PropertyDescriptor<string>)config.NameProperty, DevicePropertyGridStrings.PropertyGrid_General, dataAccessors);

                        // Every descriptor of type double that the sensor configuration reports
                        // becomes a Status row, in the order GetProperties yields them.
                        // Descriptors of any other value type are skipped, so a sensor with no
                        // double-valued properties shows only its name.
                        foreach (PropertyDescriptor<double> deviceProp in config.GetProperties().OfType<PropertyDescriptor<double>>())
                        {
                            AddProperty(config, deviceProp, DevicePropertyGridStrings.PropertyGrid_Status, dataAccessors);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks each bus interface of the device against four known interface types and adds at
        /// most one row per interface; interfaces of other types add nothing. A device with two
        /// Ethernet interfaces therefore gets two MAC rows.
        /// </summary>
        private void ProcessBusInterface(ISystemDevice device, List<IPropertyDataAccessor> dataAccessors)
        {
            foreach (IBusInterface busI in device.BusInterfaces)
            {
                if (busI.Type == EthernetBusInterface.Type)
                {
                    // The Ethernet MAC is shown read-only and formatted through
                    // MacToStringConverter, the same converter the configuration MAC rows use.
                    AddAccessor(EthernetBusInterface.AttributeMac, DevicePropertyGridStrings.PropertyName_Mac, busI, DevicePropertyGridStrings.PropertyGrid_Network, dataAccessors, EthernetBusInterface.AttributeMac.Description, MacToStringConverter, readOnly: true);
                }
                else if(busI.Type == SymplBusInterface.Type)
                {
                    // The unique id is shown read-only under DeviceInfo, and its description text
                    // comes from ENet2DeviceConfigurationSympl.HardwareTypeProperty.
                    AddAccessor(SymplBusInterface.AttributeUniqueId, DevicePropertyGridStrings.PropertyName_UniqueId, busI, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors, ENet2DeviceConfigurationSympl.HardwareTypeProperty.Description, readOnly: true);
                }
                else if (busI.Type == TiUsbBusInterface.Type)
                {
                    // This AddAccessor overload takes no separate display name; the serial number
                    // goes under DeviceInfo, with true passed positionally where the calls above
                    // pass readOnly by name.
                    AddAccessor(TiUsbBusInterface.AttributeSerialNo, busI, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors, DevicePropertyGridStrings.PropertyDescription_SerialNo, true);
                } else if(busI.Type == MDnsDiscoverableBusInterface.Type)
                {
                    AddAccessor(MDnsDiscoverableBusInterface.AttributeIdentifier, busI, DevicePropertyGridStrings.PropertyGrid_DeviceInfo, dataAccessors, DevicePropertyGridStrings.PropertyName_UniqueId, true);
                }
            }
        }

        /// <summary>
        /// Walks the bus interfaces by index and uses two independent checks rather than an else
        /// chain, so an interface is tested against both the EBus endpoint type and the sensor
        /// slave type.
        /// </summary>
        private void ProcessChildDevice(ISystemDevice device, List<IPropertyDataAccessor> dataAccessors)
        {
            for (int i = 0; i < device.BusInterfaces.Count; i++)
            {
                IBusInterface busI = device.BusInterfaces[i];

                if (busI.Type == EBusEndpointBusInterface.Type)
                {
                    // The EBus module UID row lands under General and, unlike the sensor address
                    // row below, is not marked read-only.
                    AddAccessor(EBusEndpointBusInterface.AttributeUid, DevicePropertyGridStrings.PropertyName_EDmxEBusModuleUID, busI, DevicePropertyGridStrings.PropertyGrid_General, dataAccessors, EBusEndpointBusInterface.AttributeUid.Description);
                }
                if(busI.Type == SymplTraceSensorBus.SlaveBusInterfaceType)
                {
                    // A sensor on the trace sensor bus shows its bus identifier as a read-only
                    // Address row.
                    AddAccessor(SymplTraceSensorBus.AttributeIdentifier, DevicePropertyGridStrings.PropertyName_Address, busI, DevicePropertyGridStrings.PropertyGrid_General, dataAccessors, SymplTraceSensorBus.AttributeIdentifier.Description, readOnly: true);
                }
            }
        }

        /// <summary>
        /// Adds an address row built from the live device itself, not from its configuration. A
        /// null live device or any type other than the two handled here adds nothing.
        /// </summary>
        private void EnumerateLiveDeviceProperties(ILiveDevice liveDevice, List<IPropertyDataAccessor> dataAccessors)
        {
            if (liveDevice == null)
            {
                return;
            }

            switch (liveDevice.DeviceType)
            {
                case LiveDeviceType.ENet2Sympl:
                    {
                        // For ENet2Sympl devices the row is given the EBus module UID name as its
                        // second argument and true as its flag, where the sensor case below passes
                        // the Address name and false.
                        AddDescriptor(liveDevice, DevicePropertyGridStrings.PropertyName_Address, DevicePropertyGridStrings.PropertyName_EDmxEBusModuleUID, DevicePropertyGridStrings.PropertyGrid_General, dataAccessors, null, true, null, DevicePropertyGridStrings.PropertyDescription_LiveDeviceAddress);
                    }
                    break;
                case LiveDeviceType.SymplTraceSensor:
                    {
                        AddDescriptor(liveDevice, DevicePropertyGridStrings.PropertyName_Address, DevicePropertyGridStrings.PropertyName_Address, DevicePropertyGridStrings.PropertyGrid_General, dataAccessors, null, false, null, DevicePropertyGridStrings.PropertyDescription_LiveDeviceAddress);
                    }
                    break;
            }
        }

        private void EnumerateVideoBusInterface(ILiveVideoSourceCaptureDeviceInterface ifc, IBusInterface busI, List<IPropertyDataAccessor> dataAccessors)
        {
            // Either a missing bus interface or a missing target list stops the method before the
            // IoC container is consulted.
            if (busI == null || dataAccessors == null)
            {
                return;
            }

            // The bus interface definition is resolved from the main Autofac lifetime scope on
            // every call. If no implementation is registered, Autofac throws here instead of
            // returning null.
            IVideoSourceCaptureDeviceBusInterface iface = Torverex.Base.IoC.MainLifetimeScope.Resolve<IVideoSourceCaptureDeviceBusInterface>();
            // The identifier row is added whenever busI is present, even when no capture device
            // interface is given.
            AddAccessor(iface.AttributeIdentifier, busI, DevicePropertyGridStrings.PropertyGrid_Settings, dataAccessors, iface.AttributeIdentifier.Description, readOnly: true);
            // The capture-format row needs the live capture interface, because the list of
            // selectable formats is read from its remote device.
            if (null != ifc)
            {
                var fmt = busI.GetAttribute(iface.AttributeCaptureFormat);
                // Reflects over the current capture format object for a property named exactly
                // FrameDimensions (case-sensitive, because ignoreCase is false); Find returns null
                // when no such property exists, and then no format row is added.
                var captureProp = TypeDescriptor.GetProperties(fmt).Find(nameof(IVideoCaptureFormat.FrameDimensions), false);
                if (null != captureProp)
                {
                    // The remote device must implement IRemoteVideoSourceCaptureDevice. Otherwise
                    // the as cast yields null and reading SupportedCaptureFormats throws a
                    // NullReferenceException.
                    var availableFormats = (ifc.RemoteVideoSourceDevice as IRemoteVideoSourceCaptureDevice).SupportedCaptureFormats;
                    // The format row is built directly, not through the helpers, because it needs
                    // the format object, its FrameDimensions descriptor, the command manager, the
                    // attribute identifier and the supported formats together.
                    dataAccessors.Add(new DataAccessors.VideoCaptureFormatDataAccessor(fmt, captureProp, DevicePropertyGridStrings.PropertyGrid_Settings,
                        _commandManager, iface.AttributeCaptureFormat.Identifier, availableFormats, iface.AttributeCaptureFormat.Description));
                }
            }
        }

        #endregion
    }
}
