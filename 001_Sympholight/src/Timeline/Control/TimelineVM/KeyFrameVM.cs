using System;
using System.Collections;
using System.Linq;
using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using Torverex.Content.Model.Animation;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using Sympholight.Commands;
using Sympholight.Commands.Timeline;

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

        /// <summary>
        /// Adds a key frame at the position (content units) to this key frame's animation, with the
        /// value the animation has there (between linear key frames the interpolated number, else the
        /// value of the key frame before), and shows it on the layer. Returns its view model.
        /// </summary>
        public KeyFrameVM InsertKeyFrame(RuntimeContent runtimeContent, long position, AnimationLayer layer)
        {
            var elements = ((IEnumerable) CollectionProperty.Value).Cast<object>().ToList();
            var index = elements.TakeWhile(e => KeyOf(e) < position).Count();
            var before = elements[Math.Max(index - 1, 0)];
            var value = ValueOf(before);
            if (index > 0 && index < elements.Count && layer.ChartType == Sympholight.Timeline.View.ChartTypes.Linear && value is IConvertible && !(value is bool))
            {
                var after = elements[index];
                var share = (double) (position - KeyOf(before)) / (KeyOf(after) - KeyOf(before));
                var number = Convert.ToDouble(value) + share * (Convert.ToDouble(ValueOf(after)) - Convert.ToDouble(value));
                value = Convert.ChangeType(number, value.GetType());
            }

            dynamic keyFrames = CollectionProperty.Value;
            CollectionProperty.Value = keyFrames.Insert(index, (dynamic) Activator.CreateInstance(before.GetType(), position, value));
            var keyFrame = new KeyFrameVM(CollectionProperty, index, ParentTrack);
            keyFrame.Key = layer.AddKeyFrame(index, position / TimeLineEditor.MS_IN_US, keyFrame.ToDouble(), keyFrame);
            return keyFrame;
        }

        /// <summary>
        /// The key frame's value as the chart shows it: a number (angles in degrees), 0 for others.
        /// </summary>
        public double ToDouble()
        {
            var value = ValueOf(Element);
            var number = value is IConvertible ? Convert.ToDouble(value) : 0.0;
            return IsAngle ? number * 180 / Math.PI : number;
        }

        /// <summary>
        /// The undoable step of the key frame's value that the timeline's value keys ask for: one
        /// unit of the value as the timeline shows it (a degree for angles), a tenth of it for a
        /// small step, in the value's own type.
        /// </summary>
        public ICommand GetValueChangeCommand(bool decrease, bool small)
        {
            var value = (IConvertible) ValueOf(Element);
            var step = (small ? 0.1 : 1.0) * (decrease ? -1 : 1) * (IsAngle ? Math.PI / 180 : 1);
            var target = (IConvertible) Convert.ChangeType(Convert.ToDouble(value) + step, value.GetType());
            return new ChangeKeyframeValueCommand<IConvertible>(ParentTrack, Index, value, target, ParentTrack.Editor.SetFocus);
        }

        private bool IsAngle => ParentTrack.Target?.FindPropertyByIdentifier(ParentTrack.PropertyID)?.Description.Type == AngleProperty.Type;

        /// <summary>
        /// Gives the key frame a new value at the same time.
        /// </summary>
        public void SetSource(object value)
        {
            var element = Element;
            dynamic keyFrames = CollectionProperty.Value;
            CollectionProperty.Value = keyFrames.Remove((dynamic) element).Insert(Index, (dynamic) Activator.CreateInstance(element.GetType(), KeyOf(element), value));
            OnPropertyChanged();
        }

        private static long KeyOf(object element) => (long) element.GetType().GetProperty("Key").GetValue(element);

        private static object ValueOf(object element) => element.GetType().GetProperty("Value").GetValue(element);

        private object Element => ((IEnumerable) CollectionProperty.Value).Cast<object>().ElementAt(Index);
    }
}
