/*
 * Builds the lists of property accessors that a property grid shows for a device or for a
 * selection of fixtures. For a device, AddProperties first takes the identity rows from IQ and,
 * when a system device is present, the address rows from AddAddressProperties. It then adds either
 * live and management rows (when the managed device is online) or bus-interface and child-device
 * rows (when offline). Last come rows chosen by the type of each bus interface, in the order they
 * are appended. AddAddressProperties also records start-address attributes and bus proxies in the
 * shared fields _delayedAttrToUpdate and _dataItems, each guarded by its own lock object. For
 * fixtures, the other overload turns the union of the selected fixtures' group names into numbered
 * rows.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Autofac;
using Torverex.Base;
using Torverex.Devices;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.Relay.Topology;
using Torverex.Devices.Interfaces.AnalogIo.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.VideoInput.Contracts.DeviceManagement;
using Torverex.Contracts.Internal.Devices;

#endregion

namespace Sympholight.PropertyEditor.SystemModel
{
	#region DeviceDataFactory

	/// <summary>
    /// Defines the <see cref="DeviceDataFactory" />.
    /// </summary>
    public partial class DeviceDataFactory : SpecificTypeDataFactory
    {
        #region Public Methods

        /// <summary>
        /// Create a new <see cref="IPropertyDataAccessor"/> instance for the <see cref="IManagedDevice"/> and <see cref="ISystemDevice"/> types.
        /// </summary>
        /// <param name="managedDevice"> The <see cref="IManagedDevice"/> to wrap. </param>
        /// <param name="system"> The <see cref="ISystemDevice"/> to wrap. </param>
        /// <param name="owner"> The owner of this object. </param>
        /// <returns> The new <see cref="IPropertyDataAccessor"/> instance. </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Portable Source File")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Portable Source File")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Portable Source File")]
        private List<IPropertyDataAccessor> AddProperties(IManagedDevice managedDevice, ISystemDevice system, Object owner)
        {
            // Construct the return list.
            var data = new List<IPropertyDataAccessor>();

            // Add managed device data.
            data.AddRange(IQ(managedDevice, system));

            // Add system device data if its valid.
            if (system != null)
            {
                // Add the observable data.
                data.AddRange(AddAddressProperties(system));
            }

            // Depending on whether we're online,
            // load either live or configuration data.
            if (managedDevice.IsOnline)
            {
                // Live device data.
                EnumerateLiveDeviceProperties(managedDevice.LiveDevice, data);

                // Get the managed device's data.
                AddManagementProperties(managedDevice, data);

                // System device data overrides managed data.
                if (managedDevice.LiveDevice != null)
                {
                    // The live branch passes system along even though it may be null here; only
                    // the live device itself is checked before this call.
                    ProcessLiveDeviceProperties(system, managedDevice.LiveDevice, data, owner);
                }
            }
            else
            {
                // Get the config device's data.
                ProcessBusInterface(system, data);

                // Get the managed device's data.
                ProcessChildDevice(system, data);
            }

            // If this is a valid device at a valid address...
            if (system != null)
            {
                // Setup master dmx.
                if (SymplTraceDeviceTypes.SymplTraceMasterDevices.Contains(system.Type))
                {
                    // Only the first matching family applies: a type found in the SymplTrace
                    // master list never reaches the SymplPro or SymplNode Dali checks.
                    AddSymplTraceDataForSystemDevice(system, data);
                }
                    // Setup SymplPro.
                else if (SymplProNodeTypes.IsSupportedType(system.Type))
                {
                    AddGenericDataForSymplProNode(system, data);
                }
                    // Setup SymplNode Dali.
                else if (SymplNodeDaliTypes.IsSupportedType(system.Type))
                {
                    AddGenericDataForSymplNode(system, data);
                }

                // Add the startaddress attribute LAST
                // so that the other properties are surrounded.
                int dmxOutputs = 1;
                int digitalIns = 1;

                // Each bus matches at most one branch because every handled case ends with
                // continue; a bus of any other type adds no rows.
                for (int i = 0; i < system.BusInterfaces.Count; i++)
                {
                    IBusInterface bus = system.BusInterfaces[i];
                    if (bus.Type == SerialRs232BusInterface.Type)
                    {
                        // RS-232 buses and RS-485 master buses are handled identically, with the
                        // same label prefix string.
                        AddSerialDataForBusInterface(bus, data, "-Serial output address=");
                        continue;
                    }

                    if (bus.Type == SerialRs485MasterBusInterface.Type)
                    {
                        AddSerialDataForBusInterface(bus, data, "-Serial output address=");
                        continue;
                    }

                    if (bus.Type == RelayBusInterface.Type)
                    {
                        AddRelayDataForBusInterface(bus, data);
                        continue;
                    }

                    if (bus.Type == AnalogInputBusInterface.Type)
                    {
                        // digitalIns counts analog input buses, not DMX ones, and starts at 1; the
                        // first analog input bus receives 1, the second 2, and so on.
                        AddAnalogInputDataForBusInterface(bus, data, digitalIns);
                        digitalIns += 1;
                        continue;
                    }

                    if (bus.Type == DmxMasterBusInterface.Type)
                    {
                        // dmxOutputs is a 1-based running index over DMX master buses only; with
                        // buses [DMX master, Relay, DMX master], the calls receive 1 and then 2,
                        // because the relay bus does not advance the counter.
                        AddDmxOutputDataForBusInterface(bus, data, dmxOutputs);
                        dmxOutputs += 1;
                        continue;
                    }

                    if (bus.Type == ModbusBusGenericInterface.Type)
                    {
                        AddModbusDataForBusInterface(bus, data);
                        continue;
                    }

                    if (bus.Type == ModbusBusSerialInterface.Type)
                    {
                        AddModbusRtuDataForBusInterface(bus, data);
                        continue;
                    }

                    if (bus.Type == ModbusBusTcpInterface.Type)
                    {
                        AddModbusTcpDataForBusInterface(bus, data);
                        continue;
                    }

                    if (bus.Type == DaliLineInputBusInterface.Type)
                    {
                        AddDaliInputDataForBusInterface(bus, data);
                        continue;
                    }

                    // The bus type to compare against is resolved from the main lifetime scope
                    // each time a bus reaches this check, rather than being read from a static
                    // Type field like the branches above.
                    if (bus.Type == Torverex.Base.IoC.MainLifetimeScope.Resolve<IVideoSourceCaptureDeviceBusInterface>().Type)
                    {
                        // The as-cast yields null when the managed device has no live device, for
                        // example when offline, or when the live device does not implement the
                        // video capture interface, so the callee can receive null here.
                        EnumerateVideoBusInterface(managedDevice.LiveDevice as ILiveVideoSourceCaptureDeviceInterface, bus, data);
                        continue;
                    }
                }
            }

            // Return the data collection.
            return data;
        }

        /// <summary>
        /// The IQ.
        /// </summary>
        /// <param name="managedDevice">The <see cref="IManagedDevice"/>.</param>
        /// <param name="systemDevice">The <see cref="ISystemDevice"/>.</param>
        /// <returns>The <see cref="IEnumerable{IPropertyDataAccessor}"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Portable Source File")]
        private IEnumerable<IPropertyDataAccessor> IQ(IManagedDevice managedDevice, ISystemDevice systemDevice)
        {
            // Construct the return list.
            var data = new List<IPropertyDataAccessor>();

            // If necessary, add the name accessor.
            var device = managedDevice.LiveDevice;
            // The Online row is always added, using the managed device's "Online" property found
            // by exact, case-sensitive name; if no such property exists, Find returns null and
            // that null descriptor is passed on.
            data.Add(new ExtendedGenericPropertyDataAccessor(managedDevice,
                TypeDescriptor.GetProperties(managedDevice).Find("Online", false),
                "Realtime Management",
                "Online",
                "Device online status"));

            // Casting to object makes this a plain reference null check, so any overloaded
            // equality on the configuration type is bypassed; the null-conditional also covers a
            // missing live device.
            if ((object)device?.DeviceConfiguration != null)
            {
                if (device.DeviceConfiguration.NameProperty.Access != PropertyAccess.None)
                {
                    // An Alias row is offered only when the live configuration's name property has
                    // some access level other than None.
                    AddDescriptor(managedDevice, "Alias", "Alias", "Realtime Management", data, TypeDescriptor.GetProperties(managedDevice), false, null, "Device alias.");
                }
            }
            else if (systemDevice != null && _directXCapsUi.AvailableCaps == Torverex.License.Contracts.Internal.DirectXCapabilities.None)
            {
                // The Device ID row is a fallback used only when no live configuration exists, a
                // system device is present and _directXCapsUi reports DirectXCapabilities.None.
                AddDescriptor(systemDevice, nameof(ISystemDevice.ID), "Device ID", "Realtime Management", data, null, false, null, "Device ID");
            }

            // The property collection for DeviceType is fetched once and shared by the Name and
            // Description rows below.
            var properties = TypeDescriptor.GetProperties(managedDevice.DeviceType);
            AddDescriptor(managedDevice.DeviceType, "Name", "Name", "Realtime Management", data, properties, false, null, "Model of device/interface.");
            AddDescriptor(managedDevice.DeviceType, "Description", "Description", "Realtime Management", data, properties, false, null, "Device/interface description.");

            return data;
        }

        /// <summary>
        /// The AddProperties.
        /// </summary>
        /// <param name="fixtureSelectionObject">The <see cref="FixtureSelectionObject"/>.</param>
        /// <returns>The <see cref="IEnumerable{IPropertyDataAccessor}"/>.</returns>
        private IEnumerable<IPropertyDataAccessor> AddProperties(LayoutModel.FixtureSelectionObject fixtureSelectionObject)
        {
            // Construct the return list.
            var data = new List<IPropertyDataAccessor>();
            // groupNames stays null until the first selected item is processed, which
            // distinguishes "nothing selected" from "selected items that belong to no groups".
            HashSet<string> groupNames = null;

            // Validate argument.
            if (fixtureSelectionObject == null)
            {
                // A null selection yields an empty list rather than an exception.
                return data;
            }

            // Add accessors.
            var toLayout = fixtureSelectionObject.CurrentLayout;
            foreach (var fixtureId in fixtureSelectionObject.GetSelectedItems())
            {
                var currentGroupNames = new HashSet<string>();

                // Compile a set of unique names.
                if (toLayout != null)
                {
                    // The layout's groups are copied to an array, and each group is tested for
                    // whether it contains the current fixture id.
                    var allGroups = toLayout.Groups.ToArray();
                    for (int i = 0; i < allGroups.Length; i++)
                    {
                        var group = allGroups[i];
                        if (group.Items.Contains(fixtureId))
                        {
                            currentGroupNames.Add(group.Name);
                        }
                    }
                }

                // Update the group names.
                if (groupNames == null)
                {
                    // The first item's set is adopted directly and later items are merged in; for
                    // fixture A in groups {X, Y} and fixture B in {Y, Z}, the result is {X, Y, Z},
                    // so Y appears only once.
                    groupNames = currentGroupNames;
                }
                else
                {
                    groupNames.UnionWith(currentGroupNames);
                }
            }

            // Create a accessors for all group names.
            var id = 0;
            // With no selected items the set is still null and no group rows are created.
            if (groupNames != null)
            {
                foreach (string o in groupNames)
                {
                    // The counter is incremented before use, so labels start at "Group 1"; the
                    // numbering follows HashSet enumeration order, which is not guaranteed to
                    // match insertion order.
                    id += 1;
                    // Each name becomes the Value of a new A.GroupNameRow, and that "Value"
                    // property is the one the row is built from.
                    var value = new A.GroupNameRow { Value = o };
                    AddDescriptor(value, "Value", string.Format("Group {0}", id), CategoryGroupMembership, data, null, false, null, null);
                }
            }

            return data;
        }

        /// <summary>
        /// The AddAddressProperties.
        /// </summary>
        /// <param name="systemDevice">The <see cref="ISystemDevice"/>.</param>
        /// <returns>The <see cref="IEnumerable{IPropertyDataAccessor}"/>.</returns>
        private IEnumerable<IPropertyDataAccessor> AddAddressProperties(ISystemDevice systemDevice)
        {
            var data = new List<IPropertyDataAccessor>();
            // Buses are scanned in list order; DMX slave and master buses share one branch, and
            // DALI line input and output buses share the other.
            foreach (IBusInterface bus in systemDevice.BusInterfaces)
            {
                // Add address attributes.
                if (bus.Type == DmxSlaveBusInterface.Type ||
                    bus.Type == DmxMasterBusInterface.Type)
                {
                    // The start-address attribute is looked up with the DMX slave's attribute key
                    // for both slave and master buses.
                    var startAddress = bus.GetAttribute(DmxSlaveBusInterface.AttributeStartAddress);

                    if (startAddress != null)
                    {
                        // The attribute is queued in _delayedAttrToUpdate under _lockAttrUpdate
                        // before its descriptor is checked, so it is recorded even when no row
                        // results from it.
                        lock (_lockAttrUpdate)
                        {
                            _delayedAttrToUpdate.Add(startAddress);
                        }

                        // The row binds to the attribute's "Value" property; if the attribute has
                        // no such property, it is skipped silently.
                        var descriptor = TypeDescriptor.GetProperties(startAddress).Find("Value", false);
                        if (descriptor != null)
                        {
                            data.Add(new DataAccessors.DeviceAddressDataAccessor(startAddress, descriptor, "DMX Addressing", _addressEditor, "DMX Address", _wireModel, false, "DMX start address of the interface."));
                        }
                    }

                    // Bus proxies are created only when a system model is available; each proxy is
                    // also kept in _dataItems under _lockDataItems, beyond the returned row.
                    if (_systemModel != null)
                    {
                        var proxy = new DataAccessors.BusPropertyProxy(systemDevice, bus, DmxBus.Type, _systemModel, _addressEditor, _wireModel);
                        lock (_lockDataItems)
                        {
                            _dataItems.Add(proxy);
                        }

                        var descriptor = TypeDescriptor.GetProperties(proxy).Find("Value", false);
                        if (descriptor != null)
                        {
                            var fileIoDataAccessor = new DataAccessors.BusPropertyDataAccessor(proxy, descriptor, "DMX Addressing", _wireModel, _systemModel, false);
                            data.Add(fileIoDataAccessor);
                        }
                    }
                }

                if (bus.Type == DaliLineInputBusInterface.Type ||
                    bus.Type == DaliLineOutputBusInterface.Type)
                {
                    // The DALI input's device-address key is used for both input and output buses.
                    var deviceAddress = bus.GetAttribute(DaliLineInputBusInterface.AttributeDeviceAddress);
                    if (deviceAddress != null)
                    {
                        var descriptor = TypeDescriptor.GetProperties(deviceAddress).Find("Value", false);
                        if (descriptor != null)
                        {
                            // The descriptor comes from the attribute, but the accessor is given
                            // the bus itself together with _commandManager.
                            data.Add(new DataAccessors.DaliAddressAccessor(bus, descriptor, "DALI Addressing", _commandManager, "DALI Address", false, ""));
                        }
                    }

                    if (_systemModel != null)
                    {
                        var proxy = new DataAccessors.BusPropertyProxy(systemDevice, bus, DaliLineBus.Type, _systemModel, _addressEditor, _wireModel);
                        lock (_lockDataItems)
                        {
                            _dataItems.Add(proxy);
                        }

                        var descriptor = TypeDescriptor.GetProperties(proxy).Find("Value", false);
                        if (descriptor != null)
                        {
                            // This is true unless the proxy's target descriptor is a DALI line
                            // output; when Target or Descriptor is null, the null-conditional
                            // yields null, which differs from the output type, so the bus is
                            // treated as an input.
                            var isInterfaceInput = proxy.Target?.Descriptor?.Type != DaliLineOutputBusInterface.Type;
                            var fileIoDataAccessor = new DataAccessors.BusPropertyDataAccessor(proxy, descriptor, "DALI Addressing", _wireModel, _systemModel, isInterfaceInput);
                            data.Add(fileIoDataAccessor);
                        }
                    }
                }
            }

            // Return the accessors.
            return data;
        }

        /// <summary>
        /// The AddManagementProperties.
        /// </summary>
        /// <param name="managedDevice">The <see cref="IManagedDevice"/>.</param>
        /// <param name="data">The <see cref="List{IPropertyDataAccessor}"/>.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Portable Source File")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Portable Source File")]
        private void AddManagementProperties(IManagedDevice managedDevice, List<IPropertyDataAccessor> data)
        {
            // Add the rows.
            AddDescriptor(managedDevice, "Identifier", "Identifier", "Management", data, null, false, null, "Unique device identifier.");
            // Like the Identifier row, these pass a null property collection to AddDescriptor and
            // are grouped under "Management", separate from the "Realtime Management" rows that IQ
            // builds.
            AddDescriptor(managedDevice, "OnlineOperation", "Online operation", "Management", data, null, false, null, "Up- or downloading this device will remove it from the project and place it in the discovered tab, or reload it if it is already there.");
            AddDescriptor(managedDevice, "OfflineOperation", "Offline operation", "Management", data, null, false, null, "Uploading this devices will remove it from the current project.");
        }

        #endregion
    }

	#endregion
}
