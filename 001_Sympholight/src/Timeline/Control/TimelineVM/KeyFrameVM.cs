using System;
using System.Collections;
using System.Linq;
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

        /// <summary>
        /// The key frame's time in content units; a new time replaces the key frame at its index
        /// with one of the same value.
        /// </summary>
        public long Position
        {
            get => (long) Element.GetType().GetProperty("Key").GetValue(Element);
            set
            {
                var element = Element;
                var moved = Activator.CreateInstance(element.GetType(), value, element.GetType().GetProperty("Value").GetValue(element));
                dynamic keyFrames = CollectionProperty.Value;
                CollectionProperty.Value = keyFrames.Remove((dynamic) element).Insert(Index, (dynamic) moved);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Removes the key frame from its animation's key frames.
        /// </summary>
        public void Delete()
        {
            dynamic keyFrames = CollectionProperty.Value;
            CollectionProperty.Value = keyFrames.Remove((dynamic) Element);
        }

        private object Element => ((IEnumerable) CollectionProperty.Value).Cast<object>().ElementAt(Index);
    }
}
