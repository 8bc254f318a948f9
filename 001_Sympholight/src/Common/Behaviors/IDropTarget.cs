using System.Windows;

namespace Sympholight.Common.Behaviors
{
    /// <summary>
    /// A DataContext that <see cref="DropTargetBehavior"/> passes drag and drop events to.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// The effect a drop of the data would have here; None refuses it.
        /// </summary>
        DragDropEffects GetDropEffects(IDataObject data);

        /// <summary>
        /// Clears what GetDropEffects showed, when the drag leaves the element.
        /// </summary>
        void RemoveDropEffects();

        /// <summary>
        /// Takes the dropped data; true when the drop was handled.
        /// </summary>
        bool Drop(IDataObject data);
    }
}
