using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Shows an enum value as its number (e.g. a baud rate whose members carry the rate) and
    /// turns the number back into the enum value; the defined values are offered as choices.
    /// </summary>
    public class EnumValueToStringConverter<TEnumType> : TypeConverter, ITypeChangingConverter
    {
        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(TEnumType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Text that is not the number of a defined value gives null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                var enumValue = Enum.ToObject(typeof(TEnumType), number);
                return Enum.IsDefined(typeof(TEnumType), enumValue) ? enumValue : null;
            }

            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is string)
            {
                return value;
            }

            return value == null ? string.Empty : Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var values = new List<string>();
            foreach (var value in Enum.GetValues(typeof(TEnumType)))
            {
                values.Add(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }

            return new StandardValuesCollection(values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
