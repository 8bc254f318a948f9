/*
 * Colours an item by comparing two bound integers: equal values give a SelectedColor brush, and
 * anything else gives a DefaultColor brush. Both colours are settable properties, transparent and
 * red unless changed, and each call builds a new brush.
 */
using System;

using System.Globalization;
using System.Windows.Data;

using System.Windows;

using System.Windows.Media;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Converter
{
    public class SelectedSceneToBrushConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Read on every Convert call, so a colour change affects only later conversions; brushes
        /// already returned keep their old colour.
        /// </summary>
        Color _defaultColor;
        Color _selectedColor;

        public SelectedSceneToBrushConverter()
        {
            DefaultColor = Colors.Transparent;
            SelectedColor = Colors.Red;
        }

        public Color DefaultColor
        {
            get { return _defaultColor; }
            set { _defaultColor = value; }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; }
        }

        #region IMultiValueConverter Members

        /// <summary>
        /// Both values must be boxed ints. Null or unset binding values, such as
        /// DependencyProperty.UnsetValue while a binding is still resolving, give the default brush.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is int) || !(values[1] is int))
                return new SolidColorBrush(DefaultColor);
            var id1 = (int)values[0];
            var id2 = (int)values[1];
            // For example, ids 3 and 3 give the selected brush, while 3 and 4 give the default
            // one.
            if(id1 == id2)
                return new SolidColorBrush(SelectedColor);
            return new SolidColorBrush(DefaultColor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
