// Compile-only stand-in for Actipro's ribbon: the ribbon window and the ribbon buttons.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    /// <summary>A window that can host a ribbon in its title bar.</summary>
    public class RibbonWindow : Window
    {
        /// <summary>The document name the ribbon window shows beside its title.</summary>
        public static readonly DependencyProperty DocumentNameProperty = DependencyProperty.Register(
            nameof(DocumentName), typeof(string), typeof(RibbonWindow));

        public string DocumentName
        {
            get => (string)GetValue(DocumentNameProperty);
            set => SetValue(DocumentNameProperty, value);
        }

        /// <summary>The application name the ribbon window shows in its title.</summary>
        public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register(
            nameof(ApplicationName), typeof(string), typeof(RibbonWindow));

        public string ApplicationName
        {
            get => (string)GetValue(ApplicationNameProperty);
            set => SetValue(ApplicationNameProperty, value);
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>Tells that a ribbon control was executed.</summary>
    public class ExecuteRoutedEventArgs : RoutedEventArgs
    {
        public ExecuteRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }

    /// <summary>A ribbon button with a label and images; Click tells of its execution.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly new RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            nameof(Click), RoutingStrategy.Bubble, typeof(EventHandler<ExecuteRoutedEventArgs>), typeof(Button));

        public new event EventHandler<ExecuteRoutedEventArgs> Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new ExecuteRoutedEventArgs(ClickEvent, this));
        }

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            nameof(Label), typeof(string), typeof(Button));

        public static readonly DependencyProperty ImageSourceSmallProperty = DependencyProperty.Register(
            nameof(ImageSourceSmall), typeof(ImageSource), typeof(Button));

        public static readonly DependencyProperty ImageSourceLargeProperty = DependencyProperty.Register(
            nameof(ImageSourceLarge), typeof(ImageSource), typeof(Button));

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public ImageSource ImageSourceSmall
        {
            get => (ImageSource)GetValue(ImageSourceSmallProperty);
            set => SetValue(ImageSourceSmallProperty, value);
        }

        public ImageSource ImageSourceLarge
        {
            get => (ImageSource)GetValue(ImageSourceLargeProperty);
            set => SetValue(ImageSourceLargeProperty, value);
        }
    }

    /// <summary>A ribbon button that opens a popup.</summary>
    public class PopupButton : Button
    {
        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
            nameof(PopupContent), typeof(object), typeof(PopupButton));

        public object PopupContent
        {
            get => GetValue(PopupContentProperty);
            set => SetValue(PopupContentProperty, value);
        }
    }

    /// <summary>A ribbon button with a part that executes and a part that opens a popup.</summary>
    public class SplitButton : PopupButton
    {
    }
}
