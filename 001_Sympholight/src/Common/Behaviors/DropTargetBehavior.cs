/*
 * Forwards WPF drag events on the attached element to its DataContext when that is an IDropTarget.
 * Enter and over ask it for the allowed effects, leave tells it to remove its drop effects, and
 * drop hands it the dropped data.
 */
using System.Windows;

namespace Sympholight.Common.Behaviors
{
    public class DropTargetBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DragEnter += OnDragEnter;
            AssociatedObject.DragLeave += OnDragLeave;
            AssociatedObject.DragOver += OnDragOver;
            AssociatedObject.Drop += OnDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.DragEnter -= OnDragEnter;
            AssociatedObject.DragLeave -= OnDragLeave;
            AssociatedObject.DragOver -= OnDragOver;
            AssociatedObject.Drop -= OnDrop;
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is IDropTarget dropTarget)
            {
                e.Effects = dropTarget.GetDropEffects(e.Data);
                e.Handled = true;
            }
        }
        
        private static void OnDragOver(object sender, DragEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is IDropTarget dropTarget)
            {
                // Effects are recomputed on every DragOver, so the target can change its answer as
                // the pointer moves.
                e.Effects = dropTarget.GetDropEffects(e.Data);
                e.Handled = true;
            }
        }
        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is IDropTarget dropTarget)
            {
                dropTarget.RemoveDropEffects();
            }
            // Leave is marked handled even when there is no drop target, unlike enter and over.
            e.Handled = true;
        }
       
        private static void OnDrop(object sender, DragEventArgs e)
        {
            // When Drop returns false the event stays unhandled and keeps bubbling to outer
            // elements.
            if (((FrameworkElement)sender).DataContext is IDropTarget dropTarget && dropTarget.Drop(e.Data))
            {
                e.Handled = true;
            }
            
        }
    }
}
