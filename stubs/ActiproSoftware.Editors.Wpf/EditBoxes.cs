// Compile-only stand-in for Actipro's edit boxes: a text box with a drop-down, typed value boxes and
// the masked text box.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ActiproSoftware.Windows;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors.Primitives")]

namespace ActiproSoftware.Windows.Controls.Editors
{
    /// <summary>An edit box made of parts, with an optional drop-down.</summary>
    public class PartEditBox : ContentControl
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(PartEditBox));

        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(PartEditBox));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(PartEditBox), new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent(
            nameof(DropDownOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PartEditBox));

        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent(
            nameof(DropDownClosed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PartEditBox));

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public event RoutedEventHandler DropDownOpened
        {
            add => AddHandler(DropDownOpenedEvent, value);
            remove => RemoveHandler(DropDownOpenedEvent, value);
        }

        public event RoutedEventHandler DropDownClosed
        {
            add => AddHandler(DropDownClosedEvent, value);
            remove => RemoveHandler(DropDownClosedEvent, value);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PartEditBox)d;
            box.RaiseEvent(new RoutedEventArgs((bool)e.NewValue ? DropDownOpenedEvent : DropDownClosedEvent, box));
        }
    }

    /// <summary>An edit box holding a value of type T.</summary>
    public abstract class PartEditBoxBase<T> : PartEditBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(PartEditBoxBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(PropertyChangedRoutedEventHandler<T>), typeof(PartEditBoxBase<T>));

        public static readonly DependencyProperty StepValueProperty = DependencyProperty.Register(
            nameof(StepValue), typeof(T), typeof(PartEditBoxBase<T>));

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>How much the value changes per step (arrow keys, mouse wheel).</summary>
        public T StepValue
        {
            get => (T)GetValue(StepValueProperty);
            set => SetValue(StepValueProperty, value);
        }

        public event PropertyChangedRoutedEventHandler<T> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UIElement)d).RaiseEvent(new PropertyChangedRoutedEventArgs<T>(ValueChangedEvent, (T)e.OldValue, (T)e.NewValue));
        }
    }

    /// <summary>An edit box for a whole number.</summary>
    public class Int32EditBox : PartEditBoxBase<int?>
    {
    }

    /// <summary>An edit box for a long whole number.</summary>
    public class Int64EditBox : PartEditBoxBase<long?>
    {
    }

    /// <summary>An edit box for a floating point number.</summary>
    public class DoubleEditBox : PartEditBoxBase<double?>
    {
    }

    /// <summary>An edit box for a value of an enum.</summary>
    public class EnumEditBox : PartEditBoxBase<Enum>
    {
    }

    /// <summary>An edit box for a colour.</summary>
    public class ColorEditBox : PartEditBoxBase<Color?>
    {
    }

    /// <summary>A text box whose text follows a mask.</summary>
    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            nameof(Mask), typeof(string), typeof(MaskedTextBox));

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }
    }
}
