using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control.TimelineVM
{
    /// <summary>
    /// The view model of one key frame: the element at Index of an animation's key frame
    /// collection, shown as a key of the animation layer of ParentTrack. The layer renumbers its
    /// keys through SetIndex when keys are added or removed.
    /// </summary>
    public class KeyFrameVM : NotifyChangeBase, IKeyContent
    {
        public KeyFrameVM(DesignTimeProperty collectionProperty, int index, TimelineLayoutAnimationTrack parentTrack)
        {
            CollectionProperty = collectionProperty;
            Index = index;
            ParentTrack = parentTrack;
        }

        public DesignTimeProperty CollectionProperty { get; }

        public int Index { get; private set; }

        public TimelineLayoutAnimationTrack ParentTrack { get; }

        public AnimationKey Key { get; set; }

        public void SetIndex(int index)
        {
            Index = index;
            OnPropertyChanged(nameof(Index));
        }
    }
}
