using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sympholight.Properties;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;

namespace Sympholight.Timeline.Control
{
    partial class TimeLineEditor
    {
        /// <summary>
        /// Builds the timeline view from the layout model: a layer per group track of the sequence,
        /// an effect item per layout item, and inside an item a layer per child track (the last one
        /// of a layered effect is its background track), its animation layers with their key frames
        /// and its fade regions.
        /// </summary>
        private sealed class TrackLayerCreator
        {
            private readonly A.TimelineViewModel _viewModel;
            private readonly TimelineLayoutItem _content;
            private readonly ThumbnailClipper _observer;

            public TrackLayerCreator(A.TimelineViewModel viewModel, TimelineLayoutItem content, ThumbnailClipper observer)
            {
                _viewModel = viewModel;
                _content = content;
                _observer = observer;
            }

            public TrackLayerCreator(A.TimelineViewModel viewModel, TimelineLayoutItem content, CommandRecorder recorder, ThumbnailClipper observer, Sympholight.Commands.CommandManager.FocusDelegate focus)
                : this(viewModel, content, observer)
            {
            }

            private TimeLine View => _viewModel.TimelineView;

            /// <summary>
            /// Shows a sequence: the view state (its scale and offset are already on the view)
            /// becomes the view's data context and gives the current layout, then the tracks whose
            /// group is still in its layout are added; tracks of removed groups are dropped from the
            /// sequence layout.
            /// </summary>
            public void CreateTrackLayers(Editor.LayoutEditor layoutEditor, A.TimelineViewModel viewState)
            {
                View.DataContext = viewState;
                if (viewState.SelectedLayout != null && layoutEditor.Layouts.Contains(viewState.SelectedLayout))
                {
                    layoutEditor.CurrentLayout = viewState.SelectedLayout;
                }

                foreach (var track in _content.Children.OfType<TimelineLayoutTrack>().Where(t => t.Group != null).ToArray())
                {
                    if (layoutEditor.FindGroupInLayout(track.Group.Layout.ID, track.Group.ID) != null)
                    {
                        AddTrack(track);
                    }
                    else
                    {
                        _content.RemoveChild(track);
                    }
                }

                View.RebuildTree(false);
            }

            /// <summary>
            /// Rebuilds all tracks; with hideOtherLayouts only those of the given layout are shown.
            /// </summary>
            public void CreateTrackLayers(bool hideOtherLayouts, Layout layout)
            {
                View.Clear();
                foreach (var track in _content.Children.OfType<TimelineLayoutTrack>().Where(t => t.Group != null))
                {
                    if (!hideOtherLayouts || track.Group.Layout == layout)
                    {
                        AddTrack(track);
                    }
                }

                View.RebuildTree(false);
            }

            /// <summary>
            /// The effect item of a layout item that is in no layer yet (a dragged or pasted one).
            /// </summary>
            public TimelineEffectItem CreateTimelineEffectItem(TimelineLayoutItem item)
            {
                var effectItem = CreateEffectItem(item, null);
                AddLayers(item, effectItem);
                return effectItem;
            }

            /// <summary>
            /// Brings the view of an item (its label, times and fades) up to date after a property
            /// of its content changed; true when the tracks must be built again (times or the
            /// item's structure changed).
            /// </summary>
            public bool RefreshEffectLabel(TimelineLayoutItem item, DesignTimeProperty property, ChildrenCreator childrenCreator)
            {
                var description = property.Description;
                if (description.Type is ObjectRefPropertyType || description.Type is ObjectRefCollectionPropertyType)
                {
                    if (description == SequenceItem.PropertyFadeInConfiguration)
                    {
                        item.FadeInConfig = (DesignTimeContentObject) property.Value;
                    }
                    else if (description == SequenceItem.PropertyFadeOutConfiguration)
                    {
                        item.FadeOutConfig = (DesignTimeContentObject) property.Value;
                    }
                    else if (description != PropertyAnimator.PropertyAnimations && property.OwnerObject.Type.ContentClass.IsKindOf(LayeredEffect.Class))
                    {
                        childrenCreator.Execute(item, property.OwnerObject);
                    }

                    return true;
                }

                var effectItem = item.ItemViewModel?.EffectItem;
                if (effectItem == null)
                {
                    return false;
                }

                // An offset beyond the source is cut back to the source's end.
                if (description == SequenceItem.PropertyOffset && item.SourceLength > 0 && (long) property.Value / MS_IN_US > item.SourceLength)
                {
                    property.Value = item.SourceLength * MS_IN_US;
                }

                item.RestoreFromContent();
                effectItem.Caption = item.ItemViewModel.Caption;
                effectItem.Start = item.Start;
                effectItem.Length = item.Length;
                AddFades(item, effectItem);
                return description == SequenceItem.PropertyLength || description == SequenceItem.PropertyOffset
                    || description == SequenceItem.PropertyStart || description == EffectLayer.PropertyStart || description == EffectLayer.PropertyLength;
            }

