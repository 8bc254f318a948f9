namespace Sympholight.Common.Converters;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

/// <summary>
/// Converts the font name a font property holds to the font family the property editor shows, and
/// a chosen font family back to its name.
/// </summary>
public class FontFamilyStringToFontFamilyConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(FontFamily) || sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        return value is FontFamily fontFamily ? fontFamily.Source : value as string;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(FontFamily))
        {
            return value is string name && name.Length > 0 ? new FontFamily(name) : null;
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
