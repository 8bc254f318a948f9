using Sympholight.Timeline.Control.Model;

namespace Sympholight.Timeline.Control
{
    partial class TimeLineEditor
    {
        /// <summary>
        /// Gives a sequence layout its track template: a track for every group of every device
        /// layout that has none yet (groups whose function class is merged into the parent track
        /// get none), so each group shows a track in the timeline.
        /// </summary>
        private sealed class TrackTemplateCreator
        {
            private readonly TimeLineEditor _editor;

            public TrackTemplateCreator(TimeLineEditor editor)
            {
                _editor = editor;
            }

            public void CreateTrackTemplate(TimelineLayoutItem sequenceLayout)
            {
                foreach (var layout in _editor.LayoutEditor.Layouts)
                {
                    foreach (var group in layout.Groups)
                    {
                        _editor.LayoutMap.GetOrCreateTrack(sequenceLayout, group);
                    }
                }
            }
        }
    }
}
