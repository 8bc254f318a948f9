/*
 * Builds the timeline layout tree for the editor's current sequence from its content model.
 * ConvertFromSktx creates the root item and adds one track per layout group, except for classes
 * listed as having no child tracks. It then walks the sequence's items and places each on a track,
 * together with its animation tracks and any nested layered effect. The AddEffects overloads and
 * AddLayerEffects call each other recursively, so a layered effect inside an item produces a child
 * item that is searched again. The layout map creates every track and item; the sequence and the
 * map are captured once at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Timeline.Control.Model;
using log4net;

namespace Sympholight.Timeline.Control
{
#pragma warning disable 618 // disable deprecation warning

    public sealed partial class TimeLineEditor
    {
        internal sealed partial class LayoutConverter
        {
            private readonly DesignTimeContentObject m_sequence;
            private readonly TimeLineEditor m_editor;
            private readonly A.TimelineLayoutMap m_layoutMap;

            public LayoutConverter(TimeLineEditor editor)
            {
                // Copied at construction, so a later change of the editor's current sequence is
                // not seen by this converter.
                m_sequence = editor.CurrentSequence;
                m_editor = editor;
                m_layoutMap = editor.LayoutMap;
            }

            private static readonly ILog Logger =
                LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            public TimelineLayoutItem ConvertFromSktx()
            {
                var sequence = m_layoutMap.CreateItem(m_sequence);
                // Group tracks are added before the items, so AddForSequence can find a channel
                // group item's target track among the root's children.
                AddLayoutsFromLayoutEditor(sequence);
                AddForEachSequence(sequence);
                return sequence;
            }

            /// <summary>
            /// Add the whole sequence recursively, handling loops.
            /// 
            /// This code should be called for all effects in the sequence and all its sub-sequences. If a nested
            /// renderlist is detected a new rendertrack is added for it.
            /// </summary>
            /// <remarks>
            /// The method can be used to convert all voice to voices contained inside a renderlist to voices on new
            /// tracks directly in the sequence.
            /// </remarks>
            /// <param name="sequenceItem">The sequence item to add too.</param>
            public void AddEffects(TimelineLayoutItem sequenceItem)
            {
                if (sequenceItem.Content != null)
                {
                    var renderEffectFound = FindNestedRenderEffect(sequenceItem.Content);
                    if (renderEffectFound != null)
                    {
                        AddEffects(sequenceItem, renderEffectFound);
                    }
                }
            }

            internal static DesignTimeContentObject FindNestedRenderEffect(DesignTimeContentObject content)
            {
                // Depth-first, but only the first property holding a DesignTimeContentObject is
                // followed at each level. That object is returned if it is a layered effect;
                // otherwise the search continues inside it and its result is returned, even when
                // that result is null.
                foreach (var p in content.Properties)
                {
                    var contentObject = p.Value as DesignTimeContentObject;
                    if (contentObject != null)
                    {
                        if (contentObject.Type.ContentClass.IsKindOf(LayeredEffect.Class))
                        {
                            return contentObject;
                        }
                        return FindNestedRenderEffect(contentObject);
                    }
                }
                return null;
            }

            internal void AddEffects(TimelineLayoutItem sequenceItem, DesignTimeContentObject renderEffect)
            {
                // Child items are created first; AddLayerEffects then looks at the last child
                // track to decide whether it can reuse that track.
                new ChildrenCreator(m_editor).Execute(sequenceItem, renderEffect);
                AddLayerEffects(renderEffect, sequenceItem);
            }

            private void AddLayoutsFromLayoutEditor(TimelineLayoutItem sequenceItem)
            {
                foreach (var layout in m_editor.LayoutEditor.Layouts)
                {
                    foreach (var group in layout.Groups)
                    {
                        if (!A.TimelineLayoutMap.ClassesWithoutChildTracks.Contains(group.FunctionClass))
                        {
                            var track = m_layoutMap.CreateTrack(group);
                            sequenceItem.AddChild(track);
                        }
                    }
                }
            }

            private void AddForEachSequence(TimelineLayoutItem sequenceItem)
            {
                var sequences =
                    m_sequence.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(
                        Sequence.PropertyItems).Elements;

                if (sequences != null)
                {
                    // Items are walked from last to first, so where items get new tracks, the last
                    // item's track is added first.
                    for (var i = sequences.Count - 1; i >= 0; i--)
                    {
                        AddForSequence(sequenceItem, sequences[i]);
                    }
                }
            }

            /// <summary>
            /// An item of the sequence goes on the track of the group it targets (a channel group
            /// effect); any other item gets a track of its own. Its animations and nested layered
            /// effects follow.
            /// </summary>
            private void AddForSequence(TimelineLayoutItem sequenceItem, DesignTimeContentObject sequenceContained)
            {
                TimelineLayoutTrack track = null;
                if (sequenceContained.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class)
                    && Guid.TryParse(sequenceContained.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget), out var groupId))
                {
                    // A target that is not a valid GUID, or a group ID that matches no track,
                    // falls through to a track of the item's own.
                    track = sequenceItem.Children.OfType<TimelineLayoutTrack>().FirstOrDefault(t => t.Group?.ID == groupId);
                }

                if (track == null)
                {
                    track = m_layoutMap.CreateTrack(sequenceContained);
                    sequenceItem.AddChild(track);
                }

                var item = m_layoutMap.CreateItem(sequenceContained);
                track.AddChild(item);
                if (sequenceContained.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
                {
                    AddAnimations(sequenceContained, item);
                }

                // Nested layered effects are processed after the animations and are placed under
                // the new item.
                AddEffects(item);
            }

            private void AddAnimations(DesignTimeContentObject sequenceContained, TimelineLayoutItem sequenceItem)
            {
                foreach (var effect in sequenceContained.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(
                   PropertyAnimator.PropertyAnimations))
                {
                    var track = m_layoutMap.CreateAnimationTrack(effect, sequenceContained);
                    sequenceItem.AddAnimationTrack(track);
                }
            }

            private void AddLayerEffects(DesignTimeContentObject layeredEffect, TimelineLayoutItem sequenceItem)
            {
                var renderList =
                    layeredEffect.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground);

                TimelineLayoutTrack effectTrack = null;

                // The last child track is reused only when it is empty; otherwise a new track is
                // created for the layered effect. The cast assumes that every child of the item is
                // a TimelineLayoutTrack.
                if (sequenceItem.Children.Count > 0 &&
                    sequenceItem.Children[sequenceItem.Children.Count - 1].Children.Count == 0)
                {
                    effectTrack = (TimelineLayoutTrack)sequenceItem.Children[sequenceItem.Children.Count - 1];
                }

                if (effectTrack == null)
                {
                    effectTrack = m_layoutMap.CreateTrack(layeredEffect);
                    sequenceItem.AddChild(effectTrack);
                }


                // The background value may be null; in that case the track stays, but no effect
                // item is added.
                var rl = (DesignTimeContentObject)renderList.Value;
                if (rl != null)
                {
                    var contentAlreadyPresent = false;
                    // Scans every object on every track of the item; a match with the background's
                    // ID means nothing more is added.
                    foreach (TimelineLayoutTrack child in sequenceItem.Children)
                    {
                        foreach (TimelineLayoutObject effectLayoutObject in child.Children)
                        {
                            if (effectLayoutObject.ContentID == rl.ID)
                            {
                                contentAlreadyPresent = true;
                            }
                        }
                    }

                    if (contentAlreadyPresent)
                    {
                        return;
                    }

                    // Spans the whole parent item from 0 to its Length and is unanchored on both
                    // sides.
                    var effectItem = m_layoutMap.CreateItem(layeredEffect, 0, sequenceItem.Length);

                    effectItem.IsAnchoredLeft = false;
                    effectItem.IsAnchoredRight = false;

                    effectTrack.AddChild(effectItem);
                    // Recurses into the new item, so layered effects nested inside it get their
                    // own tracks.
                    AddEffects(effectItem);
                }
            }
        }
    }

#pragma warning restore 618 // restore deprecation warning
}
