using System;
using System.ComponentModel;
using System.Globalization;
using System.Net;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Edits an IP address kept as text: typed text is taken only when it is an IP address, and
    /// is stored in its normal form.
    /// </summary>
    public class IpAddressToStringConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                if (IPAddress.TryParse(text.Trim(), out var address))
                {
                    return address.ToString();
                }

                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not an IP address.", text));
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value?.ToString() ?? string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
