/*
 * Builds the ordered list of property-grid accessors for one device configuration, choosing the
 * rows by the configuration's runtime type. Each row goes through AddPropertyAccessor with the
 * configuration, a property descriptor, an A.MF.IQ value, the shared list and an optional
 * converter, so the list order is the order of the calls. The Sympholight branch first reads the
 * device's hardware base and system status, and those values decide which row groups appear. The
 * time zone row is built directly as a TimeZoneInfoPropertyDataAccessor, which also takes the
 * factory's command manager, the address editor's focus callback and the session date-time
 * provider.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Base.Devices;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;
using SympholightCore.ENet.Management;
using SympholightCore.Cooperation.Management;

namespace Sympholight.PropertyEditor.SystemModel;

public partial class DeviceDataFactory : SpecificTypeDataFactory
{
    /// <summary>
    /// Returns a new list on every call, and a null config or a type that matches no branch gives
    /// an empty list. The type tests run in order and the first match wins, so a class deriving
    /// from two tested types gets only the earlier branch's rows.
    /// </summary>
    private List<IPropertyDataAccessor> GetDeviceConfigurationPropertyAccessors(DeviceConfiguration config)
    {
        List<IPropertyDataAccessor> list = new List<IPropertyDataAccessor>();
        // Casting to object makes this a plain reference null check that bypasses any == operator
        // DeviceConfiguration may overload.
        if ((object)config != null)
        {
            if (config is ENet1DeviceConfiguration)
            {
                // ENet1 has the fewest rows: software version, then IP and MAC, which share a
                // second A.MF.IQ argument with the network rows of the other branches.
                AddPropertyAccessor(config, ENet1DeviceConfiguration.SoftwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet1DeviceConfiguration.IpAddressProperty, A.MF.IQ(160820), list, null, null);
                // The MAC address row is the only one in each network group that passes MacToStringConverter,
                // matching the same pattern in every device branch below.
                AddPropertyAccessor(config, ENet1DeviceConfiguration.MacAddressProperty, A.MF.IQ(160820), list, MacToStringConverter, null);
            }
            else if (config is ENet2DeviceConfigurationLegacy)
            {
                AddPropertyAccessor(config, ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationLegacy.HardwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationLegacy.IpAddressProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationLegacy.SubnetMaskProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationLegacy.MacAddressProperty, A.MF.IQ(160820), list, MacToStringConverter, null);
            }
            else if (config is ENet2DeviceConfigurationSympl)
            {
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.SoftwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.HardwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.HardwareUniqueIdProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.IpAddressProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.SubnetMaskProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympl.MacAddressProperty, A.MF.IQ(160820), list, MacToStringConverter, null);
            }
            else if (config is ENet2DeviceConfigurationSympholight || config is LocalDeviceConfigurationSympholight)
            {
                // Both values are read before any row is added because they steer the conditional
                // groups below. LocalDeviceConfigurationSympholight also enters this branch and is
                // read through the ENet2DeviceConfigurationSympholight descriptors.
                SympholightHardwareBase propertyValue = config.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
                ENetSympholightSystemStatus propertyValue2 = config.GetPropertyValue(ENet2DeviceConfigurationSympholight.SystemStatusProperty);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.HardwareBaseProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.SoftwareVersionProperty, A.MF.IQ(160769), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.HardwareVersionProperty, A.MF.IQ(160769), list, null, null);
                // The temperature rows need two tests to pass. The status must be zero or equal
                // A.OF.IQ(69031), and the hardware base, treated as a bit field, must share at
                // least one bit with A.OF.IQ(69035). For example, a nonzero status matching
                // neither value hides both rows whatever the hardware base is.
                if (propertyValue2 == 0 || (int)propertyValue2 == A.OF.IQ(69031))
                {
                    if (((int)propertyValue & A.OF.IQ(69035)) != 0)
                    {
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.CoreTemperatureProperty, A.MF.IQ(160859), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.ChassisTemperatureProperty, A.MF.IQ(160859), list, null, null);
                    }
                }
                // The instance id row is added for every status and hardware base, between the
                // temperature and show groups.
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.InstanceIdProperty, A.MF.IQ(160769), list, null, null);
                // This group uses its own status test, zero or A.OF.IQ(69039), separate from the
                // temperature test. A zero status passes both tests.
                if (propertyValue2 == 0 || (int)propertyValue2 == A.OF.IQ(69039))
                {
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.ShowNameProperty, A.MF.IQ(160769), list, null, null);
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.ShowTimestampProperty, A.MF.IQ(160769), list, null, null);
                    // The cast requires NameProperty to be a PropertyDescriptor<string> at run
                    // time; otherwise it throws InvalidCastException.
                    AddPropertyAccessor(config, (PropertyDescriptor<string>)config.NameProperty, A.MF.IQ(160769), list, null, null);
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.EngineFpsProperty, A.MF.IQ(160769), list, null, null);
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.AutoRestoreShowProperty, A.MF.IQ(160769), list, null, null);
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.AutomaticNodeReplacementModeProperty, A.MF.IQ(160769), list, null, null);
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.MaximumLogFileAgeProperty, A.MF.IQ(160769), list, null, null);
                    // The row appears only when the configuration carries the timezone property.
                    // It is built here rather than through AddPropertyAccessor because its
                    // accessor needs the command manager, the SetFocus callback and the session
                    // date-time provider.
                    if (config.HasProperty(ENet2DeviceConfigurationSympholight.TimezoneProperty))
                    {
                        list.Add(new TimeZoneInfoPropertyDataAccessor(config, ENet2DeviceConfigurationSympholight.TimezoneProperty, _commandManager, _addressEditor.SetFocus, _sessionDateTimeProvider, A.MF.IQ(160769)));
                    }
                    AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.DateTimeProperty, A.MF.IQ(160769), list, null, null);
                    // Here the hardware base is compared by exact equality, not as a bit field.
                    // Port 1 rows appear for either of two values, and port 2 rows for the value
                    // tested below.
                    if ((int)propertyValue == A.OF.IQ(69043) || (int)propertyValue == A.OF.IQ(69047))
                    {
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort1ConfigurationProperty, A.MF.IQ(160886), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty, A.MF.IQ(160886), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort1SubnetMaskProperty, A.MF.IQ(160886), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort1GatewayProperty, A.MF.IQ(160886), list, null, null);
                    }
                    if ((int)propertyValue == A.OF.IQ(69051))
                    {
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort2ConfigurationProperty, A.MF.IQ(160927), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty, A.MF.IQ(160927), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort2SubnetMaskProperty, A.MF.IQ(160927), list, null, null);
                        AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.NetworkPort2GatewayProperty, A.MF.IQ(160927), list, null, null);
                    }
                }
                // The IP address, subnet mask and MAC rows sit outside both status tests, so they
                // close the list for every status and hardware base.
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.IpAddressProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.SubnetMaskProperty, A.MF.IQ(160820), list, null, null);
                AddPropertyAccessor(config, ENet2DeviceConfigurationSympholight.MacAddressProperty, A.MF.IQ(160820), list, MacToStringConverter, null);
            }
            else if (config is DaliDeviceConfiguration)
            {
                // DALI devices get only name, type and status, all under one shared A.MF.IQ
                // argument and with no network rows. The name row carries the same run-time cast
                // requirement as in the Sympholight branch.
                AddPropertyAccessor(config, (PropertyDescriptor<string>)config.NameProperty, A.MF.IQ(160968), list, null, null);
                AddPropertyAccessor(config, DaliDeviceConfiguration.DeviceType, A.MF.IQ(160968), list, null, null);
                AddPropertyAccessor(config, DaliDeviceConfiguration.DeviceStatus, A.MF.IQ(160968), list, null, null);
            }
        }
        // Rows reach the caller in the order they were added, since nothing here sorts them.
        return list;
    }
}
