/*
 * Shows a tree row's indicator element only when the row's indicator equals the DeviceIndication
 * passed as the converter parameter; any other value or parameter type hides it.
 */
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Sympholight.ContentTab.Scenes.SceneEditorControl.View;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Converter
{
    public class DeviceTypeToVisibilityConverter : IValueConverter
    {
        public DeviceTypeToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ModelTreeViewItem deviceIndicator && parameter is DeviceIndication indication)
            {
                if (deviceIndicator.Indicator == indication)
                {
                    return Visibility.Visible;
                }
            }
            // Hidden rather than Collapsed keeps the element's layout space, so the row layout
            // does not shift when the indicator appears.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
