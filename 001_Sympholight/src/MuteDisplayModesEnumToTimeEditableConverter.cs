/*
 * Maps a MuteDisplayModes value to true only for TimeEditable, for one-way bindings.
 */
using ActiproSoftware.Windows.Shell;
using System;
using System.Windows.Data;

namespace Sympholight
{
    [ValueConversion(typeof(MuteDisplayModes), typeof(bool))]
    public class MuteDisplayModesEnumToTimeEditableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws when value is null or not a MuteDisplayModes.
            return (MuteDisplayModes)value == MuteDisplayModes.TimeEditable ? 
                true : false;
        }

        /// <summary>
        /// Converting back always throws, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
