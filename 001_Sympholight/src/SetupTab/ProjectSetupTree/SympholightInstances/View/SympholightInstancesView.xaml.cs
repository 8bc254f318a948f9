using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// One-way converter from a highlight flag to a background colour for instance entries.
    /// </summary>
    public class ConvertIsHighlightedToBackgroundColor : IValueConverter
    {

        /// <summary>
        /// Binding back from a colour to the flag is not supported; use this converter only in
        /// one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
