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
    }
}
