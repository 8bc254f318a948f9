/*
 * Builds the list of property-grid data accessors for a live device's configuration. It decides
 * which properties appear, under which category name, and whether each one can be edited. The
 * choice depends on the device type and, for some types, on values read from the configuration
 * itself. The single method switches on the device type, and each branch passes the configuration,
 * a property descriptor, a category name and the shared list to AddAccessor, so the resulting
 * order follows the order of the calls. Sympholight devices are further filtered by hardware base
 * and system status, DALI devices by protocol type and by the interface of the class's _liveDevice
 * field, and SymplTrace controllers by whether full device access is available.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Autofac;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Modbus;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Sympholight.EDmx;
using Torverex.VideoInput.Contracts;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;
using SympholightCore.ENet.Management;
using MelleVio;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Provides data accessors for the properties of an <see cref="IDevice"/>.
    /// </summary>
    public partial class DeviceDataFactory : SpecificTypeDataFactory
    {
        #region Device Configuration

        /// <summary>
        /// Returns the accessors for liveDeviceData.DeviceConfiguration. The list is empty when
        /// there is no configuration, and also when the device type matches none of the switch
        /// cases. The result is a new list on every call, so callers can change it without
        /// affecting later calls.
        /// </summary>
        private List<IPropertyDataAccessor> GetDeviceConfigurationAccessors(ILiveDevice liveDeviceData, object viewModel)
        {
            // One list is shared by every branch and handed to each AddAccessor call. Accessors
            // are collected here in the order the calls are made, which is the order the branches
            // below list their properties.
            var accessors = new List<IPropertyDataAccessor>();

            // The configuration is read once and reused by every branch. The DALI branch is the
            // exception: it also reads the configuration again through liveDeviceData.
            var deviceConfiguration = liveDeviceData.DeviceConfiguration;
            // A null configuration skips the whole switch, so the method returns the empty list
            // instead of dereferencing null.
            if (deviceConfiguration != null)
                switch (liveDeviceData.DeviceType)
                {
                    // The first-generation ENet device gets three entries: the software version
                    // under "DeviceConfigurations", and the IP and MAC addresses under
                    // "Networking". The MAC address gets the _macAddressEditor field as its editor
                    // provider.
                    case LiveDeviceType.ENet:
                        AddAccessor(deviceConfiguration, ENet1DeviceConfiguration.SoftwareVersionProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet1DeviceConfiguration.IpAddressProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet1DeviceConfiguration.MacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                        break;
                    // The legacy ENet2 configuration adds the hardware version, subnet mask, and
                    // the IP and MAC address it is connected to. Both MAC address entries get the
                    // _macAddressEditor field as their editor provider.
                    case LiveDeviceType.ENet2:
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.HardwareVersionProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.IpAddressProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.SubnetMaskProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.MacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationLegacy.ConnectedToMacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                        break;
                    // The Sympl ENet2 configuration repeats the legacy ENet2 set and adds a
                    // hardware unique id under "DeviceConfigurations". Both MAC address entries
                    // again use the _macAddressEditor field.
                    case LiveDeviceType.ENetSympl:
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.SoftwareVersionProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.HardwareVersionProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.HardwareUniqueIdProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.IpAddressProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.SubnetMaskProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.MacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty, "Networking", accessors);
                        AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympl.ConnectedToMacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                        break;
                    // This case has its own braces so that hardwareBase and systemStatus stay
                    // local to it. What it adds depends on those two values. Status None shows
                    // both the temperatures and the settings block. Valid shows the temperatures
                    // but not the settings. Booting shows the settings but not the temperatures.
                    // Any other status shows neither, and only the always-present entries remain.
                    case LiveDeviceType.Sympholight:
                        {
                            // Both values are read before any accessor is added, because the
                            // conditions below depend on them.
                            var hardwareBase = deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
                            var systemStatus = deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.SystemStatusProperty);

                            // The hardware base, software version and hardware version are added
                            // for every status and hardware base. The instance id and the address
                            // entries at the end are also always added.
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.HardwareBaseProperty, "DeviceConfigurations", accessors);
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.SoftwareVersionProperty, "DeviceConfigurations", accessors);
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.HardwareVersionProperty, "DeviceConfigurations", accessors);

                            // Temperatures require two conditions. The status must be None or
                            // Valid, and the hardware base must share a bit with
                            // SymphonyContinental or Loretto. For example, Loretto with status
                            // Valid adds both temperature entries, while Loretto with status
                            // Booting adds neither.
                            if (systemStatus == ENetSympholightSystemStatus.None || systemStatus == ENetSympholightSystemStatus.Valid)
                                if ((hardwareBase & (SympholightHardwareBase.SymphonyContinental | SympholightHardwareBase.Loretto)) != 0)
                                {
                                    // The temperature entries go under "Systeminformation" and are
                                    // passed no enableOnles argument.
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.CoreTemperatureProperty, "Systeminformation", accessors);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.ChassisTemperatureProperty, "Systeminformation", accessors);
                                }
                            // The instance id is added between the temperature block and the
                            // settings block, so it keeps that position in the list whatever the
                            // status is.
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.InstanceIdProperty, "DeviceConfigurations", accessors);
                            // The settings block is added only for status None or Booting. It
                            // includes the show, engine, log, time and network-port entries.
                            if (systemStatus == ENetSympholightSystemStatus.None || systemStatus == ENetSympholightSystemStatus.Booting)
                            {
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.ShowNameProperty, "DeviceConfigurations", accessors);
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.ShowTimestampProperty, "DeviceConfigurations", accessors);
                                // The generic NameProperty is cast to PropertyDescriptor<string>
                                // to match this AddAccessor call. If the descriptor is a different
                                // type, the cast throws InvalidCastException.
                                AddAccessor(deviceConfiguration, (PropertyDescriptor<string>)deviceConfiguration.NameProperty, "DeviceConfigurations", accessors);
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.EngineFpsProperty, "DeviceConfigurations", accessors);
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.AutoRestoreShowProperty, "DeviceConfigurations", accessors);
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.AutomaticNodeReplacementModeProperty, "DeviceConfigurations", accessors);
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.MaximumLogFileAgeProperty, "DeviceConfigurations", accessors);

                                // Do not show time zone if device does not support time zone configuration.
                                if (deviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.TimezoneProperty))
                                    accessors.Add(new TimeZoneInfoPropertyDataAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.TimezoneProperty, _messageDispatcher, _focusManager.SetFocus, _undoRecoveryManager, "DeviceConfigurations"));
                                // The date and time entry is added after the optional time zone.
                                // When the time zone is present, it comes right before this entry.
                                AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.DateTimeProperty, "DeviceConfigurations", accessors);
                                // This check uses exact equality, unlike the bit test used for
                                // temperatures. Port 1 is added only when the hardware base is
                                // exactly Symphony or exactly SymphonyContinental, so a value
                                // combining other bits gets no port entries.
                                if (hardwareBase == SympholightHardwareBase.Symphony || hardwareBase == SympholightHardwareBase.SymphonyContinental)
                                {
                                    // All network-port entries are passed enableOnles: true,
                                    // unlike the address entries added at the end of this case.
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty, "Networking", accessors, enableOnles: true);
                                }

                                // Port 2 is added only for SymphonyContinental. For that hardware
                                // base, the list ends up with the port 1 entries followed by the
                                // port 2 entries. For example, SymphonyContinental with status
                                // None adds the temperatures, the instance id, the settings, both
                                // ports, and then the IP address, subnet mask and MAC address.
                                if (hardwareBase == SympholightHardwareBase.SymphonyContinental)
                                {
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty, "Networking", accessors, enableOnles: true);
                                    AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty, "Networking", accessors, enableOnles: true);
                                }
                            }
                            // The IP address, subnet mask and MAC address are added for every
                            // status and hardware base, as the last entries of this case. The MAC
                            // address uses the _macAddressEditor field.
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.IpAddressProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.SubnetMaskProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, ENet2DeviceConfigurationSympholight.MacAddressProperty, "Networking", accessors, editorProvider: _macAddressEditor);
                            // The break lives inside the case's braces. It leaves the switch after
                            // the Sympholight entries have been added.
                            break;
                        }
                    // Every DALI device gets three entries under "DaliInformation": its name
                    // (passed enableOnles: true), the system device type and the device status.
                    // Further entries depend on the protocol type and on the class's _liveDevice
                    // field, not on the liveDeviceData parameter.
                    case LiveDeviceType.DaliDevice:
                        // The name goes through the same string-descriptor cast as in the
                        // Sympholight case.
                        AddAccessor(deviceConfiguration, (PropertyDescriptor<string>)deviceConfiguration.NameProperty, "DaliInformation", accessors, enableOnles: true);
                        AddAccessor(deviceConfiguration, DaliDeviceConfiguration.SystemDeviceType, "DaliInformation", accessors);
                        AddAccessor(deviceConfiguration, DaliDeviceConfiguration.DeviceStatus, "DaliInformation", accessors);
                        // The device type is read from liveDeviceData.DeviceConfiguration, the
                        // same object held in deviceConfiguration. It is then compared with
                        // DaliProtocolType values by their underlying integers.
                        var deviceType = liveDeviceData.DeviceConfiguration.GetPropertyValue(DaliDeviceConfiguration.DeviceType);
                        // The comparison casts both values to int because they are different enum
                        // types. Only their numeric values are compared, so it works as long as
                        // the two enums keep matching numbers.
                        if ((int)deviceType == (int)DaliProtocolType.Ballast)
                        {
                            // Ballast entries are added only when _liveDevice implements
                            // ILiveDaliBallast. Otherwise a ballast-typed device shows just the
                            // three information entries.
                            if (_liveDevice is ILiveDaliBallast liveDaliBallast)
                            {
                                // This flag enables most ballast entries, and it is true only when
                                // the ballast reports IsLivePropertyEditable as true.
                                var deviceAvailable = liveDaliBallast?.IsLivePropertyEditable == true;

                                // The three capability entries (DT6 dimming curves, DT8 colour
                                // temperature, DT8 RGB) are always passed enableOnles: true,
                                // whatever deviceAvailable is.
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastSupportsDt6DimmingCurves, "DaliControlGear", accessors, enableOnles: true);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastSupportsDt8ColorTemperature, "DaliControlGear", accessors, enableOnles: true);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastSupportsDt8ColorRgb, "DaliControlGear", accessors, enableOnles: true);

                                // The group, fade, level and power-on entries follow
                                // deviceAvailable. With a non-editable ballast they are still
                                // added, but are passed enableOnles: false.
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastIsMemberOfGroups, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastFadeTime, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastFadeRate, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                // The dimming curve is the one entry with a wider condition: it is
                                // enabled when the ballast is editable or reports DT6
                                // dimming-curve support. For example, a non-editable ballast with
                                // DT6 support passes true here and false for its neighbours.
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastDimmingCurve, "DaliControlGear", accessors, enableOnles: deviceAvailable || liveDaliBallast?.IsDt6DimmingCurveSupport == true);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastTargetLevel, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastMinLevel, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastMaxLevel, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastSystemFailureLevel, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastPowerOnLevel, "DaliControlGear", accessors, enableOnles: deviceAvailable);

                                // Colour-temperature entries are added only when the ballast is
                                // editable and reports DT8 colour-temperature support. If either
                                // is missing, they are left out of the list entirely rather than
                                // just disabled.
                                if (liveDaliBallast?.IsLivePropertyEditable == true && liveDaliBallast?.IsDt8ColorTemperatureSupport == true)
                                {
                                    // Inside this block deviceAvailable is already true, so these
                                    // three entries are always passed enableOnles: true.
                                    AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastTargetColorTemperature, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                    AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastMinColorTemperature, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                    AddAccessor(deviceConfiguration, DaliBallastConfiguration.BallastMaxColorTemperature, "DaliControlGear", accessors, enableOnles: deviceAvailable);
                                }
                            }
                        }
                        else if ((int)deviceType == (int)DaliProtocolType.Input)
                        {
                            // For input devices, the first interface that matches in this if-else
                            // chain decides the entries. If _liveDevice implemented more than one
                            // of these interfaces, the earlier test would win, so the order of the
                            // tests matters. If none match, only the three information entries
                            // remain.
                            if (_liveDevice is ILiveDaliInputDevice)
                            {
                                // In every input branch deviceAvailable is fixed at true, so all
                                // input entries are passed enableOnles: true. The standard input
                                // device gets its memory banks and GTIN entries.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputDeviceConfiguration.MemoryBanks, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputDeviceConfiguration.Gtin, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                            else if (_liveDevice is ILiveDaliInputGeneric)
                            {
                                // The generic input instance gets the poll rate, resolution, event
                                // filter and event priority entries. These are instance-level
                                // descriptors, not device-level ones.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.ValuePollRateInSeconds, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.Resolution, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventFilter, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventPriority, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                            else if (_liveDevice is ILiveDaliInputAbsolute)
                            {
                                // The absolute input shares resolution, filter and priority with
                                // the other instance types, then adds its mode, report timer and
                                // dead-time timer.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.Resolution, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventFilter, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventPriority, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputAbsoluteConfiguration.Mode, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputAbsoluteConfiguration.ReportTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputAbsoluteConfiguration.DeadtimeTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                            else if (_liveDevice is ILiveDaliInputLightSensor)
                            {
                                // The light sensor gets resolution and priority but no event
                                // filter. It then adds hysteresis, minimum hysteresis and its two
                                // timers.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.Resolution, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventPriority, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputLightSensorConfiguration.Hysteresis, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputLightSensorConfiguration.HysteresisMin, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputLightSensorConfiguration.ReportTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputLightSensorConfiguration.DeadtimeTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                            else if (_liveDevice is ILiveDaliInputOccupancySensor)
                            {
                                // The occupancy sensor lists priority, filter and resolution in
                                // that order. It then adds the hold, report and dead-time timers
                                // and five event-enable flags.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventPriority, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventFilter, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.Resolution, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.HoldTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.ReportTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.DeadtimeTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.EnableOccupiedEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.EnableVacantEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.EnableRepeatEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.EnableMovementEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputOccupationSensorConfiguration.EnableNoMovementEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                            else if (_liveDevice is ILiveDaliInputPushButton)
                            {
                                // The push button gets priority and resolution first, then four
                                // timers and eight event-enable flags. The event filter comes last
                                // here, not near the start, and the list keeps that position.
                                var deviceAvailable = true;

                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventPriority, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.Resolution, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.ShortTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.DoubleTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.RepeatTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.StuckTimer, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableShortPressEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableDoublePressEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableLongPressStartEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableLongPressRepeatEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableLongPressStopEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableButtonPressedEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableButtonReleasedEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputPushButtonConfiguration.EnableButtonStuckFreeEvent, "DaliInformation", accessors, enableOnles: deviceAvailable);
                                AddAccessor(deviceConfiguration, DaliStdInputInstanceConfiguration.EventFilter, "DaliInformation", accessors, enableOnles: deviceAvailable);
                            }
                        }
                        // This break ends the DALI case whether or not any branch above matched.
                        break;
                    // A SymplTrace controller always shows its name under "Settings", its
                    // identifier under "DeviceConfigurations" and its reachable address under
                    // "Networking". The rest is added only with full access.
                    case LiveDeviceType.SymplTraceController:
                        // The name again uses the string-descriptor cast.
                        AddAccessor(deviceConfiguration, (PropertyDescriptor<string>)deviceConfiguration.NameProperty, "Settings", accessors);
                        AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.IdentifierProperty, "DeviceConfigurations", accessors);
                        AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.ReachableAddressProperty, "Networking", accessors);

                        // Here the configuration is cast to
                        // SymplTraceControllerDeviceConfiguration, and the cast throws
                        // InvalidCastException if it is another type. With full access,
                        // RefreshFromDevice is called first and then the remaining entries are
                        // added. So the refresh runs on every call that builds this list with full
                        // access.
                        if (((SymplTraceControllerDeviceConfiguration)deviceConfiguration).HasFullAccessToDevice)
                        {
                            ((SymplTraceControllerDeviceConfiguration)deviceConfiguration).RefreshFromDevice();

                            // The version, the Ethernet and WiFi address settings, system time,
                            // asset tracking and DALI settings are added under their category
                            // names, all without an enableOnles argument.
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.VersionProperty, "DeviceConfigurations", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EthernetEnableDhcpClientProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EthernetIpAddressProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EthernetSubnetMaskProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EthernetGatewayIpAddressProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiEnableDhcpClientProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiIpAddressProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiSubnetMaskProperty, "Networking", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiGatewayIpAddressProperty, "Networking", accessors);
                            // The SSID and password go under their own "WiFi" category, separate
                            // from the WiFi address entries under "Networking".
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiSsidProperty, "WiFi", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.WifiPasswordProperty, "WiFi", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.SystemTimeProperty, "Settings", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EnableAssetTrackingProperty, "Settings", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.DaliDimmingCurveProperty, "Settings", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.DaliMinLevelProperty, "Settings", accessors);
                            // The local light control entries are grouped under
                            // "LocalLightControl". The IPv6 entry that follows returns to
                            // "Settings", so categories are not contiguous in call order.
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EnableLightControlProperty, "LocalLightControl", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.RelayBehaviorProperty, "LocalLightControl", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.LightControlIntensityOnProperty, "LocalLightControl", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.LightControlIntensityOffProperty, "LocalLightControl", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.LightControlMotionDelayProperty, "LocalLightControl", accessors);
                            AddAccessor(deviceConfiguration, SymplTraceControllerDeviceConfiguration.EnableIPv6Property, "Settings", accessors);
                        }
                        // Without full access, the controller's list stops at name, identifier and
                        // reachable address.
                        break;
                    // A SymplTrace sensor box shows its name and identifier, then its numeric
                    // properties.
                    case LiveDeviceType.SymplTraceSensorBox:
                        AddAccessor(deviceConfiguration, (PropertyDescriptor<string>)deviceConfiguration.NameProperty, "Settings", accessors);
                        AddAccessor(deviceConfiguration, SymplTraceSensorBoxDeviceConfiguration.IdentifierProperty, "DeviceConfigurations", accessors);

                        // OfType keeps only the descriptors typed PropertyDescriptor<double>, in
                        // the order GetProperties returns them. Properties of any other value type
                        // are skipped. Every numeric property found is added under "Settings".
                        foreach (var prop in deviceConfiguration.GetProperties().OfType<PropertyDescriptor<double>>())
                        {
                            AddAccessor(deviceConfiguration, prop, "Settings", accessors);
                        }
                        break;
                }

            // The list is returned as built: empty when there is no configuration or no matching
            // case, and otherwise ordered by the AddAccessor calls made above.
            return accessors;
        }
        #endregion
    }
}
