using System.Collections.Generic;
using System.Linq;
using Sympholight.Timeline.Control.Model;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;

namespace Sympholight.Timeline.Control
{
    partial class TimeLineEditor
    {
        /// <summary>
        /// Builds the children of a layout item from its content: the animation tracks of its
        /// animations and, for a layered effect, a track per effect layer and the background track
        /// last (the order the editor writes the layers back in, see UpdateLayeredEffectChildren).
        /// </summary>
        private sealed class ChildrenCreator
        {
            private readonly TimeLineEditor _editor;

            public ChildrenCreator(TimeLineEditor editor)
            {
                _editor = editor;
            }

            /// <summary>
            /// Adds an animation track for each animation of the item's content that has none yet.
            /// </summary>
            public void Execute(TimelineLayoutItem item)
            {
                var content = item.Content;
                if (content == null || !content.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
                {
                    return;
                }

                foreach (var animation in content.GetPropertyValue(PropertyAnimator.PropertyAnimations))
                {
                    if (!ContainsAnimation(animation, item.AnimationTracks))
                    {
                        item.AddAnimationTrack(_editor.LayoutMap.CreateAnimationTrack(animation, content));
                    }
                }
            }

            /// <summary>
            /// Replaces the child tracks of a layered effect's item by those of its layers and
            /// background, then adds the animation tracks.
            /// </summary>
            public void Execute(TimelineLayoutItem item, DesignTimeContentObject layeredEffect)
            {
                foreach (var oldTrack in item.Children.ToArray())
                {
                    foreach (var child in oldTrack.Children.ToArray())
                    {
                        _editor.LayoutMap.Unregister(child);
                    }

                    _editor.LayoutMap.Unregister(oldTrack);
                    item.RemoveChild(oldTrack);
                }

                var layers = (IEnumerable<DesignTimeContentObject>) layeredEffect.FindPropertyByIdentifier(LayeredEffect.PropertyNameLayers).Value;
                foreach (var layer in layers.Reverse())
                {
                    AddTrack(item, layeredEffect, layer);
                }

                var background = AddTrack(item, layeredEffect, (DesignTimeContentObject) layeredEffect.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Value);
                if (background != null)
                {
                    background.IsAnchoredLeft = true;
                    background.IsAnchoredRight = true;
                }

                Execute(item);
            }

            private TimelineLayoutItem AddTrack(TimelineLayoutItem item, DesignTimeContentObject layeredEffect, DesignTimeContentObject content)
            {
                var track = _editor.LayoutMap.CreateTrack(layeredEffect);
                item.AddChild(track);
                if (content == null)
                {
                    return null;
                }

                var child = _editor.LayoutMap.CreateItem(content);
                track.AddChild(child);
                child.RestoreFromContent();
                Execute(child);
                return child;
            }
        }
    }
}