            /// <summary>
            /// Replaces the animation layers of an item's effect item with the item's animation
            /// tracks.
            /// </summary>
            public void UpdateAnimationLayers(ItemVM itemVm)
            {
                var effectItem = itemVm?.EffectItem;
                if (effectItem == null)
                {
                    return;
                }

                var old = new List<AnimationLayer>();
                for (var i = 0; effectItem.GetLayer(i) != null; i++)
                {
                    if (effectItem.GetLayer(i) is AnimationLayer animationLayer)
                    {
                        old.Add(animationLayer);
                    }
                }

                foreach (var layer in old)
                {
                    effectItem.RemoveLayer(layer);
                }

                AddAnimationLayers(itemVm.ItemModel, effectItem);
                View.RebuildTree(false);
            }

            private void AddTrack(TimelineLayoutTrack track)
            {
                var layer = CreateGroupLayer(track);
                foreach (var item in track.Children.OfType<TimelineLayoutItem>())
                {
                    AddItem(item, layer);
                }

                View.AddTrackForLayer(layer);
            }

            private static TimelineLayer CreateGroupLayer(TimelineLayoutTrack track)
            {
                var group = track.Group;
                track.TrackVm = new TrackVM(track, false);
                var layer = new TimelineLayer(track.TrackVm, track.Height_);
                layer.SetMuted(track.IsMuted);
                layer.SetSolo(track.IsSolo);
                layer.IsExpanded = track.IsExpanded;
                layer.CaptionHeader = group.Layout.Name;
                layer.Caption = group.Name;
                if (group.FunctionClass == IntensityFaderFuncSpec.Class)
                {
                    layer.GroupTypeIcon = Application.Current.FindResource("IntensityColor");
                    layer.GroupTypeName = Resources.FixtureType_ToolTip_DmxIntensityChannels;
                }
                else if (group.FunctionClass == RgbFaderFuncSpec.Class)
                {
                    layer.GroupTypeIcon = Application.Current.FindResource("RgbColor");
                    layer.GroupTypeName = Resources.FixtureType_ToolTip_DmxColorChannels;
                }
                else if (group.FunctionClass == RgbwFaderFuncSpec.Class)
                {
                    layer.GroupTypeIcon = Application.Current.FindResource("RgbwColor");
                    layer.GroupTypeName = Resources.FixtureType_ToolTip_DmxColorXChannels;
                }
                else
                {
                    layer.GroupTypeIcon = Application.Current.FindResource("Unknown");
                    layer.GroupTypeName = Resources.FixtureType_ToolTip_UnknownType;
                }

                return layer;
            }

            private TimelineEffectItem AddItem(TimelineLayoutItem item, TimelineLayer layer)
            {
                var effectItem = CreateEffectItem(item, layer);
                AddLayers(item, effectItem);
                layer.AddItem(effectItem);
                return effectItem;
            }

            private TimelineEffectItem CreateEffectItem(TimelineLayoutItem item, TimelineLayer layer)
            {
                item.RestoreFromContent();
                item.ItemViewModel = new ItemVM(item);
                var effectItem = new TimelineEffectItem(item.ItemViewModel, item.Start, item.Length, item.Offset, item.SourceLength)
                {
                    Caption = item.ItemViewModel.Caption,
                    TimeUnitsPerPixel = View.TimeUnitsPerPixel,
                    ParentLayer = layer
                };
                effectItem.Height = item.Parent is TimelineLayoutTrack track ? track.Height_ : DefaultTrackHeight;
                if (item.IsAnchoredLeft)
                {
                    effectItem.AnchorLeft();
                }

                if (item.IsAnchoredRight && layer is ItemLayer itemLayer)
                {
                    effectItem.AnchorRight(itemLayer.ParentItem as TimelineEffectItem);
                }

                AddFades(item, effectItem);
                _observer.RenderClip(item.ItemViewModel);
                return effectItem;
            }

