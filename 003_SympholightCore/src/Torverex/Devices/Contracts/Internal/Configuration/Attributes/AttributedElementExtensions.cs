using System.Linq;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration.Attributes
{
    public static class AttributedElementExtensions
    {
        /// <summary>
        /// The attribute of the element that the descriptor describes; null when it has none.
        /// </summary>
        public static IAttributeAccessorBase FindAttribute(this IAttributedElement element, IAttributeDescriptorBase descriptor)
        {
            return element == null || descriptor == null ? null : element.FindAttribute(descriptor.Identifier);
        }

        /// <summary>
        /// The attribute of the element that the descriptor describes; null when it has none.
        /// </summary>
        public static IAttributeAccessorBase GetAttribute(this IAttributedElement element, IAttributeDescriptorBase descriptor)
        {
            return element.FindAttribute(descriptor);
        }

        /// <summary>
        /// The attribute of the element that the descriptor describes (the same descriptor, else
        /// one of the same identifier); null when it has none.
        /// </summary>
        public static AttributeAccessor<T> GetAttribute<T>(this IAttributedElement element, AttributeDescriptor<T> descriptor)
        {
            if (element?.Attributes == null || descriptor == null)
                return null;

            var attributes = element.Attributes.OfType<AttributeAccessor<T>>().ToList();
            return attributes.FirstOrDefault(attribute => ReferenceEquals(attribute.Descriptor, descriptor))
                   ?? attributes.FirstOrDefault(attribute => attribute.Descriptor.Identifier == descriptor.Identifier);
        }

        /// <summary>
        /// The value of the element's attribute, or the descriptor's default when it has none.
        /// </summary>
        public static T GetAttributeValue<T>(this IAttributedElement element, AttributeDescriptor<T> descriptor)
        {
            var attribute = element.GetAttribute(descriptor);
            return attribute != null ? attribute.Value : descriptor.Default;
        }

        /// <summary>
        /// The value of the element's attribute; false (and the type's default) when it has none.
        /// </summary>
        public static bool TryGetAttributeValue<T>(this IAttributedElement element, AttributeDescriptor<T> descriptor, out T value)
        {
            var attribute = element.GetAttribute(descriptor);
            value = attribute != null ? attribute.Value : default(T);
            return attribute != null;
        }
    }
}
