/*
 * Value converter that turns an enum value into display text, using its Description attribute when
 * it has one; converting back always yields an empty string.
 */
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System;
using System.Windows.Data;
using Torverex.Content.ActionPad.Controls;

namespace Sympholight.ActionPad.Controls.StateViewModel
{
    public class EnumDescriptionConverter : IValueConverter
    {
        #region IValueConverter メンバ

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var e = value as Enum;
            // Non-enum input, including null, becomes null.
            if (e == null) return null;

            return GetDescription(e);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Looks up the enum member's field by name. A member with no attributes yields its name.
        /// If the first attribute is a DescriptionAttribute, its text is used; if the first
        /// attribute is of another kind, the result is an empty string.
        /// </summary>
        private string GetDescription(Enum val)
        {
            var atts = val.GetType().GetField(val.ToString()).
                             GetCustomAttributes(false);
            if (atts.Length == 0) return val.ToString();

            var attribute = atts[0] as DescriptionAttribute;
            if (attribute != null) return attribute.Description;
            return "";
        }

        #endregion
    }
}
