/*
 * Split button that takes the ExtendendRibbonSplitButton template from the shared XAML resource
 * dictionary and adds a ControlIcon dependency property that holds any UIElement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace Sympholight.Common.ActiproEnhancements
{
    public class ExtendedSplitButton :SplitButton
    {
        public static readonly DependencyProperty ControlIconProperty = DependencyProperty.Register(nameof(ControlIcon), typeof(UIElement), typeof(ExtendedSplitButton), new UIPropertyMetadata());  
        public UIElement ControlIcon  
        {
            get => (UIElement) GetValue(ControlIconProperty);
            set => SetValue(ControlIconProperty, value);
        }  

        public ExtendedSplitButton()
        {
            // Every instance loads a new dictionary from the resource.
            var style = new ResourceDictionary() { Source = new Uri("/Sympholight.Common;component/ActiproEnhancements/ExtendedRibbonControlsTemplates.xaml", UriKind.Relative) };

            // Find the Template (sadly only able to load it this way) 
            var template = style["ExtendendRibbonSplitButton"] as ControlTemplate;
            // A missing key or a resource that is not a ControlTemplate leaves the default
            // template in place.
            if (template != null)
            {
                Template = template;
            }
        }
    }
}
