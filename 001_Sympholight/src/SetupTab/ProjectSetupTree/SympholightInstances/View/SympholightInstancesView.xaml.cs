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
        /// A highlighted entry gets the system highlight brush as its background; any other value
        /// leaves the background transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool highlighted && highlighted ? SystemColors.HighlightBrush : System.Windows.Media.Brushes.Transparent;
        }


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
