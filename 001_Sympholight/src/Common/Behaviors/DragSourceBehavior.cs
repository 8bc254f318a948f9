/*
 * Starts WPF drag-and-drop from any element whose DataContext is an IDragSource. A left button
 * press records the pointer position relative to the main window. Once the pointer moves past the
 * system minimum drag distance with the button still held, DoDragDrop runs with the source's data
 * and effects. A button release, the mouse leaving the element, or a press inside a scroll bar
 * clears the recorded position. That position is static, so all attached elements share a single
 * pending drag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Application = System.Windows.Application;
using DragDrop = System.Windows.DragDrop;
using Point = System.Windows.Point;

namespace Sympholight.Common.Behaviors
{
    public class DragSourceBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        private static Point? _dragStartPosition;

        private static bool ShouldStartDrag(MouseEventArgs e)
        {
            if (_dragStartPosition.HasValue)
            {
                var mainWindow = Application.Current.MainWindow;

                // Both points are in main-window coordinates; for example, a start at (100,100)
                // and a move to (103,100) with a minimum of 4 gives diff.X = -3, so no drag starts
                // yet.
                var diff = _dragStartPosition.Value - e.GetPosition(mainWindow);
                return (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance);
            }
            return false;
        }

        private static void MouseLeave(object sender, MouseEventArgs e)
        {
            ((UIElement) sender).ReleaseMouseCapture();
            _dragStartPosition = null;
        }

        private static void PreviewMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                ((UIElement) sender).ReleaseMouseCapture();
                _dragStartPosition = null;
            }
            // Every button release is marked handled, left or not, so ordinary mouse-up handlers
            // along the route skip it.
            e.Handled = true;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseUp += PreviewMouseButtonUp;
            AssociatedObject.PreviewMouseMove += PreviewMouseMove;
            AssociatedObject.MouseLeave += MouseLeave;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseUp -= PreviewMouseButtonUp;
            AssociatedObject.PreviewMouseMove -= PreviewMouseMove;
            AssociatedObject.MouseLeave -= MouseLeave;
        }

        private static void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Check if mouse down happened in a scroll bar
            var current = e.OriginalSource as DependencyObject;
            // Walks the visual tree from the pressed element up to the root, so that a press
            // anywhere inside a scroll bar keeps scrolling instead of starting a drag.
            while (current != null)
            {
                if (current is System.Windows.Controls.Primitives.ScrollBar)
                {
                    // If so, do not start drag
                    _dragStartPosition = null;
                    return;
                }
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);
            }

            if (((FrameworkElement)sender).DataContext is IDragSource)
            {
                var mainWindow = Application.Current.MainWindow;
                _dragStartPosition = e.GetPosition(mainWindow);
            }
            else return;
            // Marked handled only when a drag may start, which keeps the press from reaching
            // controls inside the element; with any other DataContext the press passes through.
            e.Handled = true;
        }

        private static void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var visual = (FrameworkElement)sender;

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!_dragStartPosition.HasValue)
                return;

            if (!ShouldStartDrag(e))
                return;

            var dragSource = visual.DataContext as IDragSource;

            // A source that reports no effects never starts a drag, although the start position
            // stays recorded.
            if (dragSource == null || dragSource.GetDragEffects() == DragDropEffects.None)
                return;


            // DoDragDrop blocks until the drag-and-drop operation ends.
            DragDrop.DoDragDrop(
                visual,
                dragSource.GetData(), dragSource.GetDragEffects());
        }
    }
}
