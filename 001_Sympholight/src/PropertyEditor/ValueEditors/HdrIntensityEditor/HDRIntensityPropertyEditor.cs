using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor.ValueEditors.HdrIntensityEditor
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

    /// <summary>
    /// A custom property editor.
    /// </summary>
    public class HDRIntensityPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Registers this editor for properties of type HdrIntensity, so the grid uses it for every
        /// such property.
        /// </summary>
        public HDRIntensityPropertyEditor()
        {
            PropertyType = typeof(HdrIntensity);
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> that is used to create <see cref="FrameworkElement"/> instances that allow the <see cref="PropertyEditor.PropertyValue"/> to be edited.
        /// </summary>
        /// <value>
        /// The <see cref="DataTemplate"/> that is used to create <see cref="FrameworkElement"/> instances that allow the <see cref="PropertyEditor.PropertyValue"/> to be edited. The default is a null reference (Nothing in Visual Basic).
        /// </value>
        public override System.Windows.DataTemplate ValueTemplate
        {
            // Always null, and the setter discards any assignment, so the template is found only
            // through ValueTemplateKey.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Built on first read of ValueTemplateKey and shared by every instance.
        /// </summary>
        private static ComponentResourceKey dataTemplateKey;

        /// <summary>
        /// Gets the resource key that is used to locate the <see cref="DataTemplate"/> for displaying a value.
        /// </summary>
        /// <value>
        /// The resource key that is used to locate the <see cref="DataTemplate"/> that is used to create <see cref="FrameworkElement"/> instances that allow the <see cref="PropertyEditor.PropertyValue"/> to be edited.
        /// </value>
        public override object ValueTemplateKey
        {
            // The XAML resource must be declared under a ComponentResourceKey with this exact type
            // and string, or no template is found.
            get { return dataTemplateKey ?? (dataTemplateKey = new ComponentResourceKey(typeof(HDRIntensityPropertyEditor), "PropertyEditorHDRIntensityValueTemplateKey")); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplateSelector"/> that is used to dynamically select a <see cref="DataTemplate"/> for generating <see cref="FrameworkElement"/> instances that allow the <see cref="PropertyEditor.PropertyValue"/> to be edited.
        /// </summary>
        /// <value>
        /// The <see cref="DataTemplateSelector"/> that is used to dynamically select a <see cref="DataTemplate"/> for generating <see cref="FrameworkElement"/> instances that allow the <see cref="PropertyEditor.PropertyValue"/> to be edited. The default is a null reference (Nothing in Visual Basic).
        /// </value>
        public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
        {
            // Always null; with no selector, ValueTemplateKey alone picks the template.
            get { return null; }
            set { }
        }        
    }

    public sealed class HDRIntensityTypeConverter : IValueConverter
    {
        /// <summary>
        /// Zero or negative falls back to one decimal place. Math.Round throws above 15.
        /// </summary>
        public int Digits { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or a value of another type throws here.
            var hdrIntensity = (HdrIntensity) value;

            return $"{Math.Round(hdrIntensity.I * 255, Digits > 0 ? Digits : 1)}  {Math.Round(hdrIntensity.A * 15, Digits > 0 ? Digits : 1)}";
        }

        /// <summary>
        /// Not implemented, so any binding that writes back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
