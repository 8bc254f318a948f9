#region Using Directives

using System.Windows;

#endregion

namespace Sympholight.Timeline.View
{
    /// <summary>
    ///     Contains the event data for the timeline drag and drop events.
    /// </summary>
    public class TimelineDragDropEventArgs : RoutedEventArgs
    {
        #region Private Fields

        private TimelineDragDropAction mode;
        private DragEventArgs dragEventArgs;
        private TimelineDataContainer dragData;
        private long trackMousePosition;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TimelineDragDropEventArgs" /> class.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        /// <param name="mode">The drag and drop action.</param>
        /// <param name="args">The drag event args.</param>
        /// <param name="data">The drag data.</param>
        /// <param name="mousePos">The mouse position on the track.</param>
        public TimelineDragDropEventArgs(
            RoutedEvent routedEvent,
            TimelineDragDropAction mode,
            DragEventArgs args,
            TimelineDataContainer data,
            long mousePos)
            : base(routedEvent)
        {
            Mode = mode;
            DragEventArgs = args;
            DragData = data;
            TrackMousePosition = mousePos;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the drag and drop action.
        /// </summary>
        /// <value>The action.</value>
        public TimelineDragDropAction Mode
        {
            get => mode;
            private set => mode = value;
        }

        /// <summary>
        ///     Gets the drag event args.
        /// </summary>
        /// <value>The drag event args.</value>
        public DragEventArgs DragEventArgs
        {
            get => dragEventArgs;
            private set => dragEventArgs = value;
        }

        /// <summary>
        ///     Gets the layer.
        /// </summary>
        /// <value>The layer.</value>
        public TimelineLayer Layer => DragData.Layer;

        /// <summary>
        ///     Gets the item.
        /// </summary>
        /// <value>The item.</value>
        public TimelineEffectItem Item => DragData.Item;

        /// <summary>
        ///     Gets or sets the drag data.
        /// </summary>
        /// <value>The drag data.</value>
        public TimelineDataContainer DragData
        {
            get => dragData;
            set => dragData = value;
        }

        /// <summary>
        ///     Gets the mouse position on the track.
        /// </summary>
        /// <value>The mouse position.</value>
        public long TrackMousePosition
        {
            get => trackMousePosition;
            private set => trackMousePosition = value;
        }

        #endregion
    }
}
