/*
 * Connects a TimeLine view to a TimeLineEditor by turning view events into undo/redo commands and
 * drop feedback. Connect subscribes the handlers once, guarded by _isConnected, and Disconnect
 * removes them. Most handlers build a command such as CreateTrackCommand or MoveKeyframeCommand,
 * pass it to the editor's UndoRedoManager.RecordCommand, and log any exception instead of letting
 * it reach the view. StartTransaction and CommitTransaction events are paired through a stack, so
 * the most recently started transaction is committed first. The static drag-and-drop path only
 * sets item highlight states; it compares the dragged effect's content class with the class of the
 * target track or group and caches the result on the drag container.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Timeline;
using Sympholight.Commands.Transaction;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using SympholightCore.Arrangement;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Content.Model.RgbwEffects;
using Torverex.Content.Model.RgbwEffects.Effects;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Rendering.Faders;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    ///   This class is designed to connect the View and Model. It knows when an item is dropped, and how to handle that. 
    ///   Clients only need to connect to the appropriate events.
    /// </summary>
    internal sealed class TimelineControler
    {
        /// <summary>
        /// Read only by the AddKey branch of Timeline_KeyChanged, which passes it to
        /// CreateKeyframeCommand.
        /// </summary>
        private readonly RuntimeContent _runtimeContent;
        /// <summary>
        /// Supplies the UndoRedoManager, the SetFocus callback that every command receives, the
        /// current sequence layout and the model's dirty flag.
        /// </summary>
        private readonly TimeLineEditor _timeLineEditor;
        private readonly TimeLine _view;
        /// <summary>
        /// Keeps Connect from subscribing the same handlers a second time, which would make every
        /// view event run its handler twice and record duplicate commands.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Each StartTransaction event pushes one transaction and each CommitTransaction pops the
        /// newest. A start with no matching commit stays on the stack, and a commit with an empty
        /// stack does nothing.
        /// </summary>
        private readonly Stack<ITransaction> transactions = new Stack<ITransaction>();

        public TimelineControler(TimeLineEditor editor, TimeLine view, RuntimeContent content)
        {
            _timeLineEditor = editor;
            _view = view;
            _runtimeContent = content;
        }

        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns at once when already connected, so calling it repeatedly is harmless.
        /// </summary>
        public void Connect()
        {
            if (_isConnected)
            {
                return;
            }

            _view.CreateTrack += TimelineView_CreateTrack;
            _view.Reorder += TimelineView_TrackIndexChanged;
            _view.LayoutSettingsChanged += TimelineView_LayoutSettingsChanged;
            _view.UpdateCreateTrackForGroup += TimelineView_UpdateCreateTrackForGroup;
            _view.DragDropEvent += TimelineView_DragDropEvent;
            _view.ChangeInterpolationType += TimelineView_ChangeInterpolationType;
            _view.AnimationKeyEvent += Timeline_KeyChanged;
            _view.FadeRegionResized += TimelineView_FadeRegionResized;
            _isConnected = true;

            // These three are also subscribed in Connect and removed in Disconnect, after the flag
            // has been set.
            _view.StartTransaction += _view_StartTransaction;
            _view.CommitTransaction += TimelineView_CommitTransaction;
            _view.ScaleChangedEvent += TimelineView_ScaleChanged;
        }

        /// <summary>
        /// The flag is cleared before the handlers are removed, and nothing happens when the
        /// controller is not connected. Because Connect never subscribes twice, removing a handler
        /// once detaches it completely.
        /// </summary>
        public void Disconnect()
        {
            if (_isConnected)
            {
                _isConnected = false;
                _view.CreateTrack -= TimelineView_CreateTrack;
                _view.Reorder -= TimelineView_TrackIndexChanged;
                _view.LayoutSettingsChanged -= TimelineView_LayoutSettingsChanged;
                _view.UpdateCreateTrackForGroup -= TimelineView_UpdateCreateTrackForGroup;
                _view.ChangeInterpolationType -= TimelineView_ChangeInterpolationType;
                _view.AnimationKeyEvent -= Timeline_KeyChanged;
                _view.FadeRegionResized -= TimelineView_FadeRegionResized;


                _view.StartTransaction -= _view_StartTransaction;
                _view.CommitTransaction -= TimelineView_CommitTransaction;
                _view.ScaleChangedEvent -= TimelineView_ScaleChanged;
            }
        }

        private void TimelineView_UpdateCreateTrackForGroup(object a, EventArgs b)
        {
            _timeLineEditor.UpdateCreateTrackForGroupMenu();
        }

        /// <summary>
        /// The transaction is popped before CommitTransaction runs, so if the commit throws, the
        /// transaction is only logged and dropped, never retried.
        /// </summary>
        private void TimelineView_CommitTransaction(object a, EventArgs b)
        {
            if (transactions.Count > 0)
            {
                try
                {
                    _timeLineEditor.UndoRedoManager.CommitTransaction(transactions.Pop());
                }
                catch (Exception e)
                {
                    log.Error("Unable to persist transaction", e);
                }
            }
        }

        /// <summary>
        /// No guard here: every start pushes a new transaction, so nested starts need the same
        /// number of commits to empty the stack.
        /// </summary>
        private void _view_StartTransaction(object a, EventArgs b)
        {
            transactions.Push(_timeLineEditor.UndoRedoManager.StartTransaction());
        }

        /// <summary>
        /// Builds one of three CreateTrackCommand forms with a new Guid. With no group, the command
        /// gets the context track and the position argument 0 when background is true, otherwise 1.
        /// With a group but no context track, the position is the current sequence layout's child
        /// count, so a layout with 3 children gives 3. With a group and a context track, the
        /// command gets that track's ID and the same 0 or 1.
        /// </summary>
        private void TimelineView_CreateTrack(TimelineLayer contextLayer, bool background, LayoutGroup group)
        {
            try
            {
                // A null contextLayer gives a null context. A context that is not a TrackVM makes
                // the cast throw, which the catch below logs without recording anything.
                var context = (TrackVM)contextLayer?.Context;
                if (group == null)
                {
                    _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                               CreateTrackCommand(context, Guid.NewGuid(),
                                                                                  background ? 0 : 1,
                                                                                  _timeLineEditor,
                                                                                  _timeLineEditor.SetFocus));
                }
                else
                {
                    // Also true when context itself is null, because of the null-conditional
                    // access.
                    if (context?.TrackModel == null)
                    {
                        _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                                   CreateTrackCommand(@group.ID, @group.Layout.ID,
                                                                                      Guid.NewGuid(),
                                                                                      _timeLineEditor
                                                                                          .CurrentSequenceLayout
                                                                                          .Children.Count,
                                                                                      _timeLineEditor
                                                                                          .CurrentSequenceLayout.ID,
                                                                                      _timeLineEditor,
                                                                                      _timeLineEditor.SetFocus));
                    }
                    else
                    {
                        _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                                   CreateTrackCommand(@group.ID, @group.Layout.ID,
                                                                                      Guid.NewGuid(),
                                                                                      context.TrackModel.ID,
                                                                                      background ? 0 : 1,
                                                                                      _timeLineEditor,
                                                                                      _timeLineEditor.SetFocus));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to create Track: ", ex);
            }
        }


        /// <summary>
        /// Calls OnItemActivated with no item whenever the view's scale changes.
        /// </summary>
        private void TimelineView_ScaleChanged()
        {
            _timeLineEditor.OnItemActivated(null);
        }


        // If effect, scene or similar are dropped onto a TimelineItem, in the model space, each should react differently.
        // if the track type dropped on matches, then it should highlight that it is valid

        private static void TimelineView_DragDropEvent(TimelineDragDropEventArgs args)
        {
            // Preview wraps the dragged item's content in a new
            // TimelineEffectPropertyDataContainer and stores it as DragData, where the later Over
            // and Drop events read it. Over and Drop run the same code and only set ItemState;
            // this handler performs no drop.
            switch (args.Mode)
            {
                case TimelineDragDropAction.Preview:
                    // Requires the dragged item's Context to be an ItemVM, otherwise the cast
                    // throws.
                    var data0 = new TimelineEffectPropertyDataContainer(((ItemVM)args.Item.Context).Content,
                                                                        args.Item, null);
                    args.DragData = data0;
                    break;

                case TimelineDragDropAction.Over:
                case TimelineDragDropAction.Drop:
                    {
                        // Effect data dropped on a track layer takes its highlight from
                        // GetGroupMatch. Effect data on any other layer is always shown as
                        // AdaptableDrop.
                        var timelineEffectArgs = args.DragData as TimelineEffectPropertyDataContainer;
                        if (timelineEffectArgs != null)
                        {
                            if (args.Layer.Context is TrackVM)
                            {
                                switch (GetGroupMatch(timelineEffectArgs))
                                {
                                    // A None match leaves ItemState as it was.
                                    case TimelineEffectPropertyDataContainer.GroupMatch.None:
                                        break;
                                    case TimelineEffectPropertyDataContainer.GroupMatch.Valid:
                                        args.Item.ItemState =
                                            TimelineEffectItem.TimelineItemState.ValidDrop;
                                        break;
                                    case TimelineEffectPropertyDataContainer.GroupMatch.Adaptable:
                                        args.Item.ItemState =
                                            TimelineEffectItem.TimelineItemState.AdaptableDrop;
                                        break;
                                    case TimelineEffectPropertyDataContainer.GroupMatch.Invalid:
                                        args.Item.ItemState =
                                            TimelineEffectItem.TimelineItemState.InvalidDrop;
                                        break;
                                }
                            }
                            else
                            {
                                args.Item.ItemState =
                                    TimelineEffectItem.TimelineItemState.AdaptableDrop;
                            }
                        }
                        // Checked separately from the effect case; a given DragData can only be
                        // one of the two container types, so at most one branch sets ItemState.
                        var s2 = args.DragData as TimelineSceneDataContainer;
                        if (s2 != null)
                        {
                            args.Item.ItemState = IsValidScene(s2)
                                                      ? TimelineEffectItem.TimelineItemState.ValidDrop
                                                      : TimelineEffectItem.TimelineItemState.InvalidDrop;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the cached result when IsMatchingGroup is already set. None stands both for "not
        /// computed yet" and "no class to compare", so a None result is worked out again on every
        /// call.
        /// </summary>
        private static TimelineEffectPropertyDataContainer.GroupMatch
            GetGroupMatch(
                TimelineEffectPropertyDataContainer container)
        {
            if (container.IsMatchingGroup !=
                TimelineEffectPropertyDataContainer.GroupMatch.None)
            {
                return container.IsMatchingGroup;
            }

            // Requires the container's layer context to be a TrackVM, otherwise the cast throws.
            TrackVM layer = (TrackVM)container.Layer.Context;

            if (container.Effect != null)
            {
                // The group's content class is the default target, but a track holding
                // layered-effect content replaces it below.
                ContentClass groupContentClass = null;
                if (layer.Group != null)
                {
                    groupContentClass = GetGroupContentClass(layer.Group);
                }

                if (layer.TrackModel.Content != null)
                {
                    ContentClass trackContentClass = layer.TrackModel.Content.Type.ContentClass;
                    if (trackContentClass.IsKindOf(LayeredEffect.Class))
                    {
                        // A background track compares against the content class of the object-ref
                        // type of the track content's background property; other tracks compare
                        // against the blend class from GetBlendContentClass.
                        if (layer.IsBackgroundTrack)
                        {
                            groupContentClass = ((ObjectRefPropertyType)
                                                 layer.TrackModel.Content
                                                      .FindPropertyByIdentifier(
                                                          LayeredEffect.PropertyNameBackground).Description.
                                                                                Type).ContentClass;
                        }
                        else
                        {
                            // Can be null for an unmapped layered class, which leads to a None
                            // result.
                            groupContentClass = GetBlendContentClass(trackContentClass);
                        }
                    }
                }

                // Valid is tested before Adaptable, so a class pair that satisfies both counts as
                // Valid.
                if (groupContentClass != null)
                {
                    if (IsGroupContentMatch(container.Effect.Type.ContentClass, groupContentClass))
                    {
                        container.IsMatchingGroup =
                            TimelineEffectPropertyDataContainer.GroupMatch.Valid;
                    }
                    else if (IsGroupContentAdaptable(container.Effect.Type.ContentClass, groupContentClass))
                    {
                        container.IsMatchingGroup =
                            TimelineEffectPropertyDataContainer.GroupMatch.Adaptable;
                    }
                    else
                    {
                        container.IsMatchingGroup =
                            TimelineEffectPropertyDataContainer.GroupMatch.Invalid;
                    }

                    return container.IsMatchingGroup;
                }
            }

            // Reached when there is no effect or no target class; the stored None lets the next
            // call try again.
            container.IsMatchingGroup = TimelineEffectPropertyDataContainer.GroupMatch.None;
            return TimelineEffectPropertyDataContainer.GroupMatch.None;
        }

        /// <summary>
        /// Maps the layout's dimension count and the group's function class to a transform class of
        /// the same family, one dimension higher than the layout. For example, a layout with
        /// Dimensions 1 and FunctionClass RgbFaderFuncSpec.Class gives
        /// ColorEffectContentClasses.TransformEffect2D, and Dimensions 2 gives TransformEffect3D.
        /// Any other dimension count or function class returns null, and GetGroupMatch then reports
        /// None.
        /// </summary>
        private static ContentClass GetGroupContentClass(LayoutGroup layoutGroup)
        {
            //Get Group ContentClass 

            if (layoutGroup.Layout.Dimensions == 1)
            {
                var functionClass = layoutGroup.FunctionClass;

                if (functionClass == RgbFaderFuncSpec.Class)
                {
                    return ColorEffectContentClasses.TransformEffect2D;
                }
                if (functionClass == IntensityFaderFuncSpec.Class)
                {
                    return IntensityEffectContentClasses.TransformEffect2D;
                }
                if (functionClass == RgbwFaderFuncSpec.Class)
                {
                    return RgbwEffectContentClasses.TransformEffect2D;
                }
            }
            else if (layoutGroup.Layout.Dimensions == 2)
            {
                var functionClass = layoutGroup.FunctionClass;
                if (functionClass == RgbFaderFuncSpec.Class)
                {
                    return ColorEffectContentClasses.TransformEffect3D;
                }
                if (functionClass == IntensityFaderFuncSpec.Class)
                {
                    return IntensityEffectContentClasses.TransformEffect3D;
                }
                if (functionClass == RgbwFaderFuncSpec.Class)
                {
                    return RgbwEffectContentClasses.TransformEffect3D;
                }
            }
            return null;
        }

        /// <summary>
        /// True when the effect class is a kind of the target class, or when a render effect meets
        /// a transform of the same dimension in the same family (Color, Intensity or Rgbw). A Color
        /// render effect against an Intensity transform therefore fails here, though
        /// IsGroupContentAdaptable may still accept it.
        /// </summary>
        private static bool IsGroupContentMatch(ContentClass contentClass,
                                                ContentClass groupContentClass)
        {
            if (contentClass.IsKindOf(groupContentClass))
            {
                return true;
            }

            if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect1D) &&
                groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect1D))
            {
                return true;
            }

            if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect2D) &&
                groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect2D))
            {
                return true;
            }

            if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect3D) &&
                groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect1D) &&
                groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect1D))
            {
                return true;
            }

            if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) &&
                groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect2D))
            {
                return true;
            }

            if (contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect3D) &&
                groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect1D) &&
                groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect1D))
            {
                return true;
            }

            if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect2D) &&
                groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect2D))
            {
                return true;
            }

            if (contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect3D) &&
                groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a higher-dimension render effect on a lower-dimension target in any family. A 3D
        /// render effect adapts to any 1D or 2D transform or render class, and a 2D render effect
        /// adapts to any 1D one. For example, an Intensity RenderEffect3D against
        /// ColorEffectContentClasses.TransformEffect2D returns true, while a 1D render effect never
        /// adapts.
        /// </summary>
        private static bool IsGroupContentAdaptable(ContentClass contentClass,
                                                    ContentClass groupContentClass)
        {
            if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect3D) ||
                contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect3D) ||
                contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect3D))
            {
                if (groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect2D) ||
                    groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(ColorEffectContentClasses.RenderEffect2D) ||
                    groupContentClass.IsKindOf(ColorEffectContentClasses.RenderEffect1D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect2D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect1D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect2D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect2D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
                {
                    return true;
                }
            }
            if (contentClass.IsKindOf(ColorEffectContentClasses.RenderEffect2D) ||
                contentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) ||
                contentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect2D))
            {
                if (groupContentClass.IsKindOf(ColorEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(ColorEffectContentClasses.RenderEffect1D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(IntensityEffectContentClasses.RenderEffect1D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.TransformEffect1D) ||
                    groupContentClass.IsKindOf(RgbwEffectContentClasses.RenderEffect1D))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a layered effect class to the transform class of the same family and dimension, for
        /// example LayeredColorEffect.Class2D to ColorEffectContentClasses.TransformEffect2D.
        /// Checks run in order and the first IsKindOf match wins; a class matching none of them
        /// returns null.
        /// </summary>
        private static ContentClass GetBlendContentClass(ContentClass trackContentClass)
        {
            if (trackContentClass.IsKindOf(LayeredColorEffect.Class1D))
            {
                return ColorEffectContentClasses.TransformEffect1D;
            }

            if (trackContentClass.IsKindOf(LayeredColorEffect.Class2D))
            {
                return ColorEffectContentClasses.TransformEffect2D;
            }

            if (trackContentClass.IsKindOf(LayeredColorEffect.Class3D))
            {
                return ColorEffectContentClasses.TransformEffect3D;
            }

            if (trackContentClass.IsKindOf(LayeredIntensityEffect.Class1D))
            {
                return IntensityEffectContentClasses.TransformEffect1D;
            }

            if (trackContentClass.IsKindOf(LayeredIntensityEffect.Class2D))
            {
                return IntensityEffectContentClasses.TransformEffect2D;
            }

            if (trackContentClass.IsKindOf(LayeredIntensityEffect.Class3D))
            {
                return IntensityEffectContentClasses.TransformEffect3D;
            }

            if (trackContentClass.IsKindOf(LayeredRgbwEffect.Class1D))
            {
                return RgbwEffectContentClasses.TransformEffect1D;
            }

            if (trackContentClass.IsKindOf(LayeredRgbwEffect.Class2D))
            {
                return RgbwEffectContentClasses.TransformEffect2D;
            }

            if (trackContentClass.IsKindOf(LayeredRgbwEffect.Class3D))
            {
                return RgbwEffectContentClasses.TransformEffect3D;
            }

            return null;
        }

        /// <summary>
        /// A scene is valid only on a track layer whose group is the same object as the scene's
        /// TargetGroup. A non-track layer, a track without a group or a null scene all give false.
        /// </summary>
        private static bool IsValidScene(TimelineSceneDataContainer args)
        {
            var track = args.Layer.Context as TrackVM;
            if (track?.Group != null && args.Scene != null && args.Scene.TargetGroup == track.Group)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A layer with a context copies its TrackHeight into the track or animation-track model
        /// and marks the editor model dirty. A layer without a context only recurses into the
        /// layers of its TimelineTrackItem children, so a height change on a container reaches
        /// every nested track.
        /// </summary>
        private void TimelineView_LayoutSettingsChanged(TimelineLayer layer)
        {
            if (layer.Context != null)
            {
                var track = layer.Context as TrackVM;
                if (track != null)
                {
                    // Each TimelineLayoutItem child of the track is passed to OnItemActivated;
                    // other children are skipped.
                    track.TrackModel.Height = layer.TrackHeight;
                    foreach (TimelineLayoutObject child in track.TrackModel.Children)
                    {
                        var layoutItem = child as TimelineLayoutItem;
                        if (layoutItem != null)
                        {
                            _timeLineEditor.OnItemActivated(layoutItem.ItemViewModel);
                        }
                    }
                }

                // Checked independently of the TrackVM case; a context that is neither type still
                // marks the model dirty.
                var animationVM = layer.Context as AnimationVM;
                if (animationVM != null)
                {
                    animationVM.AnimationTrack.Height = layer.TrackHeight;
                }

                _timeLineEditor.Model.IsDirty = true;
                return;
            }

            // No dirty flag is set on this path itself; only the recursive calls for context
            // layers set it.
            foreach (TimelineBaseItem item in layer.Items)
            {
                var trackItem = item as TimelineTrackItem;
                if (trackItem != null)
                {
                    TimelineView_LayoutSettingsChanged((TimelineLayer)trackItem.Layer);
                }
            }
        }

        /// <summary>
        /// Layers that are not TrackVM are ignored. The MoveTrackCommand receives the track's
        /// current parent and the new index from the event. A parent that is not a
        /// TimelineLayoutItem makes the cast throw, which is logged.
        /// </summary>
        private void TimelineView_TrackIndexChanged(object sender, global::A.TrackReorderEventArgs e)
        {
            var track = e.Layer as TrackVM;
            if (track != null)
            {
                try
                {
                    TimelineLayoutItem parent = (TimelineLayoutItem)track.TrackModel.Parent;
                    _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                               MoveTrackCommand(track.TrackModel,
                                                                                parent, e.Index, _timeLineEditor,
                                                                                _timeLineEditor.SetFocus));
                }
                catch (Exception ex)
                {
                    log.Error("Unable to change Track order: ", ex);
                }
            }
        }

        /// <summary>
        /// The cast to AnimationVM happens outside the try, so a non-animation context is not
        /// caught here. Step records a command with true and Linear one with false; any other chart
        /// type, or a track with no content, records nothing.
        /// </summary>
        private void TimelineView_ChangeInterpolationType(AnimationLayer newValueChartType)
        {
            var animationVM = (AnimationVM)newValueChartType.Context;
            if (animationVM.AnimationTrack.Content != null)
            {
                try
                {
                    switch (newValueChartType.ChartType)
                    {
                        case View.ChartTypes.Step:
                            _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                                       ChangeInterpolationCommand(
                                                                           animationVM
                                                                               .AnimationTrack.Content,
                                                                           true,
                                                                           _timeLineEditor,
                                                                           _timeLineEditor
                                                                               .SetFocus));
                            break;

                        case View.ChartTypes.Linear:
                            _timeLineEditor.UndoRedoManager.RecordCommand(new
                                                                       ChangeInterpolationCommand(
                                                                           animationVM
                                                                               .AnimationTrack.Content,
                                                                           false,
                                                                           _timeLineEditor,
                                                                           _timeLineEditor
                                                                               .SetFocus));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Unable to change interpolation type: ", ex);
                }
            }
        }


        /// <summary> Called every time a create/remove/move key event happens in the animation layer (animation vm)</summary>
        private void Timeline_KeyChanged(object sender, AnimationKeyChangedEventArgs args)
        {
            // Any exception while building, running or recording the command is logged, and
            // UpdateUndoRedo still runs afterwards.
            var animationVM = args?.Layer?.Context as AnimationVM;

            try
            {
                // Stays null for AddKey, which records its own command, and for any action not
                // listed, so the step after the switch does nothing in those cases.
                ICommand command = null;

                switch (args.Action)
                {
                    case AnimationKeyChangedAction.MoveKey:
                        {
                            var currentKeyView = args.Key.Context as KeyFrameVM;
                            // The key's Start is scaled by TimeLineEditor.MS_IN_US, the same
                            // factor applied to new key positions and fade lengths.
                            command =
                                new MoveKeyframeCommand(animationVM.AnimationTrack,
                                                        currentKeyView,
                                                        args.Key.Start *
                                                        TimeLineEditor.MS_IN_US,
                                                        _timeLineEditor.SetFocus);
                            break;
                        }
                    case AnimationKeyChangedAction.AddKey:
                        // Recorded straight away, so this command never reaches the
                        // CommandIsExecuting check below.
                        _timeLineEditor.UndoRedoManager.RecordCommand(new CreateKeyframeCommand(
                                                                       args.KeyPosition *
                                                                       TimeLineEditor.
                                                                           MS_IN_US,
                                                                       animationVM,
                                                                       _runtimeContent,
                                                                       _timeLineEditor,
                                                                       _timeLineEditor.SetFocus));
                        break;
                    case AnimationKeyChangedAction.RemoveKey:
                        command = new RemoveKeyframeCommand(
                            animationVM.AnimationTrack,
                            args.Key.Context as KeyFrameVM, _timeLineEditor,
                            _timeLineEditor.SetFocus);
                        break;

                    // The value-change commands come from GetValueChangeCommand: the first
                    // argument is true for the decrease actions and the second is true for the
                    // Small variants.
                    case AnimationKeyChangedAction.ValueIncrease:
                        {
                            var currentKeyView = args.Key.Context as KeyFrameVM;
                            command =
                                currentKeyView.GetValueChangeCommand(false, false);
                            break;
                        }
                    case AnimationKeyChangedAction.SmallValueIncrease:
                        {
                            var currentKeyView = args.Key.Context as KeyFrameVM;
                            command =
                                currentKeyView.GetValueChangeCommand(false, true);
                            break;
                        }
                    case AnimationKeyChangedAction.ValueDecrease:
                        {
                            var currentKeyView = args.Key.Context as KeyFrameVM;
                            command =
                                currentKeyView.GetValueChangeCommand(true, false);
                            break;
                        }
                    case AnimationKeyChangedAction.SmallValueDecrease:
                        {
                            var currentKeyView = args.Key.Context as KeyFrameVM;
                            command =
                                currentKeyView.GetValueChangeCommand(true, true);
                            break;
                        }
                }

                // While the manager is already executing a command, this one runs by a direct
                // Execute call instead of being passed to RecordCommand.
                if (command != null)
                {
                    if (_timeLineEditor.UndoRedoManager.CommandIsExecuting)
                    {
                        command.Execute();
                    }
                    else
                    {
                        _timeLineEditor.UndoRedoManager.RecordCommand(command);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to execute animation layer change: ", ex);
            }

            // Runs after every key event, including failed ones.
            _timeLineEditor.UpdateUndoRedo();
        }

        /// <summary>
        /// Acts only on a TimeLineEditor.FadeRegion that has a fade config and a parent item with
        /// content. The region's length is scaled by MS_IN_US and passed with the parent content's
        /// ID to ResizeFadingCommand.
        /// </summary>
        private void TimelineView_FadeRegionResized(IFadeRegion region)
        {
            var view = region as TimeLineEditor.FadeRegion;
            if (view != null && view.FadeConfig != null && view.ParentItem?.Content != null)
            {
                try
                {
                    _timeLineEditor.UndoRedoManager.RecordCommand(new ResizeFadingCommand(view.FadeConfig, view.RegionView.Length * TimeLineEditor.MS_IN_US, view.ParentItem.Content.ID, _timeLineEditor, _timeLineEditor.SetFocus));
                }
                catch (Exception ex)
                {
                    log.Error("Unable to Move Track: ", ex);
                }
            }
        }
    }
}
