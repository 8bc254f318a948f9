/*
 * Holds the properties registered for a selected RDM device as a two-way mapping between
 * descriptors and property view models. RegisterProperty writes both dictionaries together, so
 * GetProperty and GetDescriptor can look up in either direction. FindDescriptor searches the
 * registered descriptors by identifier.
 */
using Sympholight.PropertyEditor.RdmModel.Properties;
using System;
using System.Collections.Generic;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmDeviceSelectionObject
    {
        private readonly Dictionary<RdmPropertyDescriptorBase, RdmPropertyBase> _elementMap =
            new Dictionary<RdmPropertyDescriptorBase, RdmPropertyBase>();

        /// <summary>
        /// Inverse of _elementMap, filled by the same call so that both maps stay in step.
        /// </summary>
        private readonly Dictionary<RdmPropertyBase, RdmPropertyDescriptorBase> _descriptorMap =
            new Dictionary<RdmPropertyBase, RdmPropertyDescriptorBase>();

        public RdmDeviceSelectionObject()
        {

        }

        public bool HasProperties
        {
            get { return _elementMap.Count > 0; }
        }

        public IReadOnlyCollection<RdmPropertyDescriptorBase> Descriptors
        {
            // Returns the dictionary's live key collection, so later registrations show up in it.
            get { return _elementMap.Keys; }
        }

        public RdmPropertyDescriptorBase? FindDescriptor(string identifier)
        {
            // Linear scan comparing Identifier by string equality; returns the first match, or
            // null when none is registered.
            foreach (RdmPropertyDescriptorBase descriptor in this.Descriptors)
            {
                if ((descriptor.Identifier == identifier))
                {
                    return descriptor;
                }
            }

            return null;
        }

        public void RegisterProperty(RdmPropertyDescriptorBase descriptor, RdmPropertyBase property)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            // Descriptor and property must report the same ValueType; for example, an
            // RdmCapturePresetParameterVM registers only with a descriptor for that type.
            if (property.ValueType != descriptor.ValueType)
            {
                throw new ArgumentException("Descriptor type doesn't match Property type");
            }

            // Indexer assignment means that registering an existing descriptor or property again
            // replaces its entry instead of throwing.
            _elementMap[descriptor] = property;
            _descriptorMap[property] = descriptor;
        }

        public RdmPropertyBase? GetProperty(RdmPropertyDescriptorBase descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            RdmPropertyBase? result = null;

            // Null input throws, but an unregistered descriptor simply yields null.
            if (_elementMap.TryGetValue(descriptor, out result))
            {
                return result;
            }

            return null;
        }

        public RdmPropertyDescriptorBase? GetDescriptor(RdmPropertyBase property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            RdmPropertyDescriptorBase? result = null;

            if (_descriptorMap.TryGetValue(property, out result))
            {
                return result;
            }

            return null;
        }
    }
}
