namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// The editor's refreshes its timeline commands ask for: the scroll range after items came or
    /// went, and the cue sections after cues changed.
    /// </summary>
    public partial class TimeLineEditor
    {
        internal void UpdateScrollRange()
        {
            m_viewModel.TimelineView.UpdateLengths();
        }

        /// <summary>
        /// Redraws the sequence's cue sections and markers.
        /// </summary>
        internal void RefreshTimedCue()
        {
            m_sequenceCueManager.RedrawSectionsAndMarkers();
        }

        /// <summary>
        /// Redraws the cue sections and selects the section of the cue at the given index.
        /// </summary>
        internal void RefreshCueView(int index)
        {
            m_sequenceCueManager.RedrawSectionsAndMarkers();
            m_viewModel.SelectSection(index);
        }

        internal void RefreshCompleteTimeLineLayout()
        {
            m_viewModel.TimelineView.RebuildTree(true);
        }

        internal void ResetSelectedCue()
        {
            m_viewModel.Selection.Section = null;
        }

        /// <summary>
        /// Shows an animation track's key frames again after they changed: the animation layers of
        /// its item are rebuilt.
        /// </summary>
        internal void UpdateAnimationLayers(Model.TimelineLayoutAnimationTrack track)
        {
            var item = track.Parent as Model.TimelineLayoutItem;
            new TrackLayerCreator(m_viewModel, item, m_observer).UpdateAnimationLayers(item?.ItemViewModel);
        }
    }
}
