using System;
using Sympholight.Properties;
using Sympholight.Timeline.Control.Model;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// The rest of the timeline editor: the unit its layout model converts the content's times
    /// with, the height of tracks that have none of their own, and the refreshes its managers ask for.
    /// </summary>
    public partial class TimeLineEditor
    {
        /// <summary>
        /// The content keeps times in microseconds, the timeline and its layout model in
        /// milliseconds.
        /// </summary>
        internal const long MS_IN_US = 1000;

        /// <summary>
        /// The user's default track height; a track at this height is saved without a height of
        /// its own.
        /// </summary>
        internal static double DefaultTrackHeight { get; private set; } = Settings.Default.Timeline_DefaultTrackHeight;

        /// <summary>
        /// The tracks of the shown sequence that had the old default height take the new one, and
        /// the timeline is laid out again.
        /// </summary>
        public void SetStandardTrackHeight(double height)
        {
            var oldHeight = DefaultTrackHeight;
            DefaultTrackHeight = height;
            SetDefaultHeight(CurrentSequenceLayout, oldHeight, height);
            ApplyTrackVisibility();
        }

        /// <summary>
        /// The property inspector shows the selected objects again (e.g. their enabled state after
        /// a mute or solo change).
        /// </summary>
        internal void RefreshEffectProperties()
        {
            UpdateCurrentSelectedItems(m_selectedObjects, true);
        }

        /// <summary>
        /// The undo and redo buttons ask again whether they can run.
        /// </summary>
        internal void UpdateUndoRedo()
        {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// While a track is solo, the enabled state of the other tracks' items follows the solo
        /// tracks (<see cref="TimelineSolomuteManager"/>), so it cannot be edited by hand.
        /// </summary>
        internal bool IsLocked() => HasSoloTracks();

        /// <summary>
        /// Selects the section of the cue at the index (after a cue is created).
        /// </summary>
        internal void SelectSection(int index)
        {
            m_viewModel.SelectSection(index);
        }

        private static void SetDefaultHeight(TimelineLayoutObject layoutObject, double oldHeight, double height)
        {
            if (layoutObject == null)
            {
                return;
            }

            if (layoutObject is TimelineLayoutTrack track && Math.Abs(track.Height - oldHeight) < 1)
            {
                track.Height = height;
            }

            foreach (var child in layoutObject.Children)
            {
                SetDefaultHeight(child, oldHeight, height);
            }
        }
    }
}
