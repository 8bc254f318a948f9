/*
 * Nested helpers for the timeline editor keep track state and item timing consistent.
 * TimelineSolomuteManager listens for mute and solo toggles from the timeline view once
 * initialized, updates the layers and their track models, then marks the editor model dirty and
 * refreshes effect properties. TimelineCollisionPreventer corrects a proposed start or length edit
 * so the item and the siblings after it stay within the allowed length, recording every shift as
 * an undoable MoveItemCommand on the parent's UndoRedoManager. FadeRegion exposes a fade
 * configuration object's length and enabled flag and pushes them to its view on UpdateView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Sympholight.Commands;
using Sympholight.Commands.Timeline;
using Sympholight.Common;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Torverex.Content.Model;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control
{
    partial class TimeLineEditor
    {
        /// <summary>
        /// Applies mute and solo toggles raised by the timeline view to the layers, their track
        /// models and the enabled state of the items on each track.
        /// </summary>
        private class TimelineSolomuteManager
        {
            private readonly TimeLineEditor _parent;
            private readonly Sympholight.Timeline.View.TimeLine _timeline;
            private bool _initialized;

            public TimelineSolomuteManager(TimeLineEditor parent, Sympholight.Timeline.View.TimeLine timeline)
            {
                _parent = parent;
                _timeline = timeline;
            }

            public void Initialize()
            {
                // The flag makes repeated Initialize calls subscribe only once; Dispose clears it,
                // so the manager can be initialized again later.
                if (!_initialized)
                {
                    _initialized = true;
                    _timeline.TrackModeChangedEvent += OnTimelineTrackModeChanged;
                }
            }

            public void Dispose()
            {
                if (_initialized)
                {
                    _initialized = false;
                    _timeline.TrackModeChangedEvent -= OnTimelineTrackModeChanged;
                }
            }

            private void OnTimelineTrackModeChanged(object sender, TimeTreeViewItemModeEventArgs e)
            {
                // Focus returns to the editor first, and afterwards the model is marked dirty
                // whatever the mode, including modes other than Mute and Solo.
                _parent.SetFocus();
                switch (e.ModeChange)
                {
                    case View.TrackModeChange.Mute:
                        MarkMuted(e.Layer, e.Value);
                        break;
                    case View.TrackModeChange.Solo:
                        MarkSolo(e.Layer, e.Value);
                        break;
                }
                _parent.Model.IsDirty = true;
                _parent.RefreshEffectProperties();
            }

            private void MarkMuted(TimelineLayer layer, bool mute)
            {
                // While any track is soloed, the static overload skips item enabling, so unmuting
                // then does not re-enable items that the solo has disabled.
                bool muteAll = _parent.HasSoloTracks();
                MarkMuted(layer, mute, muteAll);
            }

            /// <summary>
            /// Dispatches by layer kind: a sub-layer forwards the change to the layer of each of
            /// its items, an animation layer only updates itself and its animation track, and any
            /// other layer is handled as a track.
            /// </summary>
            private static void MarkMuted(TimelineLayer layer, bool mute, bool muteAll)
            {
                if (layer is TimelineSubLayer)
                {
                    foreach (var trackItem in layer.Items)
                    {
                        MarkMuted((TimelineLayer)((TimelineTrackItem)trackItem).Layer, mute, muteAll);
                    }
                    return;
                }
                if (layer is AnimationLayer)
                {
                    layer.SetMuted(mute);
                    var animationLayerVM = layer.Context as AnimationVM;
                    if (animationLayerVM != null)
                        animationLayerVM.AnimationTrack.IsMuted = mute;
                    return;
                }
                // Muting a soloed track first clears its solo, which also re-enables the items of
                // the unmuted sibling tracks.
                if (mute && layer.IsSolo)
                    MarkSolo(layer, false);

                layer.SetMuted(mute);
                var trackVM = layer.Context as TrackVM;
                if (trackVM != null)
                {
                    trackVM.TrackModel.IsMuted = mute;
                    // With no soloed track, items that have content follow the mute flag: muting
                    // disables them and unmuting enables them again.
                    if (!muteAll)
                    {
                        foreach (TimelineLayoutItem item in trackVM.TrackModel.Children)
                        {
                            if (item.Content != null)
                            {
                                item.SetIsEnabled(!mute);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Only layers backed by a TrackVM are affected. Soloing enables every item on this
            /// track and disables the items of every unmuted sibling track; un-soloing re-enables
            /// those sibling items but leaves this track's items as they are. Muted siblings are
            /// skipped, so their items keep their state.
            /// </summary>
            private static void MarkSolo(TimelineLayer layer, bool solo)
            {
                var vm = layer.Context as TrackVM;
                if (vm != null)
                {
                    layer.SetSolo(solo);
                    vm.TrackModel.IsSolo = solo;
                    if (solo)
                    {
                        foreach (TimelineLayoutItem content in vm.TrackModel.Children)
                        {
                            SoloChanged(content);
                        }
                    }

                    // Every sibling under the track's parent is cast to TimelineLayoutTrack, so
                    // the parent must hold only tracks.
                    foreach (TimelineLayoutObject child in vm.TrackModel.Parent.Children)
                    {
                        if (child != vm.TrackModel)
                        {
                            var trackModel = ((TimelineLayoutTrack)child);
                            if (!trackModel.IsMuted)
                            {
                                foreach (TimelineLayoutItem content in trackModel.Children)
                                {
                                    content.SetIsEnabled(!solo);
                                }
                            }
                        }
                    }
                }
            }

            private static void SoloChanged(TimelineLayoutItem item)
            {
                item.SetIsEnabled(true);
            }
        }

        /// <summary>
        /// Fits items into a container's length by recording MoveItemCommands, each built with the
        /// parent editor and its SetFocus callback so the change can be undone.
        /// </summary>
        internal sealed class TimelineCollisionPreventer
        {
            private readonly TimeLineEditor _parent;

            public TimelineCollisionPreventer(TimeLineEditor parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Refits the effect-layer items inside rootLayer to its new length maxShowLength; diff
            /// is the growth, e.g. a change from 100 to 120 gives 20. An item anchored on both
            /// sides is stretched to span 0 to maxShowLength, and one anchored only on the right
            /// moves right by diff when the container grows. Otherwise, including when the
            /// container shrinks, an item ending past maxShowLength triggers a pass over its whole
            /// sub-track.
            /// </summary>
            public void HandleGroupMove(long maxShowLength, TimelineLayoutItem rootLayer) //Only  for effect-layer
            {
                var itemLength = rootLayer.Length;
                var diff = maxShowLength - itemLength;

                foreach (var subTrack in rootLayer.Children)
                {
                    foreach (TimelineLayoutItem layerVm in subTrack.Children)
                    {
                        if (layerVm.Content != null && layerVm.Content.Type.ContentClass.IsKindOf(EffectLayer.Class)) //Only move effect layers
                        {
                            if (layerVm.IsAnchoredRight)
                            {
                                if (layerVm.IsAnchoredLeft)
                                {
                                    _parent.UndoRedoManager.RecordCommand(new MoveItemCommand(layerVm, 0, maxShowLength, layerVm.Offset, _parent, _parent.SetFocus, true));
                                    continue;
                                }
                                if (diff > 0)
                                {
                                    long start = layerVm.Start + diff;
                                    _parent.UndoRedoManager.RecordCommand(new MoveItemCommand(layerVm, start, layerVm.Length, layerVm.Offset, _parent, _parent.SetFocus, true));
                                    continue;
                                }
                            }

                            if (layerVm.Start + layerVm.Length > maxShowLength)
                            {
                                // Items are walked from the latest start to the earliest; each one
                                // ending past the barrier is moved left to end exactly at it, and
                                // its new start becomes the barrier. E.g. maxShowLength 100, B at
                                // 70 with length 40 and A at 50 with length 30: B moves to 60, the
                                // barrier becomes 60, and A (end 80) moves to 30. This pass covers
                                // every item of the sub-track, not only effect layers.
                                List<TimelineLayoutObject> reverseList = subTrack.Children.OrderByDescending(i => ((TimelineLayoutItem)i).Start).ToList();
                                long barrier = maxShowLength;
                                for (int i = 0; i < reverseList.Count; i++)
                                {
                                    var item = (TimelineLayoutItem)reverseList[i];
                                    long end = item.Start + item.Length;
                                    if (end > barrier)
                                    {
                                        long diffByCollision = barrier - end;
                                        long start = item.Start + diffByCollision;
                                        _parent.UndoRedoManager.RecordCommand(new MoveItemCommand(item, start, item.Length, item.Offset, _parent, _parent.SetFocus, true));
                                        barrier = start;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ///<summary>Handle collision on single item, and try to fix it. Otherwise set new time value.</summary>
            /// <returns>the time value, corrected by collision fixes</returns>
            public long Preventer(DesignTimeProperty designTimeProperty, long eValue, TimelineLayoutItem item)
            {
                //Let's ensure that inner layers are kept in parent. Move them to the left if needed.
                var end = item.Start + item.Length;

                // newStart holds the proposed end of the item, not its start: eValue is scaled by
                // 1000 relative to Start and Length, so a Start edit of 5000 on an item of length
                // 20 gives 25.
                long newStart;
                if (designTimeProperty.Description == SequenceItem.PropertyStart || designTimeProperty.Description == EffectLayer.PropertyStart)
                {
                    newStart = eValue / 1000 + item.Length;
                }
                else if (designTimeProperty.Description == SequenceItem.PropertyLength || designTimeProperty.Description == EffectLayer.PropertyLength)
                {
                    // The length is clamped to the item's MinimalSize and eValue is rewritten to
                    // match, so the returned value never falls below the minimum.
                    var newLength = eValue / 1000;
                    var min = item.ItemViewModel.EffectItem.MinimalSize;
                    if (newLength < min)
                    {
                        newLength = min;
                        eValue = newLength * 1000;
                    }
                    newStart = item.Start + newLength;

                    // A group item carries its children along: HandleGroupMove refits them to the
                    // new length before the siblings are handled.
                    if (item.Children.Count > 0)
                    {
                        HandleGroupMove(newLength, item);
                    }
                }
                else
                {
                    // Properties other than start and length yield 0.
                    return 0;
                }

                // Correction runs only when the item grows past its current end and has a parent
                // track. The limit is the timeline's MaxShowLength, or the containing item's
                // length when the parent track has no Group.
                if (newStart > end && item.Parent != null)
                {
                    long maxShowLength = TimeLine.MaxShowLength;
                    long additionalOffet = 0;
                    if (((TimelineLayoutTrack)item.Parent).Group == null)
                    {
                        maxShowLength = ((TimelineLayoutItem)item.Parent.Parent).Length;
                    }

                    long changedValue = newStart;
                    if (item.Parent.Children.Count > 0)
                    {
                        // Two passes over the siblings after the item: the first adds up the
                        // lengths of the overlapping chain to find where it would end, the second
                        // records the moves. Both stop at the first sibling starting at or after
                        // the barrier, so the children are expected in Start order; siblings
                        // without content are passed over without being counted or moved.
                        ReadOnlyCollection<TimelineLayoutObject> list = item.Parent.Children;
                        var index = list.IndexOf(item);
                        long barrier = changedValue;
                        for (int i = index + 1; i < list.Count; i++)
                        {
                            var moveRight = (TimelineLayoutItem)list[i];
                            if (moveRight.Start >= barrier)
                            {
                                break;
                            }
                            if (moveRight.Content != null)
                            {
                                barrier += moveRight.Length;
                            }
                        }
                        // If the pushed chain would overflow the limit, the item's own edit is cut
                        // by the overflow. E.g. an item at 10 growing to end at 40, a sibling at
                        // 35 with length 10, limit 45: the chain ends at 50, the overflow is 5,
                        // the end becomes 35, that sibling no longer overlaps, and an eValue of
                        // 30000 becomes 25000.
                        if (barrier > maxShowLength)
                        {
                            additionalOffet = barrier - maxShowLength;
                            changedValue = newStart - additionalOffet;
                        }
                        barrier = changedValue;
                        for (int i = index + 1; i < list.Count; i++)
                        {
                            var moveRight = (TimelineLayoutItem)list[i];
                            if (moveRight.Start >= barrier)
                            {
                                break;
                            }
                            if (moveRight.Content != null)
                            {
                                // Each overlapping sibling is moved to start at the barrier, which
                                // then advances by its length, packing the chain end to end.
                                _parent.UndoRedoManager.RecordCommand(new MoveItemCommand(moveRight, barrier, moveRight.Length, moveRight.Offset, _parent, _parent.SetFocus, true));
                                barrier += moveRight.Length;
                            }
                        }
                    }
                    else
                    {
                        if (newStart > maxShowLength)
                        {
                            additionalOffet = newStart - maxShowLength;
                        }
                    }
                    // The overflow is scaled back by 1000 to match eValue before it is subtracted.
                    return (eValue) - additionalOffet * 1000;
                }
                return eValue;
            }
        }

        /// <summary>
        /// Type is read from the configuration once at construction, while Length and IsEnabled are
        /// read from it on every access.
        /// </summary>
        internal sealed class FadeRegion : TimelineVM.NotifyChangeBase, IFadeRegion
        {
            private readonly DesignTimeContentObject _fadeConfigObject;
            private ItemVM _parent;
            private View.FadeRegion _view;
            private InterpolationType _type;

            public FadeRegion(ItemVM parent, DesignTimeContentObject fadeConfigObject)
            {
                _fadeConfigObject = fadeConfigObject;
                ParentItem = parent;
                Type = fadeConfigObject.GetPropertyValue(FadeConfiguration.PropertyInterpolation);
            }

            public DesignTimeContentObject FadeConfig
            {
                get { return _fadeConfigObject; }
            }

            public ItemVM ParentItem
            {
                get { return _parent; }
                private set { _parent = value; }
            }

            public View.FadeRegion RegionView
            {
                get { return _view; }
                set { _view = value; }
            }

            public InterpolationType Type
            {
                get { return _type; }
                set { _type = value; }
            }

            public long Length
            {
                get
                {
                    return FadeConfig.GetPropertyValue(FadeConfiguration.PropertyLength);
                }
            }

            public bool IsEnabled
            {
                get
                {
                    return FadeConfig.GetPropertyValue(FadeConfiguration.PropertyIsEnabled);
                }
            }

            public void UpdateView()
            {
                // Nothing is pushed until RegionView is assigned; the view receives Length divided
                // by 1000, and a disabled fade is Hidden rather than Collapsed, so it keeps its
                // layout space.
                if (RegionView != null)
                {
                    RegionView.Length = Length / 1000;
                    RegionView.Visibility = IsEnabled ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }
    }
}
