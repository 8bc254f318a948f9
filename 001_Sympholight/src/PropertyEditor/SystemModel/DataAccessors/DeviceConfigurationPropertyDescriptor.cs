/*
 * Adapts one device configuration property for the property grid by wrapping an existing
 * PropertyDescriptor and forwarding nearly every member to it. Only SetValue and ResetValue behave
 * differently. When the component is a DeviceConfigurationPropertyProxy of the same value type,
 * the change is first checked with CanWrite on the device configuration. It is then recorded as a
 * ChangeDeviceConfigurationPropertyCommand on the undo manager instead of being written directly.
 * Name, display name, property type and converter come from the typed value descriptor and
 * TValueType rather than from the wrapped descriptor.
 */
using System;
using System.ComponentModel;
using System.Net;
using Torverex.Contracts.Internal.Devices;
using Sympholight.Commands;
using Sympholight.Commands.Devices;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public sealed class DeviceConfigurationPropertyDescriptor<TValueType> : PropertyDescriptor
    {
        private readonly PropertyDescriptor _baseDescriptor;
        private readonly IDeviceConfiguration _deviceConfiguration;
        private readonly PropertyDescriptor<TValueType> _valueDescriptor;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _focusDelegate;

        /// <summary>
        /// The base constructor copies the wrapped descriptor's metadata, and the wrapped
        /// descriptor is also kept so calls can be forwarded to it at run time.
        /// </summary>
        public DeviceConfigurationPropertyDescriptor(PropertyDescriptor baseDescriptor, IDeviceConfiguration deviceConfiguration, PropertyDescriptor<TValueType> descriptor, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus) : base(baseDescriptor)
        {
            _baseDescriptor = baseDescriptor;
            _deviceConfiguration = deviceConfiguration;
            _valueDescriptor = descriptor;
            _undoRedoManager = undoRedoManager;
            _focusDelegate = focus;
        }

        public override void AddValueChanged(object component, EventHandler handler)
        {
            _baseDescriptor.AddValueChanged(component, handler);
        }

        public override bool CanResetValue(object component)
        {
            return _baseDescriptor.CanResetValue(component);
        }

        public override bool Equals(object obj)
        {
            // Identity or the wrapped descriptor's equality decides the result, and GetHashCode
            // below also uses the wrapped descriptor so that equal instances hash alike.
            return ReferenceEquals(this, obj) || _baseDescriptor.Equals(obj);
        }

        public PropertyDescriptorCollection GetChildProperties()
        {
            return _baseDescriptor.GetChildProperties();
        }

        public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
        {
            return _baseDescriptor.GetChildProperties(filter);
        }

        public PropertyDescriptorCollection GetChildProperties(object instance)
        {
            return _baseDescriptor.GetChildProperties(instance);
        }

        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return _baseDescriptor.GetChildProperties(instance, filter);
        }

        public override object GetEditor(Type editorBaseType)
        {
            return _baseDescriptor.GetEditor(editorBaseType);
        }

        public override int GetHashCode()
        {
            return _baseDescriptor.GetHashCode();
        }

        public override object GetValue(object component)
        {
            return _baseDescriptor.GetValue(component);
        }

        public override void RemoveValueChanged(object component, EventHandler handler)
        {
            _baseDescriptor.RemoveValueChanged(component, handler);
        }

        public override void ResetValue(object component)
        {
            // Resetting records a command that sets the value descriptor's DefaultValue, so the
            // reset can be undone like any other edit; other components fall back to the wrapped
            // descriptor.
            if (component is DeviceConfigurationPropertyProxy<TValueType>)
            {
                // A property the configuration refuses to write is silently left unchanged, with
                // no command recorded and no error raised.
                if (!_deviceConfiguration.CanWrite(_valueDescriptor))
                {
                    return;
                }

                _undoRedoManager.RecordCommand(new ChangeDeviceConfigurationPropertyCommand<TValueType>(_deviceConfiguration, _valueDescriptor, _valueDescriptor.DefaultValue, _focusDelegate));
            }
            else
            {
                _baseDescriptor.ResetValue(component);
            }
        }

        public override void SetValue(object component, object value)
        {
            if (component is DeviceConfigurationPropertyProxy<TValueType>)
            {
                // This is the same write guard as in ResetValue: nothing is recorded when writing
                // is not allowed.
                if (!_deviceConfiguration.CanWrite(_valueDescriptor))
                {
                    return;
                }

                // The grid may hand back text for an IPAddress property, and IPAddress.Parse
                // converts it; text that is not a valid address makes Parse throw FormatException.
                if (typeof(TValueType) != typeof(string) && value is string && typeof(TValueType) == typeof(IPAddress))
                {
                    value = IPAddress.Parse((string)value);
                }

                // The cast throws InvalidCastException when value is not a TValueType, so any
                // other conversion must happen before this point.
                _undoRedoManager.RecordCommand(new ChangeDeviceConfigurationPropertyCommand<TValueType>(_deviceConfiguration, _valueDescriptor, (TValueType)value, _focusDelegate));
            }
            else
            {
                _baseDescriptor.SetValue(component, value);
            }
        }

        /// <summary>
        /// Both names use the value descriptor's Identifier, overriding the name copied from the
        /// wrapped descriptor by the base constructor.
        /// </summary>
        public override string DisplayName => _valueDescriptor.Identifier;

        public override string Name => _valueDescriptor.Identifier;

        public override bool ShouldSerializeValue(object component)
        {
            return _baseDescriptor.ShouldSerializeValue(component);
        }

        public override Type ComponentType => _baseDescriptor.ComponentType;

        /// <summary>
        /// The converter follows TValueType, matching PropertyType, so the grid converts the
        /// configuration's value type rather than the wrapped property's type.
        /// </summary>
        public override TypeConverter Converter => TypeDescriptor.GetConverter(typeof(TValueType));

        public override bool IsLocalizable => _baseDescriptor.IsLocalizable;

        public override bool IsReadOnly => _baseDescriptor.IsReadOnly;

        public override Type PropertyType => typeof(TValueType);

        public DesignerSerializationVisibility SerializationVisibility => _baseDescriptor.SerializationVisibility;

        public override bool SupportsChangeEvents => _baseDescriptor.SupportsChangeEvents;
    }
}
