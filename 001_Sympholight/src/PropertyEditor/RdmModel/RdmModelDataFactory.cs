/*
 * Builds the property grid's data accessors for RDM device selection objects and for values
 * implementing IRdmCollectionElementProperty. GetProperties walks either the selection's
 * descriptors or the element's Children and turns each into an accessor. A selection property with
 * children becomes one collection accessor, sensor specific or generic. A top-level leaf goes
 * through CreatePropertyAccessor, which picks a typed or event accessor by the descriptor's
 * ValueType. A property with no matching type produces null and is left out of the result.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Sympholight.PropertyEditor.RdmModel.DataAccessors;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;

namespace Sympholight.PropertyEditor.RdmModel
{
    using Sympholight.PropertyEditor.RdmModel.Properties;

    /// <summary>
    /// Derives from the Actipro SpecificTypeDataFactory; the parameterless constructor sets up
    /// nothing, so all work happens per call.
    /// </summary>
    public class RdmModelDataFactory : SpecificTypeDataFactory
    {
        public RdmModelDataFactory()
        {
        }

        /// <summary>
        /// The same two types are tested in GetProperties; a value of any other type yields an
        /// empty list.
        /// </summary>
        public override IEnumerable<Type> GetViableTypes()
        {
            return new[]
                {
                    typeof(RdmDeviceSelectionObject),
                    typeof(IRdmCollectionElementProperty)

                };
        }

        /// <summary>
        /// Always returns a list, empty when the value matches neither type; accessors keep the
        /// order of Descriptors or Children.
        /// </summary>
        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            var propertyDataAccessorCollection = new List<IPropertyDataAccessor>();

            if (value is RdmDeviceSelectionObject rdmDeviceSelection)
            {
                foreach (var descriptor in rdmDeviceSelection.Descriptors)
                {
                    // Each descriptor's own Converter is handed on, so typed accessors convert
                    // with it.
                    AddProperty(rdmDeviceSelection, descriptor, propertyDataAccessorCollection, descriptor.Converter);
                }
            }
            else if (value is IRdmCollectionElementProperty rdmCollectionElement)
            {
                propertyDataAccessorCollection.AddRange(AddProperty(rdmCollectionElement));
            }
            return propertyDataAccessorCollection;
        }

        /// <summary>
        /// Each child's descriptor comes from the owning selection object and is dereferenced for
        /// its Converter before any check, so GetDescriptor must return one for every child. A null
        /// Children gives an empty result, and children of unmapped types are dropped.
        /// </summary>
        private static IEnumerable<IPropertyDataAccessor> AddProperty(IRdmCollectionElementProperty value)
        {
            var properties = new List<IPropertyDataAccessor>();

            var collection = value.Children;
            if(collection != null)
            {
                foreach (var item in collection)
                {
                    var itemDescriptor = value.SelectionObject.GetDescriptor(item);
                    var itemAccessor = CreatePropertyAccessor(item, itemDescriptor, itemDescriptor.Converter);
                    if (itemAccessor != null)
                    {
                        properties.Add(itemAccessor);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Used for top-level leaf properties; a null accessor from an unmapped type is not added.
        /// </summary>
        private void AddProperty(RdmPropertyBase property, RdmPropertyDescriptorBase propertyDescriptor, List<IPropertyDataAccessor> propertyDataAccessorCollection, System.ComponentModel.TypeConverter converter = null)
        {
            var singleProperty = CreatePropertyAccessor(property, propertyDescriptor, converter);
            if (singleProperty != null)
            {
                propertyDataAccessorCollection.Add(singleProperty);
            }
        }

        /// <summary>
        /// Decision order: an unknown descriptor adds nothing; a property with any children becomes
        /// a single collection accessor whatever its Parent; a leaf is added only when it has no
        /// Parent. E.g. a property with two children yields one collection entry, not two leaf
        /// entries.
        /// </summary>
        private void AddProperty(RdmDeviceSelectionObject rdmDeviceSelection, RdmPropertyDescriptorBase propertyDescriptor, List<IPropertyDataAccessor> propertyDataAccessorCollection, System.ComponentModel.TypeConverter converter = null)
        {
            var property = rdmDeviceSelection.GetProperty(propertyDescriptor);
            if (property == null)
            {
                return;
            }
            // Childs is read without a null check, so every property returned by GetProperty must
            // carry a children collection.
            if (property.Childs.Count > 0)
            {
                AddCollection(rdmDeviceSelection, propertyDescriptor, propertyDataAccessorCollection);
                // Without this return a parentless collection would also be added as a leaf
                // accessor.
                return;
            }
            if(property.Parent == null)
            {
                AddProperty(property, propertyDescriptor, propertyDataAccessorCollection, converter);
            }
        }

        /// <summary>
        /// Looks the property up again by descriptor. The sensor collection is chosen only when the
        /// property's ValueType equals RdmSensorValueProperty exactly, so a subclass would get the
        /// generic collection.
        /// </summary>
        private static void AddCollection(RdmDeviceSelectionObject rdmDeviceSelection, RdmPropertyDescriptorBase propertyDescriptor, ICollection<IPropertyDataAccessor> propertyDataAccessorCollection)
        {
            var property = rdmDeviceSelection.GetProperty(propertyDescriptor);
            if (property != null)
            {
                if (property.ValueType == typeof(RdmSensorValueProperty) )
                {
                    propertyDataAccessorCollection.Add(new RdmPropertyCollectionDataAccessor(
                        new RdmSensorCollectionProperty(property as RdmSensorValueProperty, rdmDeviceSelection),
                        propertyDescriptor));
                }
                else
                {
                    propertyDataAccessorCollection.Add(new RdmPropertyCollectionDataAccessor(
                        new RdmCollectionElementProperty(property, rdmDeviceSelection),
                        propertyDescriptor));
                }
            }
        }

        /// <summary>
        /// Dispatch is by exact equality on the descriptor's ValueType, tested in order, so a
        /// derived or nullable type matches no branch and yields null. The property and descriptor
        /// are cast with as, so they must be the matching generic types; a mismatch hands the
        /// accessor null instead of throwing. E.g. a descriptor whose ValueType is ushort produces
        /// RdmPropertyDataAccessor&lt;ushort&gt; over an RdmGenericProperty&lt;ushort&gt;.
        /// </summary>
        private static IPropertyDataAccessor CreatePropertyAccessor(RdmPropertyBase property, RdmPropertyDescriptorBase propertyDescriptor, System.ComponentModel.TypeConverter converter)
        {
            if (propertyDescriptor.ValueType == typeof(uint))
            {
                return new RdmPropertyDataAccessor<uint>(property as RdmGenericProperty<uint>, propertyDescriptor as RdmGenericPropertyDescriptor<uint>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(ushort))
            {
                return new RdmPropertyDataAccessor<ushort>(property as RdmGenericProperty<ushort>, propertyDescriptor as RdmGenericPropertyDescriptor<ushort>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(short))
            {
                return new RdmPropertyDataAccessor<short>(property as RdmGenericProperty<short>, propertyDescriptor as RdmGenericPropertyDescriptor<short>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(int))
            {
                return new RdmPropertyDataAccessor<int>(property as RdmGenericProperty<int>, propertyDescriptor as RdmGenericPropertyDescriptor<int>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(bool))
            {
                return new RdmPropertyDataAccessor<bool>(property as RdmGenericProperty<bool>, propertyDescriptor as RdmGenericPropertyDescriptor<bool>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(string))
            {
                return new RdmPropertyDataAccessor<string>(property as RdmGenericProperty<string>, propertyDescriptor as RdmGenericPropertyDescriptor<string>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(byte))
            {
                return new RdmPropertyDataAccessor<byte>(property as RdmGenericProperty<byte>, propertyDescriptor as RdmGenericPropertyDescriptor<byte>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(sbyte))
            {
                return new RdmPropertyDataAccessor<sbyte>(property as RdmGenericProperty<sbyte>, propertyDescriptor as RdmGenericPropertyDescriptor<sbyte>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmVersion))
            {
                return new RdmPropertyDataAccessor<RdmVersion>(property as RdmGenericProperty<RdmVersion>, propertyDescriptor as RdmGenericPropertyDescriptor<RdmVersion>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(DateTime))
            {
                return new RdmPropertyDataAccessor<DateTime>(property as RdmGenericProperty<DateTime>, propertyDescriptor as RdmGenericPropertyDescriptor<DateTime>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmProductCategory))
            {
                return new RdmPropertyDataAccessor<RdmProductCategory>(property as RdmGenericProperty<RdmProductCategory>, propertyDescriptor as RdmGenericPropertyDescriptor<RdmProductCategory>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmProductCategoryDetail))
            {
                return new RdmPropertyDataAccessor<RdmProductCategoryDetail>(property as RdmGenericProperty<RdmProductCategoryDetail>, propertyDescriptor as RdmGenericPropertyDescriptor<RdmProductCategoryDetail>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmUniqueId))
            {
                return new RdmPropertyDataAccessor<RdmUniqueId>(property as RdmGenericProperty<RdmUniqueId>, propertyDescriptor as RdmGenericPropertyDescriptor<RdmUniqueId>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmSensorType))
            {
                return new RdmPropertyDataAccessor<RdmSensorType>(property as RdmGenericProperty<RdmSensorType>, propertyDescriptor as RdmGenericPropertyDescriptor<RdmSensorType>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmSetEventAttribute))
            {
                // This attribute type selects a set-event accessor with its own descriptor type;
                // the converter is not used.
                return new RdmSetEventDataAccessor(property as RdmSetEventProperty, propertyDescriptor as RdmSetEventPropertyDescriptor);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmCommStatusParameterVM))
            {
                // View-model properties are wrapped in a dummy event accessor bound to their Value
                // property by name, passing true; the converter is not used.
                return new RdmDummyEventDataAccessor(property as RdmCommStatusParameterVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmPerformSelfTestVM))
            {
                return new RdmDummyEventDataAccessor(property as RdmPerformSelfTestVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmRecordSensorsParameterVM))
            {
                return new RdmDummyEventDataAccessor(property as RdmRecordSensorsParameterVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(System.Collections.BitArray))
            {
                // BitArray values use the generic typed accessor like the scalar types above.
                return new RdmPropertyDataAccessor<System.Collections.BitArray>(property as RdmGenericProperty<System.Collections.BitArray>, propertyDescriptor as RdmGenericPropertyDescriptor <System.Collections.BitArray>, converter);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmCapturePresetParameterVM))
            {
                return new RdmDummyEventDataAccessor(property as RdmCapturePresetParameterVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmPresetPlaybackParameterVM))
            {
                return new RdmDummyEventDataAccessor(property as RdmPresetPlaybackParameterVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmLockStateParameterVM))
            {
                // For the lock state view model, Value is the state's name, or its number when no
                // description matches.
                return new RdmDummyEventDataAccessor(property as RdmLockStateParameterVM, propertyDescriptor, "Value", true);
            }
            else if (propertyDescriptor.ValueType == typeof(RdmResetDeviceParameterVM))
            {
                return new RdmDummyEventDataAccessor(property as RdmResetDeviceParameterVM, propertyDescriptor, "Value", true);
            }
            // Null means no accessor; every caller checks for it and skips the property.
            return null;
        }
        
    }
}
