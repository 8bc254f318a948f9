using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class ConvertIsHighlightedToBackgroundColor : IValueConverter
    {
        /// <summary>
        /// This converter works in one direction only; converting back throws.
        /// </summary>
        public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            throw new NotSupportedException();
        }
    }
}
