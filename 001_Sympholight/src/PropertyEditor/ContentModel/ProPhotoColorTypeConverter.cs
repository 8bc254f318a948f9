using System;
using System.ComponentModel;
using System.Globalization;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ContentModel
{
    /// <summary>
    /// Converts a <see cref="ProPhotoColor"/> to and from its text form ("R;G;B;A"), so that the
    /// property grids show and take colour values as text. The main window adds it to the type.
    /// </summary>
    public sealed class ProPhotoColorTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                return ProPhotoColor.Parse(text.Trim(), culture ?? CultureInfo.CurrentCulture);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ProPhotoColor color)
            {
                return color.ToString(culture ?? CultureInfo.CurrentCulture);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
