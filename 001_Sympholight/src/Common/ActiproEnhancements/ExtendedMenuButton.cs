/*
 * Ribbon button that replaces its template with the ExtendendRibbonMenuButton template from a
 * shared XAML resource dictionary. It also adds a ControlIcon dependency property that holds any
 * UIElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Button = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Sympholight.Common.ActiproEnhancements
{
    public class ExtendedMenuButton :Button
    {        
        public static readonly DependencyProperty ControlIconProperty = DependencyProperty.Register(nameof(ControlIcon), typeof(UIElement), typeof(ExtendedMenuButton), new UIPropertyMetadata());  
        public UIElement ControlIcon  
        {
            get => (UIElement) GetValue(ControlIconProperty);
            set => SetValue(ControlIconProperty, value);
        }  

        public ExtendedMenuButton()
        {
            // Every instance loads a new dictionary from the resource.
            var style = new ResourceDictionary() { Source = new Uri("/Sympholight.Common;component/ActiproEnhancements/ExtendedRibbonControlsTemplates.xaml", UriKind.Relative) };

            // Find the Template (sadly only able to load it this way) 
            var template = style["ExtendendRibbonMenuButton"] as ControlTemplate;
            // If the key is missing or is not a ControlTemplate, the button keeps its default
            // template.
            if (template != null)
            {
                Template = template;
            }
        }
    }
}
