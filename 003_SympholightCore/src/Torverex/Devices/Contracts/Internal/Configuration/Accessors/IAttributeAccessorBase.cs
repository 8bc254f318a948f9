using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration.Accessors
{
    /// <summary>
    /// An attribute of an element of the system model, read and written as text.
    /// </summary>
    public interface IAttributeAccessorBase
    {
        IAttributeDescriptorBase Descriptor { get; }

        /// <summary>
        /// The element the attribute belongs to.
        /// </summary>
        Attributes.IAttributedElement Owner { get; }

        string TextValue { get; }

        bool TryParse(string textValue);

        /// <summary>
        /// The attribute's value.
        /// </summary>
        object GetValue();

        void SetValue(object value);

        /// <summary>
        /// Sets the value and reports the change even when the value is the same.
        /// </summary>
        void SetValueForceUpdate(object value);

        System.Type GetValueType();

        void ResetValue();

        /// <summary>
        /// The system model the owner belongs to (null for an owner outside one).
        /// </summary>
        ISystemModel Model { get; }
    }
}
