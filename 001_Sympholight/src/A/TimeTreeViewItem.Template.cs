using Sympholight.Timeline.View;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SK = Sympholight.Timeline.View.SubTimelineTrack;

namespace A
{
    /// <summary>
    /// The half of the timeline's track tree item (TimeTreeViewItem, in TimeTreeViewItem.cs) that was in no file: it
    /// takes the template parts named by the class's TemplatePart attributes, adds the layer to its
    /// track and wires the header, resize handle, track-change and selection handlers of the other half.
    /// </summary>
    internal sealed partial class TimeTreeViewItem
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.timeTrack = this.GetTemplateChild("PART_Track") as TimelineTrack;
            if (this.timeTrack != null && this.Layer != null)
            {
                this.timeTrack.AddLayer(this.Layer);
            }

            this.Track = this.timeTrack;
            this.subTrack = this.GetTemplateChild("PART_SubTrack") as SK;

            this.resizeHandle = this.GetTemplateChild("PART_ResizeHandle") as Thumb;
            if (this.resizeHandle != null)
            {
                this.resizeHandle.PreviewMouseDown += this.OnResizeHandleMouseDown;
                this.resizeHandle.PreviewMouseMove += this.OnResizeHandleMouseMove;
                this.resizeHandle.PreviewMouseUp += this.OnResizeHandleMouseUp;
            }

            if (this.Head != null)
            {
                this.Head.MouseDown += this.HeadMouseDown;
            }

            this.AddHandler(TimelineTrack.ChangedTrackEvent, new RoutedEventHandler(this.OnChangedTrack));
            this.AddHandler(TimelineTrackHeader.ItemSelectionEvent, new RoutedEventHandler(this.OnItemSelection));
        }

        /// <summary>
        /// The level of this item in the track tree (set with its caption).
        /// </summary>
        private int GetLevel()
        {
            return this.level;
        }
    }
}
