using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// The value of one attribute of one element of the system model (device, bus interface,
    /// bus).
    /// </summary>
    public abstract class AttributeAccessorBase : IAttributeAccessorBase
    {
        protected AttributeAccessorBase(IAttributeDescriptorBase descriptor, IAttributedElement owner)
        {
            Descriptor = descriptor;
            Owner = owner;
        }

        public IAttributeDescriptorBase Descriptor { get; }

        /// <summary>
        /// The element the attribute belongs to.
        /// </summary>
        public IAttributedElement Owner { get; }

        public abstract object ObjectValue { get; }

        public object GetValue() => ObjectValue;

        /// <summary>
        /// Sets the value (of the attribute's type; another type throws InvalidCastException).
        /// </summary>
        public abstract void SetValue(object value);

        public abstract void SetValueForceUpdate(object value);

        /// <summary>
        /// The type of the attribute's values, as its descriptor declares it.
        /// </summary>
        public System.Type GetValueType() => (Descriptor as Attributes.AttributeDescriptor)?.ValueType ?? ObjectValue?.GetType() ?? typeof(object);

        /// <summary>
        /// Sets the attribute back to its descriptor's default value.
        /// </summary>
        public void ResetValue() => SetValue((Descriptor as Attributes.AttributeDescriptor)?.DefaultValue);

        public ISystemModel Model => (Owner as ISystemDevice)?.Model ?? (Owner as IBus)?.Model ?? (Owner as IBusInterface)?.Device?.Model ?? (Owner as IDeviceFunction)?.BusInterface?.Device?.Model;

        public abstract string TextValue { get; }

        public abstract bool TryParse(string textValue);

        public override string ToString() => Descriptor.Identifier + "=" + TextValue;
    }
}
