using System;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Edits an integer attribute as text and keeps what is typed within [min, max].
    /// </summary>
    public class IntToIntMinMaxConverter : TypeConverter, ITypeChangingConverter
    {
        private readonly int minValue;
        private readonly int maxValue;

        public IntToIntMinMaxConverter(int minValue, int maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            int number = value is string text ? int.Parse(text, culture ?? CultureInfo.CurrentCulture) : Convert.ToInt32(value, culture);
            return Math.Max(minValue, Math.Min(maxValue, number));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return Convert.ToInt32(value, culture).ToString(culture ?? CultureInfo.CurrentCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(int);
        }
    }
}
