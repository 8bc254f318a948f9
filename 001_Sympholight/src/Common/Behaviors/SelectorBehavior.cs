/*
 * Attached property that makes a Selector change its selection on left mouse up instead of on the
 * press. When the property is true, left-button PreviewMouseDown is swallowed, and MouseUp selects
 * the item under the pointer.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Sympholight.Common.Behaviors;

public static class SelectorBehavior
{
    public static readonly DependencyProperty ShouldSelectItemOnMouseUpProperty = DependencyProperty.RegisterAttached("ShouldSelectItemOnMouseUp", typeof(bool), typeof(SelectorBehavior), new PropertyMetadata(false, OnShouldSelectItemOnMouseUpOnNewValueChanged));

    public static void SetShouldSelectItemOnMouseUp(DependencyObject element, bool value)
    {
        element.SetValue(ShouldSelectItemOnMouseUpProperty, value);
    }

    public static bool GetShouldSelectItemOnMouseUp(DependencyObject element)
    {
        return (bool) element.GetValue(ShouldSelectItemOnMouseUpProperty);
    }

    private static void OnShouldSelectItemOnMouseUpOnNewValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is Selector selector)
        {
            // Handlers are always removed first, so setting the value repeatedly never subscribes
            // twice, and false leaves none attached.
            selector.PreviewMouseDown -= SelectorOnPreviewMouseDown;
            selector.MouseUp -= SelectorOnMouseUp;
            if (Equals(e.NewValue, true))
            {
                selector.PreviewMouseDown += SelectorOnPreviewMouseDown;
                selector.MouseUp += SelectorOnMouseUp;
            }
        }
    }

    private static void SelectorOnMouseUp(object sender, MouseButtonEventArgs e)
    {
        var selector = (Selector) sender;
        if (e.ChangedButton == MouseButton.Left)
        {
            var visual = e.OriginalSource as Visual;
            // Get current visual container
            if (visual != null)
            {
                // Maps the clicked visual to its item container; a click outside any item gives
                // null and leaves the selection unchanged.
                var container = selector.ContainerFromElement(visual);
                if (container != null)
                {
                    var index = selector.ItemContainerGenerator.IndexFromContainer(container);
                    // A negative index means the generator does not know the container, and that
                    // case is skipped.
                    if (index >= 0)
                    {
                        selector.SelectedIndex = index;
                    }
                }
            }
        }
    }

    private static void SelectorOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Swallowing the tunneling press stops the selector's default select-on-press; other
        // buttons pass through untouched.
        e.Handled = e.ChangedButton == MouseButton.Left;
    }
}
