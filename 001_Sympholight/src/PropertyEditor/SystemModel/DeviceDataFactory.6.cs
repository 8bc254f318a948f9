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
        /// Adds the live configuration properties of a device to dataAccessors, grouped by category
        /// according to its live device type. Nothing is added when the device has no configuration
        /// or its type has no case below.
        /// </summary>
        private void ProcessLiveDeviceProperties(ISystemDevice device, ILiveDevice liveDevice, List<IPropertyDataAccessor> dataAccessors, object instance)
        {
            // A live device without a configuration yields no live properties; the caller's list
            // is left unchanged.
            IDeviceConfiguration config = liveDevice.DeviceConfiguration;
            if (config == null)
                return;

            switch (liveDevice.DeviceType)
            {
                case LiveDeviceType.ENet1:
                    {
                        AddProperty(config, ENet1DeviceConfiguration.IpAddressProperty, PR.PropertyGrid_Network, dataAccessors);
                        // MAC address rows go through MacToStringConverter so they are shown in a
                        // readable form instead of as the raw value.
                        AddProperty(config, ENet1DeviceConfiguration.MacAddressProperty, PR.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet1DeviceConfiguration.SoftwareVersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                    }
                    break;
                case LiveDeviceType.ENet2Legacy:
                    {
                        AddProperty(config, ENet2DeviceConfigurationLegacy.IpAddressProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.SubnetMaskProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.PortProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.MacAddressProperty, PR.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.ConnectedToMacAddressProperty, PR.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.HardwareVersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.DateTimeProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.RunlevelProperty, PR.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.TemperatureProperty, PR.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.FanTypeProperty, PR.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationLegacy.FanRpmProperty, PR.PropertyGrid_Status, dataAccessors);
                    }
                    break;

                case LiveDeviceType.ENet2Sympl:
                    {
                        // The trailing true is passed only for the IP address and subnet mask of
                        // this device type; the other network rows use the default.
                        AddProperty(config, ENet2DeviceConfigurationSympl.IpAddressProperty, PR.PropertyGrid_Network, dataAccessors, null, true);
                        AddProperty(config, ENet2DeviceConfigurationSympl.SubnetMaskProperty, PR.PropertyGrid_Network, dataAccessors, null, true);
                        AddProperty(config, ENet2DeviceConfigurationSympl.PortProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.MacAddressProperty, PR.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty, PR.PropertyGrid_Network, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.ConnectedToMacAddressProperty, PR.PropertyGrid_Network, dataAccessors, MacToStringConverter);
                        AddProperty(config, ENet2DeviceConfigurationSympl.HardwareUniqueIdProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.SoftwareVersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.HardwareVersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.DeviceGroupIdProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSympl.RunlevelProperty, PR.PropertyGrid_Status, dataAccessors);
                        // The board temperature row is left out for node types that
                        // SymplProNodeTypes.IsPure reports as pure; the chassis humidity and
                        // temperature rows below are added for every node of this type.
                        if (!SymplProNodeTypes.IsPure(device.Type))
                        {
                            AddProperty(config, ENet2DeviceConfigurationSympl.TemperatureProperty, PR.PropertyGrid_Status, dataAccessors);
                        }
                        AddProperty(config, ENet2DeviceConfigurationSymplPro.HumidityChassisProperty, PR.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplPro.TemperatureChassisProperty, PR.PropertyGrid_Status, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay1Property, PR.PropertyGrid_Relays, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay2Property, PR.PropertyGrid_Relays, dataAccessors);
                        AddProperty(config, ENet2DeviceConfigurationSymplRelayProperties.Relay3Property, PR.PropertyGrid_Relays, dataAccessors);
                    }
                    break;
                case LiveDeviceType.TiUsb:
                    {
                        AddProperty(config, LceDeviceConfiguration.SerialNoProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                    }
                    break;
                case LiveDeviceType.SymplTraceController:
                    {
                        AddProperty(config, SymplTraceControllerDeviceConfiguration.ReachableAddressProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                        // Only a controller with full access gets its settings read from the
                        // device and listed; otherwise only the reachable address is shown. The
                        // casts assume that this device type always carries a
                        // SymplTraceControllerDeviceConfiguration, or they throw
                        // InvalidCastException.
                        if (((SymplTraceControllerDeviceConfiguration)config).HasFullAccessToDevice)
                        {
                            ((SymplTraceControllerDeviceConfiguration)config).RefreshFromDevice();
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.VersionProperty, PR.PropertyGrid_DeviceInfo, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetEnableDhcpClientProperty, PR.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetIpAddressProperty, PR.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetSubnetMaskProperty, PR.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EthernetGatewayIpAddressProperty, PR.PropertyGrid_Ethernet, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiEnableDhcpClientProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiIpAddressProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiSubnetMaskProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiGatewayIpAddressProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiSsidProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.WifiPasswordProperty, PR.PropertyGrid_Wifi, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.SystemTimeProperty, PR.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableAssetTrackingProperty, PR.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.DaliDimmingCurveProperty, PR.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.DaliMinLevelProperty, PR.PropertyGraph_General, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableLightControlProperty, PR.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.RelayBehaviorProperty, PR.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlIntensityOnProperty, PR.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlIntensityOffProperty, PR.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.LightControlMotionDelayProperty, PR.PropertyGrid_RelayControl, dataAccessors);
                            AddProperty(config, SymplTraceControllerDeviceConfiguration.EnableIPv6Property, PR.PropertyGraph_General, dataAccessors);
                        }
                    }
                    break;
                case LiveDeviceType.SymplTraceSensor:
                    {
                        // The name row is cast to PropertyDescriptor<string>, so a configuration
                        // whose NameProperty has another value type throws here.
                        AddProperty(config, (PropertyDescriptor<string>)config.NameProperty, PR.PropertyGrid_General, dataAccessors);

                        // Every double-typed property in the sensor configuration becomes a status
                        // row, in the order GetProperties returns them; a sensor that exposes no
                        // double properties shows only its name.
                        foreach (PropertyDescriptor<double> deviceProp in config.GetProperties().OfType<PropertyDescriptor<double>>())
                        {
                            AddProperty(config, deviceProp, PR.PropertyGrid_Status, dataAccessors);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds one read-only identifying row for each recognised bus interface on the device: a
        /// MAC address for Ethernet, a unique ID, a serial number or an mDNS identifier. Interfaces
        /// of any other type are skipped.
        /// </summary>
        private void ProcessBusInterface(ISystemDevice device, List<IPropertyDataAccessor> dataAccessors)
        {
            foreach (IBusInterface busI in device.BusInterfaces)
            {
                if (busI.Type == EthernetBusInterface.Type)
                {
                    AddAccessor(EthernetBusInterface.AttributeMac, PR.PropertyName_Mac, busI, PR.PropertyGrid_Network, dataAccessors, EthernetBusInterface.AttributeMac.Description, MacToStringConverter, readOnly: true);
                }
                else if(busI.Type == SymplBusInterface.Type)
                {
                    // The description for the unique ID row is borrowed from the hardware type
                    // property of the configuration, not from the attribute itself.
                    AddAccessor(SymplBusInterface.AttributeUniqueId, PR.PropertyName_UniqueId, busI, PR.PropertyGrid_DeviceInfo, dataAccessors, ENet2DeviceConfigurationSympl.HardwareTypeProperty.Description, readOnly: true);
                }
                else if (busI.Type == TiUsbBusInterface.Type)
                {
                    AddAccessor(TiUsbBusInterface.AttributeSerialNo, busI, PR.PropertyGrid_DeviceInfo, dataAccessors, PR.PropertyDescription_SerialNo, true);
                } else if(busI.Type == MDnsDiscoverableBusInterface.Type)
                {
                    // PropertyName_UniqueId is passed in the position that the other overloads use
                    // for a description.
                    AddAccessor(MDnsDiscoverableBusInterface.AttributeIdentifier, busI, PR.PropertyGrid_DeviceInfo, dataAccessors, PR.PropertyName_UniqueId, true);
                }
            }
        }

        /// <summary>
        /// Adds the identifying rows of a child device from its bus interfaces. The two checks are
        /// separate ifs, so a device with both an EBus endpoint and a trace sensor slave interface
        /// gets both rows.
        /// </summary>
        private void ProcessChildDevice(ISystemDevice device, List<IPropertyDataAccessor> dataAccessors)
        {
            for (int i = 0; i < device.BusInterfaces.Count; i++)
            {
                IBusInterface busI = device.BusInterfaces[i];

                if (busI.Type == EBusEndpointBusInterface.Type)
                {
                    // The EBus module UID row is editable, unlike the sensor address row below,
                    // which is read-only.
                    AddAccessor(EBusEndpointBusInterface.AttributeUid, PR.PropertyName_EDmxEBusModuleUID, busI, PR.PropertyGrid_General, dataAccessors, EBusEndpointBusInterface.AttributeUid.Description);
                }
                if(busI.Type == SymplTraceSensorBus.SlaveBusInterfaceType)
                {
                    AddAccessor(SymplTraceSensorBus.AttributeIdentifier, PR.PropertyName_Address, busI, PR.PropertyGrid_General, dataAccessors, SymplTraceSensorBus.AttributeIdentifier.Description, readOnly: true);
                }
            }
        }

        /// <summary>
        /// Adds the live address row for the device types that have one. A null live device, or any
        /// other type, adds nothing.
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
                        // The ENet Ember address is listed under the EBus module UID name and
                        // passed true, while the sensor address below keeps its own name and is
                        // passed false.
                        AddDescriptor(liveDevice, PR.PropertyName_Address, PR.PropertyName_EDmxEBusModuleUID, PR.PropertyGrid_General, dataAccessors, null, true, null, PR.PropertyDescription_LiveDeviceAddress);
                    }
                    break;
                case LiveDeviceType.SymplTraceSensor:
                    {
                        AddDescriptor(liveDevice, PR.PropertyName_Address, PR.PropertyName_Address, PR.PropertyGrid_General, dataAccessors, null, false, null, PR.PropertyDescription_LiveDeviceAddress);
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds the video capture rows for one bus interface: the read-only identifier, then the
        /// capture format row when a live capture interface is given. A null bus interface or list
        /// adds nothing.
        /// </summary>
        private void EnumerateVideoBusInterface(ILiveVideoSourceCaptureDeviceInterface ifc, IBusInterface busI, List<IPropertyDataAccessor> dataAccessors)
        {
            if (busI == null || dataAccessors == null)
            {
                return;
            }

            // The bus interface definition comes from the main Autofac scope on each call; Resolve
            // throws if no IVideoSourceCaptureDeviceBusInterface is registered.
            IVideoSourceCaptureDeviceBusInterface iface = Torverex.Base.IoC.MainLifetimeScope.Resolve<IVideoSourceCaptureDeviceBusInterface>();
            AddAccessor(iface.AttributeIdentifier, busI, PR.PropertyGrid_Settings, dataAccessors, iface.AttributeIdentifier.Description, readOnly: true);
            if (null != ifc)
            {
                var fmt = busI.GetAttribute(iface.AttributeCaptureFormat);
                // The format row is only added when the current format value exposes a
                // FrameDimensions property, since that property descriptor is what the
                // VideoCaptureFormatDataAccessor edits.
                var captureProp = TypeDescriptor.GetProperties(fmt).Find(nameof(IVideoCaptureFormat.FrameDimensions), false);
                if (null != captureProp)
                {
                    // The list of selectable formats comes from the remote capture device. The
                    // "as" cast yields null for a remote device of another kind, and reading
                    // SupportedCaptureFormats then throws NullReferenceException.
                    var availableFormats = (ifc.RemoteVideoSourceDevice as IRemoteVideoSourceCaptureDevice).SupportedCaptureFormats;
                    dataAccessors.Add(new DataAccessors.VideoCaptureFormatDataAccessor(fmt, captureProp, PR.PropertyGrid_Settings,
                        _commandManager, iface.AttributeCaptureFormat.Identifier, availableFormats, iface.AttributeCaptureFormat.Description));
                }
            }
        }

        #endregion
    }
}
