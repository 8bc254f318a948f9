using System;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Edits a double attribute as text and keeps what is typed within [min, max]. With
    /// allowZero, 0 (not set) is taken as it is even below the minimum.
    /// </summary>
    public class DoubleToDoubleMinMaxConverter : TypeConverter, ITypeChangingConverter
    {
        private readonly double minValue;
        private readonly double maxValue;
        private readonly bool allowZero;

        public DoubleToDoubleMinMaxConverter(double minValue, double maxValue, bool allowZero = false)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.allowZero = allowZero;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            double number = value is string text ? double.Parse(text, culture ?? CultureInfo.CurrentCulture) : Convert.ToDouble(value, culture);
            if (allowZero && number == 0)
            {
                return 0d;
            }

            return Math.Max(minValue, Math.Min(maxValue, number));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return Convert.ToDouble(value, culture).ToString(culture ?? CultureInfo.CurrentCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(double);
        }
    }
}
