/*
 * Supplies property-grid entries for a Layout by exposing the public properties of a LayoutProxy
 * wrapped around it. Each property descriptor of the proxy type is paired with the new proxy
 * instance in a rounding accessor. Anything that is not a Layout yields null.
 */
namespace Sympholight.PropertyEditor.LayoutModel
{
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using Torverex.Devices.Arrangement;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class LayoutDataFactory : SpecificTypeDataFactory
    {

        public LayoutDataFactory()
        {
        }

        public override IEnumerable<Type> GetViableTypes()
        {
            return new []  { typeof(Layout) };
        }

        public override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            if (value is not Layout layout)
            {
                return null;
            }


            var properties = new List<IPropertyDataAccessor>();
            // Descriptors are read from the LayoutProxy type, not from the instance, so the set is
            // the same on every call.
            PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(typeof(LayoutProxy));

            var proxy = new LayoutProxy(layout);

            for (int i = 0; i < propertyDescriptors.Count; i++)
            {
                // All accessors share the single proxy created above.
                properties.Add(new RoundingPropertyDataAccessor(proxy, propertyDescriptors[i]));
            }

            return properties;
        }
    }
}
