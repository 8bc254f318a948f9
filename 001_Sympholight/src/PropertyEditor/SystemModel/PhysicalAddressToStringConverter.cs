using System;
using System.ComponentModel;
using System.Globalization;
using System.Net.NetworkInformation;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Shows a MAC address as "00-11-22-33-44-55" and reads it back from that text.
    /// </summary>
    public class PhysicalAddressToStringConverter : TypeConverter, ITypeChangingConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                return PhysicalAddress.Parse(text.Trim().Replace(':', '-').ToUpperInvariant());
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is PhysicalAddress address)
            {
                return string.Join("-", Array.ConvertAll(address.GetAddressBytes(), b => b.ToString("X2", CultureInfo.InvariantCulture)));
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(PhysicalAddress);
        }
    }
}
