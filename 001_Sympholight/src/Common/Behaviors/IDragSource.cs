using System.Windows;

namespace Sympholight.Common.Behaviors
{
    /// <summary>
    /// A DataContext that <see cref="DragSourceBehavior"/> can start a drag from.
    /// </summary>
    public interface IDragSource
    {
        /// <summary>
        /// The effects the drag allows; None means no drag starts. Called twice per drag, so it
        /// must return the same value both times.
        /// </summary>
        DragDropEffects GetDragEffects();

        /// <summary>
        /// The data handed to the drag.
        /// </summary>
        object GetData();
    }
}
