using System;
using System.Collections.Generic;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Contracts.Internal.Devices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// The helper part of the device data factory: the rows of device configuration properties and
    /// the refresh of the grid when the shown device, its peers or the system model change.
    /// </summary>
    public partial class DeviceDataFactory
    {
        /// <summary>
        /// Adds a row for a property of a device configuration, when the configuration has the
        /// property. Edits go through the command manager, so they can be undone.
        /// </summary>
        void AddPropertyAccessor<T>(IDeviceConfiguration config, PropertyDescriptor<T> descriptor, string category,
            List<IPropertyDataAccessor> list, TypeConverter converter, bool? isReadOnly)
        {
            if (config == null || descriptor == null || !config.HasProperty(descriptor))
            {
                return;
            }

            list.Add(new DeviceConfigurationPropertyDataAccessor<T>(config, descriptor, _commandManager,
                _addressEditor.SetFocus, category, converter, isReadOnly));
        }

        /// <summary>
        /// Adds a row for a property of a device configuration (see <see cref="AddPropertyAccessor{T}"/>).
        /// </summary>
        void AddProperty<T>(IDeviceConfiguration config, PropertyDescriptor<T> descriptor, string category,
            List<IPropertyDataAccessor> list, TypeConverter converter = null, bool? isReadOnly = null)
        {
            AddPropertyAccessor(config, descriptor, category, list, converter, isReadOnly);
        }

        /// <summary>
        /// Adds a row for a .NET property of an object (a managed device, its type, a live device).
        /// The descriptor is looked up by name in the given collection, or in the object's own
        /// properties when none is given; a name the object lacks adds nothing. Rows that are not
        /// mergeable are left out when several devices are shown together.
        /// </summary>
        void AddDescriptor(object target, string propertyName, string displayName, string category,
            List<IPropertyDataAccessor> list, PropertyDescriptorCollection properties, bool isMergeable,
            TypeConverter converter, string description)
        {
            if (target == null)
            {
                return;
            }

            var descriptor = (properties ?? TypeDescriptor.GetProperties(target)).Find(propertyName, false);
            if (descriptor == null)
            {
                return;
            }

            list.Add(new DevicePropertyDataAccessor(target, descriptor, category, _commandManager, displayName,
                isMergeable, descriptor.IsReadOnly, converter, description));
        }

        /// <summary>
        /// Adds a row for an attribute of a bus interface or a system device: the value of the
        /// element's attribute, under the given category and display name. An element without the
        /// attribute adds nothing.
        /// </summary>
        void AddGenericDataForInterfaceOfDevice(IAttributeDescriptorBase descriptor, string displayName,
            IAttributedElement element, string category, List<IPropertyDataAccessor> list, string description,
            TypeConverter converter, bool isReadOnly, bool isMergeable)
        {
            if (descriptor == null || element == null || list == null)
            {
                return;
            }

            var attribute = element.FindAttribute(descriptor.Identifier);
            if (attribute == null)
            {
                return;
            }

            var valueDescriptor = TypeDescriptor.GetProperties(attribute).Find("Value", false);
            if (valueDescriptor != null)
            {
                list.Add(new DevicePropertyDataAccessor(attribute, valueDescriptor, category, _commandManager,
                    displayName ?? descriptor.Identifier, isMergeable, isReadOnly, converter, description));
            }
        }

        /// <summary>
        /// Adds a row for an attribute, named by the attribute's identifier.
        /// </summary>
        void AddGenericDataForInterfaceOfDevice(IAttributeDescriptorBase descriptor, IAttributedElement element,
            string category, List<IPropertyDataAccessor> list, string description, bool isReadOnly)
        {
            AddGenericDataForInterfaceOfDevice(descriptor, descriptor?.Identifier, element, category, list, description,
                null, isReadOnly, true);
        }

        /// <summary>
        /// Adds a row for an attribute of a bus interface (see <see cref="AddGenericDataForInterfaceOfDevice(IAttributeDescriptorBase, string, IAttributedElement, string, List{IPropertyDataAccessor}, string, TypeConverter, bool, bool)"/>).
        /// </summary>
        void AddAccessor(IAttributeDescriptorBase descriptor, string displayName, IAttributedElement element,
            string category, List<IPropertyDataAccessor> list, string description, TypeConverter converter = null,
            bool readOnly = false)
        {
            AddGenericDataForInterfaceOfDevice(descriptor, displayName, element, category, list, description,
                converter, readOnly, true);
        }

        /// <summary>
        /// Adds a row for an attribute, named by the attribute's identifier.
        /// </summary>
        void AddAccessor(IAttributeDescriptorBase descriptor, IAttributedElement element, string category,
            List<IPropertyDataAccessor> list, string description, bool readOnly)
        {
            AddGenericDataForInterfaceOfDevice(descriptor, element, category, list, description, readOnly);
        }

        /// <summary>
        /// Adds a row for each setting of a DMX output of the device, grouped as its numbered output.
        /// </summary>
        void AddDmxOutputDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties, int order)
        {
            AddAllAttributesOfBusInterface(busInterface, properties, string.Format("DMX output {0}", order));
        }

        /// <summary>
        /// Adds a row for each setting of the DALI input of the device.
        /// </summary>
        void AddDaliInputDataForBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties)
        {
            AddAllAttributesOfBusInterface(busInterface, properties, "DALI input");
        }

        void AddAllAttributesOfBusInterface(IBusInterface busInterface, List<IPropertyDataAccessor> properties, string category)
        {
            if (busInterface is null || properties is null)
            {
                return;
            }

            foreach (var attribute in busInterface.Attributes)
            {
                AddGenericDataForInterfaceOfDevice(attribute.Descriptor, attribute.Descriptor.Identifier, busInterface, category,
                    properties, attribute.Descriptor.Description, null, false, true);
            }
        }

        /// <summary>
        /// Drops the grid proxies made for the previous subject.
        /// </summary>
        void UpdateDataItems()
        {
            lock (_lockDataItems)
            {
                foreach (var item in _dataItems)
                {
                    item.Dispose();
                }

                _dataItems.Clear();
            }

            lock (_lockAttrUpdate)
            {
                _observedAttributes.Clear();
            }
        }

        void OnCachedDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            OnRefreshNeeded();
        }

        /// <summary>
        /// The attributes of the selected devices whose changes refresh the grid, besides those of
        /// the shown device itself (e.g. the colour type of selected DALI ballasts, on which the
        /// colour temperature rows depend).
        /// </summary>
        readonly HashSet<IAttributeAccessorBase> _observedAttributes = new HashSet<IAttributeAccessorBase>();

        void AddAttributeDescriptors(IEnumerable<IAttributeAccessorBase> attributes)
        {
            if (attributes == null)
            {
                return;
            }

            lock (_lockAttrUpdate)
            {
                foreach (var attribute in attributes)
                {
                    if (attribute != null)
                    {
                        _observedAttributes.Add(attribute);
                    }
                }
            }
        }

        /// <summary>
        /// An attribute of the system model changed: when it belongs to the shown device or is one
        /// of the observed attributes, it is queued (once) and the grid refreshed.
        /// </summary>
        void OnGlobalAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e?.Attribute == null)
            {
                return;
            }

            var shownDevice = (_mainSubject as IManagedDevice)?.SystemDevice ?? _mainSubject as ISystemDevice;
            lock (_lockAttrUpdate)
            {
                if (!_observedAttributes.Contains(e.Attribute) && (shownDevice == null || !ReferenceEquals(e.Attribute.Owner, shownDevice)))
                {
                    return;
                }
            }

            lock (_lockAttrUpdate)
            {
                _delayedAttrToUpdate.Add(e.Attribute);
            }

            OnRefreshNeeded();
        }

        void OnDeviceDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            OnRefreshNeeded();
        }

        void OnManagedDeviceLiveDeviceChanged(object sender, ValueChangedEventArgs<ILiveDevice> e)
        {
            OnRefreshNeeded();
        }

        void OnDeviceOnlineOnAvailableChanged(object sender, EventArgs e)
        {
            OnRefreshNeeded();
        }
    }
}
