using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class ConvertIsHighlightedToBackgroundColor : IValueConverter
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
        /// This converter works in one direction only; converting back throws.
        /// </summary>
        public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            throw new NotSupportedException();
        }
    }
}