            /// <summary>
            /// A layer per child track (the last one, the background, takes drops anywhere), then
            /// the animation layers.
            /// </summary>
            private void AddLayers(TimelineLayoutItem item, TimelineEffectItem effectItem)
            {
                var tracks = item.Children.OfType<TimelineLayoutTrack>().ToList();
                for (var i = 0; i < tracks.Count; i++)
                {
                    var isBackground = i == tracks.Count - 1;
                    var track = tracks[i];
                    track.TrackVm = new TrackVM(track, isBackground);
                    var layer = effectItem.AddNewLayer(track.TrackVm, isBackground);
                    layer.SetMuted(track.IsMuted);
                    layer.IsExpanded = track.IsExpanded;
                    layer.TrackHeight = track.Height_;
                    foreach (var child in track.Children.OfType<TimelineLayoutItem>())
                    {
                        var childItem = AddItem(child, layer);
                        if (isBackground)
                        {
                            childItem.FixBothAnchors(effectItem);
                        }
                    }
                }

                AddAnimationLayers(item, effectItem);
            }

            private void AddAnimationLayers(TimelineLayoutItem item, TimelineEffectItem effectItem)
            {
                foreach (var track in item.AnimationTracks)
                {
                    var animationVm = new AnimationVM(track);
                    track.Layer = animationVm;
                    var layer = effectItem.AddAnimationTrack(track.Caption, animationVm);
                    layer.SetMuted(track.IsMuted);
                    var spec = track.AnimationSpec;
                    if (spec == null)
                    {
                        continue;
                    }

                    layer.TrackHeight = track.Height;
                    layer.ChartType = spec.Type.ContentClass.IsKindOf(KeyFrameAnimationDescription.StepAnimation) ? Sympholight.Timeline.View.ChartTypes.Step : Sympholight.Timeline.View.ChartTypes.Linear;
                    AddKeyFrames(layer, track, spec);
                }
            }

            /// <summary>
            /// A key per key frame of the animation, at its time in timeline units; angles are shown
            /// in degrees.
            /// </summary>
            private static void AddKeyFrames(AnimationLayer layer, TimelineLayoutAnimationTrack track, DesignTimeContentObject spec)
            {
                var keyFrames = spec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames);
                var isAngle = track.Target?.FindPropertyByIdentifier(track.PropertyID)?.Description.Type == AngleProperty.Type;
                var index = 0;
                foreach (var element in (IEnumerable) keyFrames.Value)
                {
                    var type = element.GetType();
                    var time = (long) type.GetProperty("Key").GetValue(element);
                    var value = type.GetProperty("Value").GetValue(element);
                    var number = value is IConvertible ? Convert.ToDouble(value) : 0.0;
                    var keyFrameVm = new KeyFrameVM(keyFrames, index, track);
                    layer.AddKeyFrame(index, time / MS_IN_US, isAngle ? number * 180 / Math.PI : number, keyFrameVm);
                    index++;
                }
            }

            private static void AddFades(TimelineLayoutItem item, TimelineEffectItem effectItem)
            {
                if (item.FadeInConfig != null)
                {
                    var fadeIn = new FadeRegion(item.ItemViewModel, item.FadeInConfig);
                    effectItem.SetFadeIn(new FadeInRegion(fadeIn.Length / MS_IN_US, fadeIn) { Visibility = fadeIn.IsEnabled ? Visibility.Visible : Visibility.Collapsed });
                }

                if (item.FadeOutConfig != null)
                {
                    var fadeOut = new FadeRegion(item.ItemViewModel, item.FadeOutConfig);
                    effectItem.SetFadeOut(new FadeOutRegion(fadeOut.Length / MS_IN_US, fadeOut) { Visibility = fadeOut.IsEnabled ? Visibility.Visible : Visibility.Collapsed });
                }
            }
        }
    }
}
