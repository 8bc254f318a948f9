/*
 * Turns a timeline item that was just dropped onto a track into the content that track needs.
 * CreateModelItem holds an extra reference on the item's original design-time object while
 * ReplaceDesignTimeObject runs. First every nested track, item and animation track is unmuted and
 * enabled. Then a track with a layout group gets a channel group effect, and a track whose model
 * has content gets an effect layer or, on a background track, a background effect. Where a new
 * object is built, the original is cloned into the class the target property expects and the view
 * item is pointed at it; anchored children are then refitted to the view item's length.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Properties;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Behaviors;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Content.Model.Sequencer;
using Renbevel.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>Command for adding a new effect layer or a new channel group effect to the timeline.</summary>
    internal sealed class AddNewLayoutItemCommand
    {
        /// <summary>
        /// Taken from the layout item at construction; CreateModelItem does nothing when it is
        /// null.
        /// </summary>
        private readonly DesignTimeContentObject designTimeObject;
        /// <summary>
        /// Requested start and length in the view's units; content properties receive them
        /// multiplied by four.
        /// </summary>
        private readonly long start;
        private readonly long length;
        /// <summary>
        /// The view item that receives the replacement content, changed in place and returned by
        /// CreateModelItem.
        /// </summary>
        private readonly TimelineLayoutItem itemView;
        /// <summary>
        /// Supplies the group, the layer's mute and solo state and the track model that decide
        /// which replacement path runs.
        /// </summary>
        private readonly TrackVM trackVm;
        private readonly TimeLineEditor editor;

        public AddNewLayoutItemCommand(TimelineLayoutItem layoutItem, long start, long length, TrackVM parent
            , TimeLineEditor editor)
        {
            designTimeObject = layoutItem.Content;
            this.start = start;
            this.length = length;
            itemView = layoutItem;
            trackVm = parent;
            this.editor = editor;
        }

        /// <summary>
        /// Returns the same view item it was built with. The reference taken before the replacement
        /// and dropped after it brackets the Release that SetBackgroundEffect performs on the same
        /// object.
        /// </summary>
        public TimelineLayoutItem CreateModelItem()
        {
            if (designTimeObject != null)
            {
                designTimeObject.AddReference();
                ReplaceDesignTimeObject();
                designTimeObject.Release();
            }

            return itemView;
        }

        private void ReplaceDesignTimeObject()
        {
            // Runs first so the replacement starts from a fully unmuted, enabled tree whatever
            // state the dropped item was in.
            SetMutedRecursive(itemView);

            // The group path copies the view item's fade configurations into the new object, so it
            // has to run before SwitchEffectOrSet releases and clears them.
            if (trackVm.Group != null)
            {
                SetOrCreateChannelGroupEffect();

                // Cleared even when SetOrCreateChannelGroupEffect built nothing, since the
                // clearing does not depend on its outcome.
                itemView.IsAnchoredLeft = false;
                itemView.IsAnchoredRight = false;
            }

            if (trackVm.TrackModel.Content != null)
            {
                SwitchEffectOrSet();
            }

            // Refits anchored children of the view item; only children whose content is an effect
            // layer are changed.
            if (itemView.Children.Count > 0)
            {
                foreach (TimelineLayoutTrack track in itemView.Children)
                {
                    foreach (TimelineLayoutItem item in track.Children)
                    {
                        // Anchored on both sides but with a different length: the layer is
                        // stretched to the view's length, e.g. a view length of 250 sets the layer
                        // length to 1000. Its start is left as it is.
                        if (item.IsAnchoredLeft && item.IsAnchoredRight && item.Length != itemView.Length)
                        {
                            var content = item.Content;
                            if (content.Type.ContentClass.IsKindOf(EffectLayer.Class))
                            {
                                content.SetPropertyValue(EffectLayer.PropertyLength, itemView.Length * 4);
                            }
                        }
                        else if (item.IsAnchoredRight && ((item.Start + item.Length) != itemView.Length)
                            && (itemView.Children.Count == 1))
                        {
                            // Anchored on the right only, and only when the view has exactly one
                            // track: the layer is moved so it ends at the view's end, e.g. view
                            // 250 and item 50 give a start of (250 - 50) * 4 = 800.
                            var content = item.Content;
                            if (content.Type.ContentClass.IsKindOf(EffectLayer.Class))
                            {
                                content.SetPropertyValue(
                                    EffectLayer.PropertyStart, (itemView.Length - item.Length) * 4);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears IsMuted on every track below the item, enables every item and recurses into each
        /// of them; the given item's animation tracks are unmuted too. Returns at once for a null
        /// item or null Children, which also leaves that item's animation tracks untouched.
        /// </summary>
        private static void SetMutedRecursive(TimelineLayoutItem layoutItem)
        {
            if (layoutItem?.Children == null)
            {
                return;
            }

            foreach (TimelineLayoutTrack track in layoutItem.Children)
            {
                track.IsMuted = false;
                foreach (TimelineLayoutItem item in track.Children)
                {
                    item.SetIsEnabled(true);
                    SetMutedRecursive(item);
                }
            }

            foreach (TimelineLayoutAnimationTrack animTrack in layoutItem.AnimationTracks)
            {
                animTrack.IsMuted = false;
            }
        }

        /// <summary>
        /// Either updates an existing channel group effect in place or builds a new one for the
        /// track's group. The in-place path is taken only when the object already is a channel
        /// group effect item whose target parses as a GUID equal to the group ID. Otherwise the
        /// item type comes from the group's dimensions and function class, and with no matching
        /// type nothing changes.
        /// </summary>
        private void SetOrCreateChannelGroupEffect()
        {
            string effectName = designTimeObject.GetPropertyValue(BaseContentClass.PropertyDisplayName);
            LayoutGroup group = trackVm.Group;

            if (designTimeObject.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class)
                && Guid.TryParse(designTimeObject.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget), out Guid targetID)
                && (group.ID == targetID))
            {
                // Same kind of effect and same target group. Change position and length only. 
                designTimeObject.SetPropertyValue(SequenceItem.PropertyIsEnabled,
                    trackVm.Layer.IsMuted ? false :
                    trackVm.Layer.IsSolo ? true :
                    !editor.HasSoloTracks());
                designTimeObject.SetPropertyValue(SequenceItem.PropertyStart, start * 4);
                designTimeObject.SetPropertyValue(SequenceItem.PropertyLength, length * 4);
                itemView.UpdatePropertyValuesFromContent();

                return;
            }

            // The new sequence item is created in the same owner as the original object.
            DesignTimeContent parent = designTimeObject.Owner;
            ContentObjectType sequenceType = GetChannelGroupEffectSequenceItemType(group);
            if (sequenceType != null)
            {
                DesignTimeContentObject obj = parent.CreateObject(sequenceType);
                obj.SetPropertyValue(BaseContentClass.PropertyDisplayName, effectName);
                var effectProperty = obj.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect);
                // The effect property's declared class is the class the cloned effect is converted
                // into.
                ContentClass effectType = ((Torverex.Content.Model.ObjectRefPropertyType)effectProperty.Description.Type).ContentClass;

                obj.SetPropertyValue(SequenceItem.PropertyIsEnabled,
                    trackVm.Layer.IsMuted ? false :
                    trackVm.Layer.IsSolo ? true :
                    !editor.HasSoloTracks());

                // The inner call clones the original under a new identifier and the outer call
                // converts that clone to the effect class. A null result leaves the new sequence
                // item unused and the view unchanged.
                DesignTimeContentObject clone = SequenceUtils.CreateObjectWithUniqueIdentifier(
                    SequenceUtils.CreateObjectWithUniqueIdentifier(designTimeObject), effectType);
                if (clone != null)
                {
                    // Once the clone is stored in the effect property, this method's own reference
                    // to it is released.
                    effectProperty.Value = clone;
                    clone.Release();
                    obj.SetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget, group.ID.ToString());
                    obj.SetPropertyValue(SequenceItem.PropertyStart, start * 4);
                    obj.SetPropertyValue(SequenceItem.PropertyLength, length * 4);
                    // The frame depends on the group and, for a 2D auto-size frame, on the item's
                    // current angle, so it is written after the type-specific object exists.
                    SetChannelGroupEffectFrame(obj, group);
                    obj.SetPropertyValue(SequenceItem.PropertyFadeInConfiguration, itemView.FadeInConfig);
                    obj.SetPropertyValue(SequenceItem.PropertyFadeOutConfiguration, itemView.FadeOutConfig);
                    // Existing animation tracks are retargeted at the new object; tracks that
                    // cannot follow it are removed.
                    UpdateOrCreateAnimations(obj);

                    // Content is swapped last, then the view re-reads its properties from the new
                    // object.
                    itemView.Content = obj;
                    itemView.UpdatePropertyValuesFromContent();
                }
            }
        }

        /// <summary>
        /// Asks each animation track on the view to retarget itself to item. Tracks whose
        /// UpdateAnimation returns false are removed in a second loop, so the collection is not
        /// changed while it is being enumerated.
        /// </summary>
        private void UpdateOrCreateAnimations(DesignTimeContentObject item)
        {
            List<TimelineLayoutAnimationTrack> toremove = new List<TimelineLayoutAnimationTrack>();

            foreach (TimelineLayoutAnimationTrack existingTrack in itemView.AnimationTracks)
            {
                if (!existingTrack.UpdateAnimation(item))
                {
                    toremove.Add(existingTrack);
                }
            }

            foreach (TimelineLayoutAnimationTrack oldTrack in toremove)
            {
                itemView.RemoveAnimationTrack(oldTrack);
            }
        }

        /// <summary>
        /// Writes position, size and rotation for 2D or 3D channel group items; any other class is
        /// left untouched. With auto size the frame is computed from the group, where 2D keeps the
        /// item's current angle and 3D uses zero pan, tilt and roll. Otherwise the group's stored
        /// frame is copied, with pan from RotY, tilt from RotX and roll from RotZ.
        /// </summary>
        private static void SetChannelGroupEffectFrame(DesignTimeContentObject item, LayoutGroup group)
        {
            if (item.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                Vector2D pos, size;
                double rot = 0.0;
                if (group.IsEffectFrameAutoSize)
                {
                    rot = item.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle);
                    TimeLineEditorBehaviors.CalculateEffectFrame2D(group, out pos, rot, out size);
                }
                else
                {
                    pos = new Vector2D(group.EffectFramePosX, group.EffectFramePosY);
                    size = new Vector2D(group.EffectFrameSizeX, group.EffectFrameSizeY);
                    rot = group.EffectFrameRotZ;
                }

                item.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, pos);
                item.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, size);
                item.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle, rot);
            }
            else if (item.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                Vector3D pos, size;
                double pan = 0.0, tilt = 0.0, roll = 0.0;
                if (group.IsEffectFrameAutoSize)
                {
                    TimeLineEditorBehaviors.CalculateEffectFrame3D(group, out pos, out size);
                }
                else
                {
                    pos = new Vector3D(group.EffectFramePosX, group.EffectFramePosY, group.EffectFramePosZ);
                    size = new Vector3D(group.EffectFrameSizeX, group.EffectFrameSizeY, group.EffectFrameSizeZ);
                    pan = group.EffectFrameRotY;
                    tilt = group.EffectFrameRotX;
                    roll = group.EffectFrameRotZ;
                }

                item.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, pos);
                item.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, size);
                item.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, pan);
                item.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, tilt);
                item.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, roll);
            }
        }

        /// <summary>
        /// Background tracks get a background effect and other tracks an effect layer; in both
        /// cases the view's fade configurations are then released and cleared.
        /// </summary>
        private void SwitchEffectOrSet()
        {
            if (!trackVm.IsBackgroundTrack)
            {
                SetOrCreateEffectLayer();
            }
            else
            {
                SetBackgroundEffect();
            }

            itemView.FadeInConfig?.Release();
            itemView.FadeOutConfig?.Release();
            itemView.FadeInConfig = null;
            itemView.FadeOutConfig = null;
        }

        /// <summary>
        /// Converts the original into the class of the track content's background property, and
        /// does nothing if that property is not an object reference. Objects the conversion reports
        /// as animated are added to the parent animator's animations when the parent is a property
        /// animator, and then all animation tracks are removed from the view. The view item is
        /// anchored on both sides.
        /// </summary>
        private void SetBackgroundEffect()
        {
            var backgroundProperty = trackVm.TrackModel.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground);
            if (backgroundProperty.Description.Type is ObjectRefPropertyType objectRef)
            {
                List<DesignTimeContentObject> animatedObjects = new List<DesignTimeContentObject>();
                DesignTimeContentObject newItem =
                    SequenceUtils.CreateObjectWithUniqueIdentifier(designTimeObject, objectRef.ContentClass, animatedObjects);
                // Balanced by the reference CreateModelItem adds to the same object before calling
                // in.
                designTimeObject.Release();
                if (newItem != null)
                {
                    itemView.Content = newItem;
                    itemView.IsAnchoredRight = true;
                    itemView.IsAnchoredLeft = true;
                    if (animatedObjects.Count > 0)
                    {
                        DesignTimeContentObject animator = trackVm.TrackModel.Parent?.Content;
                        if ((animator != null) &&
                            animator.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
                        {
                            animatedObjects.ForEach(((ObjectRefCollectionDesignTimeProperty)animator.GetProperty(PropertyAnimator.PropertyAnimations)).AddCollectionValue);
                        }

                        // Copied first so removing tracks does not change the collection being
                        // enumerated.
                        List<TimelineLayoutAnimationTrack> existing = new List<TimelineLayoutAnimationTrack>(itemView.AnimationTracks);
                        foreach (var oldTrack in existing)
                        {
                            itemView.RemoveAnimationTrack(oldTrack);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an effect layer whose type matches the class of the track content's layer
        /// collection. When the track's parent content is a property animator, animations whose
        /// target is reachable from the clone are moved from the animator onto the new layer and
        /// shown as animation tracks. The layer then receives the converted effect and the clamped
        /// start and length, and it is anchored where it touches the parent's edges.
        /// </summary>
        private void SetOrCreateEffectLayer()
        {
            ContentClass layerContentClass =
                ((Torverex.Content.Model.ObjectRefCollectionPropertyType)trackVm.TrackModel.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameLayers).Description.Type).ContentClass;
            ContentObjectType sequenceType = AdapterInserter.GetLayerTypeForContentContentClass(layerContentClass);

            if (sequenceType != null)
            {
                string effectName = designTimeObject.GetPropertyValue(BaseContentClass.PropertyDisplayName);
                DesignTimeContentObject obj = designTimeObject.Owner.CreateObject(sequenceType);
                DesignTimeContentObject clone = SequenceUtils.CreateObjectWithUniqueIdentifier(designTimeObject);

                var animator = trackVm.TrackModel.Parent?.Content;
                if (animator != null && animator.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
                {
                    List<DesignTimeContentObject> moveToAnimator = new List<DesignTimeContentObject>();
                    // A null clone yields an empty set, so no animation matches.
                    HashSet<DesignTimeContentObject> relevantContent = clone?.GetReachableObjects() ?? new HashSet<DesignTimeContentObject>();
                    var animations = animator.GetPropertyValue(PropertyAnimator.PropertyAnimations);

                    var remaining = animations;
                    // Iterates a snapshot; each removal produces a new collection value, which is
                    // written back to the animator at once.
                    foreach (DesignTimeContentObject animation in animations.ToList())
                    {
                        if (relevantContent.Contains(animation.GetPropertyValue(PropertyKeyframing.PropertyTarget)))
                        {
                            moveToAnimator.Add(animation);
                            remaining = remaining.Remove(animation);
                            animator.SetPropertyValue(PropertyAnimator.PropertyAnimations, remaining);
                        }
                    }

                    if (moveToAnimator.Count > 0)
                    {
                        moveToAnimator.ForEach(((ObjectRefCollectionDesignTimeProperty)obj.GetProperty(PropertyAnimator.PropertyAnimations)).AddCollectionValue);
                        foreach (DesignTimeContentObject animation in moveToAnimator)
                        {
                            // Animations already shown by a track on the view get no second track.
                            if (!TimeLineEditor.ContainsAnimation(animation, itemView.AnimationTracks))
                            {
                                TimelineLayoutAnimationTrack newTrack = editor.LayoutMap.CreateAnimationTrack(animation, obj);
                                itemView.AddAnimationTrack(newTrack);
                            }
                        }
                    }
                }

                if (obj != null)
                {
                    obj.SetPropertyValue(BaseContentClass.PropertyDisplayName, effectName);
                    if (trackVm.Layer.IsMuted)
                    {
                        obj.SetPropertyValue(EffectLayer.PropertyIsEnabled, false);
                    }

                    var effectProperty = obj.FindPropertyByIdentifier(EffectLayer.PropertyEffect);
                    ObjectRefPropertyType objectRef = (ObjectRefPropertyType)effectProperty.Description.Type;
                    DesignTimeContentObject clone2 = SequenceUtils.CreateObjectWithUniqueIdentifier(clone, objectRef.ContentClass);
                    if (clone2 != null)
                    {
                        effectProperty.Value = clone2;
                        clone2.Release();
                        // Start and length are fitted into the parent item: the start is pulled
                        // left first, and the length is cut if the item is still longer than the
                        // parent. Example: parent 100, start 80, length 30 gives start 70; parent
                        // 20, start 5, length 30 gives start 0 and length 20.
                        long effStart = start;
                        long effLength = length;
                        long parentLength = ((TimelineLayoutItem)trackVm.TrackModel.Parent).Length;
                        if (parentLength < effStart + effLength)
                        {
                            effStart = System.Math.Max(parentLength - effLength, 0);
                        }

                        if (parentLength < effStart + effLength)
                        {
                            effLength = parentLength - effStart;
                        }

                        obj.SetPropertyValue(EffectLayer.PropertyStart, effStart * 4);
                        obj.SetPropertyValue(EffectLayer.PropertyLength, effLength * 4);
                        itemView.Content = obj;
                        itemView.UpdatePropertyValuesFromContent();
                        // Runs after the content swap, so the animation tracks retarget to the new
                        // layer.
                        UpdateOrCreateAnimations(obj);
                        // Anchors follow the clamped values; in the second example above both
                        // anchors are set.
                        if (effStart == 0)
                        {
                            itemView.IsAnchoredLeft = true;
                        }

                        if (parentLength == effStart + effLength)
                        {
                            itemView.IsAnchoredRight = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a 2D or 3D layout with an RGB, intensity or RGBW function class to one of six
        /// sequence item types. Any other combination returns null, which makes the caller skip
        /// creation.
        /// </summary>
        private static ContentObjectType GetChannelGroupEffectSequenceItemType(LayoutGroup group)
        {
            if (group.Layout.Dimensions == 2)
            {
                Torverex.Devices.Contracts.Internal.Configuration.IDeviceFunctionClass fc = group.FunctionClass;
                if (fc == RgbFaderFuncSpec.Class)
                {
                    return ColorEffect2DSequenceItem.Type;
                }

                if (fc == IntensityFaderFuncSpec.Class)
                {
                    return IntensityEffect2DSequenceItem.Type;
                }

                if (fc == RgbwFaderFuncSpec.Class)
                {
                    return RgbwEffect2DSequenceItem.Type;
                }
            }

            if (group.Layout.Dimensions == 3)
            {
                Torverex.Devices.Contracts.Internal.Configuration.IDeviceFunctionClass fc = group.FunctionClass;
                if (fc == RgbFaderFuncSpec.Class)
                {
                    return ColorEffect3DSequenceItem.Type;
                }

                if (fc == IntensityFaderFuncSpec.Class)
                {
                    return IntensityEffect3DSequenceItem.Type;
                }

                if (fc == RgbwFaderFuncSpec.Class)
                {
                    return RgbwEffect3DSequenceItem.Type;
                }
            }

            return default;
        }
    }
}
