/*
 * Wraps a TimeLine view and exposes its offset, its scale in time units per pixel and its
 * selection as read-only pass-through properties. The handlers below each swap the shared
 * selection for a single new target: they clear it, set a key frame with its animation layer, an
 * item with its parent layer, or a numbered section, then raise the selection-changed
 * notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renbevel.Timeline.Control.TimelineVM
{
    public class Timeline : INotifyPropertyChanged
    {
        private readonly TimeLine _timeline;

        public Timeline(TimeLine timeline)
        {
            _timeline = timeline;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        #region Properties

        public TimeLine TimelineView
        {
            get { return _timeline; }
        }

        public long Offset
        {
            get { return TimelineView.Offset; }
        }

        public double Scale
        {
            get { return TimelineView.TimeUnitsPerPixel; }
        }

        public TimelineSelection Selection
        {
            get { return TimelineView.Selection; }
        }

        #endregion Properties

        #region Event Handlers

        internal void KeyFrameVM_Selected(KeyFrameVM control)
        {
            // Clearing first means only one kind of target is selected after each handler.
            Selection.Clear();
            Selection.KeyFrame = control.Key;
            // Precondition: the parent track's layer must hold an AnimationLayer, or this cast
            // throws InvalidCastException.
            Selection.Animation = (AnimationLayer)control.ParentTrack.Layer.Layer;
            Selection.RaiseSelectionChanged();
        }

        internal void ItemVM_Selected(ItemVM control)
        {
            Selection.Clear();
            // With a null control or a null EffectItem, Layer and Item both end up null, so the
            // selection is still cleared and listeners are still notified.
            Selection.Layer = control?.EffectItem?.ParentLayer;
            Selection.Item = control?.EffectItem;
            Selection.RaiseSelectionChanged();
        }

        internal void SectionToolbar_SectionSelected(int number)
        {
            Selection.Clear();
            Selection.Section = TimelineView.GetSection(number);
            Selection.RaiseSelectionChanged();
        }

        #endregion Event Handlers
    }
}
