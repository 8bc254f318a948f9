using Sympholight.ContentTab.Thumbnails;
using Sympholight.Editor;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Commands;
using SympholightCore.ArrangedContent;
using SympholightCore.Arrangement;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model;
using SympholightCore.Effects.Model.ColorEffects;
using SympholightCore.Effects.Model.ColorEffects.Effects;
using SympholightCore.Effects.Model.IntensityEffects;
using SympholightCore.Effects.Model.IntensityEffects.Effects;
using SympholightCore.Engine.Channels.Specification;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using SympholightCore.Topology;
using System;

namespace Renbevel.Timeline.Control
{
    /// <summary>
    /// Holds all data required to construct the timeline UI
    /// </summary>
    public class TimelineModel : IEditableModel
    {
        private readonly PatchEditor _patchEditor;
        private readonly DesignTimeContent _worldDesignTimeContent;

        private bool _isDirty;
        private bool _livePreviewState;
        private TimeLineEditor _editor;
        private TimeLineControl _control;

        public TimelineModel(TimelineVM.Timeline timeline, PatchEditor patchEditor, CommandManager undoRedoManager, CommandManager.FocusDelegate focus, ShowFileManager showFileManager, LayoutModel layoutModel, DesignTimeContent timelineDesignTimeContent, DesignTimeContent worldDesignTimeContent, RuntimeContent runtimeContent, RenderManager thumbnailRenderer, bool hideEmptyTracks, int defaultTrackHeight, bool areThumbnailsEnabled, TimeLineControl editorControl)
        {
            _patchEditor = patchEditor;
            _worldDesignTimeContent = worldDesignTimeContent;
            // The editor is created before its LayoutChanged handler is attached, so no layout
            // change raised during construction reaches this model.
            Editor = new TimeLineEditor(timeline, patchEditor, undoRedoManager, focus, layoutModel, timelineDesignTimeContent, runtimeContent, thumbnailRenderer, hideEmptyTracks, defaultTrackHeight, areThumbnailsEnabled);
            Editor.LayoutChanged += Editor_LayoutChanged;
            Control = editorControl;

            timeline.TimelineView.DragDropEvent += TimelineView_DragDrop;

            // Registering with the show file manager is the last step so that Editor and Control
            // are already set when the manager first sees this model.
            showFileManager.RegisterModel(this);
            showFileManager.RegisterModelObserver(new TimelineModelObserver(Editor));
        }

        public TimeLineEditor Editor
        {
            get { return _editor; }
            set { _editor = value; }
        }

        public TimeLineControl Control
        {
            get { return _control; }
            private set { _control = value; }
        }

        /// <summary>
        /// Gets or sets the dirty flag.
        /// </summary>
        /// <value>Setting the property to the value <see langword="true" /> marks this instance as dirty.
        /// Setting the property to the value <see langword="false" /> informs the <see cref="ShowFileManager" />
        /// that this instance is unchanged since last saving.</value>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;

                    // Raised only on a real transition; setting the same value twice fires
                    // nothing.
                    this.IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the state of live preview
        /// </summary>
        /// <value>The state of live preview.</value>
        public bool IsLivePreviewEnabled
        {
            get { return _livePreviewState; }
            set
            {
                // Unlike IsDirty, this always raises LivePreviewStateChanged, even when the value
                // is unchanged.
                _livePreviewState = value;

                this.LivePreviewStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the state of <see cref="IsDirty" /> changes.
        /// </summary>
        public event EventHandler IsDirtyChanged;

        /// <summary>
        /// Occurs when the state of <see cref="IsLivePreviewEnabled" /> changes.
        /// </summary>
        public event EventHandler LivePreviewStateChanged;

        /// <summary>
        /// Gets the Type of model stored when saving a Show
        /// </summary>
        /// <returns>Timeline layout model</returns>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentTimelineLayoutModel);
        }

        public int GetPersistentModelVersion()
        {
            // Written into saved shows alongside the layout type; changing it affects how existing
            // files are matched on load.
            return 2;
        }

        /// <summary>
        /// Completely reset everything for a new show
        /// </summary>
        public void Reset()
        {
            Clear();
        }

        public void Clear()
        {
            Editor.Clear();
        }

        public void Initialize()
        {
        }

        public bool LoadFromPersistentModel(PersistentModel persistentModel)
        {
            // The reader resolves content against the world design-time content, not the timeline
            // content passed to the editor.
            PersistentModelReader reader = new PersistentModelReader(this, _worldDesignTimeContent);

            return reader.LoadFromPersistentModel(persistentModel);
        }

        public PersistentModel SaveToPersistentModel()
        {
            PersistentModelWriter writer = new PersistentModelWriter(this);

            return writer.SaveToPersistentModel();
        }

        public bool UpdateFromPersistentModel(PersistentModel persistentModel, IUserFeedbackProvider feedbackProvider)
        {
            // Always reports success without changing anything.
            return true;
        }

        public void RemoveLayout(TimelineLayoutItem layout)
        {
            // A null layout is ignored; otherwise its entry keyed by ContentID is dropped.
            if (layout != null)
                this.Editor.Layouts.Remove(layout.ContentID);
        }

        #region Event Handlers

        internal void Editor_LayoutChanged(TimelineLayoutItem args)
        {
            // Adds or replaces the layout under its ContentID, so one entry is kept per content
            // item.
            if (args != null)
                this.Editor.Layouts[args.ContentID] = args;
        }

        private void Editor_LayoutChanged()
        {
            // Any layout change from the editor marks the show as unsaved.
            IsDirty = true;
        }

        /// <summary>
        /// Sets up the DragData object based on what the user is dragging around. This object will be what we examine
        /// during the drag event to decide if the user can drop the dragged info into the track where the cursor is located.
        /// </summary>
        private void TimelineView_DragDrop(TimelineDragDropEventArgs args)
        {
            switch (args.Mode)
            {
                // Set up the DragData object based on what is being dragged by the user. This is the object
                // that will be examined during the following validate events to see if the user can drop
                // the item in a given track.
                case TimelineDragDropAction.CreateData:
                    {
                        // Assumes the dragged item's context is an ItemVM; any other context
                        // throws an invalid cast here.
                        TimelineEffectPropertyDataContainer dataContainer = new TimelineEffectPropertyDataContainer(((ItemVM)args.Item.Context).Content, args.Item, null);
                        args.DragData = dataContainer;
                        break;
                    }

                // Set the color of a new track that is about to be created so the user can see if they are dragging
                // an item to the bottom area to create a new track.
                case TimelineDragDropAction.Validate:
                case TimelineDragDropAction.InsertTrack:
                    {
                        // A drag carries either effect data or scene data; each check below
                        // applies only to its own kind.
                        TimelineEffectPropertyDataContainer dataContainer = args.DragData as TimelineEffectPropertyDataContainer;

                        if (dataContainer != null)
                        {
                            // Over a non-track layer the drop is shown as valid without running
                            // the group test.
                            if (args.Layer.Context is TrackVM)
                            {
                                switch (TestForMatchingGroup(dataContainer))
                                {
                                    case TimelineEffectPropertyDataContainer.GroupMatch.None:
                                        // Do nothing. We don't yet know which track the user will be dropping this item on.
                                        break;

                                    case TimelineEffectPropertyDataContainer.GroupMatch.Valid:
                                        // A valid group match is shown with the DragDropValid
                                        // state.
                                        args.Item.ItemState = TimelineEffectItem.TimelineItemState.DragDropValid;
                                        break;

                                    case TimelineEffectPropertyDataContainer.GroupMatch.Adaptable:
                                        args.Item.ItemState = TimelineEffectItem.TimelineItemState.DragDropAdaptable;
                                        break;

                                    case TimelineEffectPropertyDataContainer.GroupMatch.Invalid:
                                        args.Item.ItemState = TimelineEffectItem.TimelineItemState.DragDropError;
                                        break;
                                }
                            }
                            else
                            {
                                args.Item.ItemState = TimelineEffectItem.TimelineItemState.DragDropValid;
                            }
                        }

                        TimelineSceneDataContainer sceneContainer = args.DragData as TimelineSceneDataContainer;

                        if (sceneContainer != null)
                        {
                            // Scenes have no adaptable case: they either target exactly this
                            // track's group or are an error.
                            args.Item.ItemState = TestForMatchingScene(sceneContainer) ? TimelineEffectItem.TimelineItemState.DragDropValid : TimelineEffectItem.TimelineItemState.DragDropError;
                        }

                        break;
                    }
            }
        }

        #endregion Event Handlers

        #region Static

        /// <summary>
        /// Map a group to an effect content class.
        /// </summary>
        private static ContentClass SelectContentClass(LayoutGroup group)
        {
            // Only 2D and 3D channel groups with an RGB or intensity fader class map to a class;
            // anything else returns null.
            if (group.ChannelGroup.Type == ChannelGroup2DSpec.Type2D)
            {
                switch (group.FunctionClass)
                {
                    case var cls when cls == RenbevelCore.Rendering.Faders.RgbFaderFuncSpec.Class:
                        {
                            return ColorEffectContentClasses.TransformEffect2D;
                        }
                    case var cls when cls == RenbevelCore.Rendering.Faders.IntensityFaderFuncSpec.Class:
                        {
                            return IntensityEffectContentClasses.TransformEffect2D;
                        }
                    default:
                        break;
                }
            }

            if (group.ChannelGroup.Type == ChannelGroup3DSpec.Type3D)
            {
                switch (group.FunctionClass)
                {
                    case var cls when cls == RenbevelCore.Rendering.Faders.RgbFaderFuncSpec.Class:
                        {
                            return ColorEffectContentClasses.TransformEffect3D;
                        }
                    case var cls when cls == RenbevelCore.Rendering.Faders.IntensityFaderFuncSpec.Class:
                        {
                            return IntensityEffectContentClasses.TransformEffect3D;
                        }
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if the track group is allowed to hold the item being dragged by the user.
        /// Note that the track group that we find first via the targetFunctionClass match isn't always the track that will contain the effect.
        /// E.g. user drags HSVRenderEffect3D over HSVColorTransform track but the item gets dropped on HSVColorTransform3D since
        /// it's "matchingTargetGroup" which is set during the drag / drop operation.
        /// </summary>
        private TimelineEffectPropertyDataContainer.GroupMatch TestForMatchingGroup(
            TimelineEffectPropertyDataContainer dataContainer)
        {
            // The first computed result is cached on the container, so later validate events over
            // other tracks reuse it.
            if (dataContainer.IsMatchingGroup != TimelineEffectPropertyDataContainer.GroupMatch.None)
            {
                return dataContainer.IsMatchingGroup;
            }

            // Callers reach this only when the layer context is a TrackVM, so the cast holds.
            TrackVM track = (TrackVM)dataContainer.Layer.Context;

            if (dataContainer.Effect != null)
            {
                ContentClass targetFunctionClass = null;

                if (track.Group != null)
                {
                    targetFunctionClass = SelectContentClass(track.Group);
                }

                // A layered effect on the track overrides the class found from the track group.
                if (track.Effect != null)
                {
                    ContentClass targetEffectClass = track.Effect.Type.ContentClass;


                    if (targetEffectClass.IsKindOf(LayeredEffect.Class))
                    {
                        if (track.IsBackgroundTrack)
                        {
                            // A background track takes its target class from the Background
                            // object-ref property's declared content class.
                            targetFunctionClass = ((ObjectRefPropertyType)track.Effect.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Description.Type).ContentClass;
                        }
                        else
                        {
                            targetFunctionClass = SelectContentClass(targetEffectClass);
                        }
                    }
                }

                if (targetFunctionClass != null)
                {
                    // An exact dimensional match wins over an adaptable slice match, which wins
                    // over invalid.
                    if (TestMatchingDimension(dataContainer.Effect.Type.ContentClass, targetFunctionClass))
                    {
                        dataContainer.IsMatchingGroup = TimelineEffectPropertyDataContainer.GroupMatch.Valid;
                    }
                    else if (TestMatchingDimensionUsingSliceTransform(dataContainer.Effect.Type.ContentClass, targetFunctionClass))
                    {
                        dataContainer.IsMatchingGroup = TimelineEffectPropertyDataContainer.GroupMatch.Adaptable;
                    }
                    else
                    {
                        dataContainer.IsMatchingGroup = TimelineEffectPropertyDataContainer.GroupMatch.Invalid;
                    }

                    return dataContainer.IsMatchingGroup;
                }
            }

            // With no effect or no target class, Invalid is cached but None is returned, so this
            // call shows no state and later calls report Invalid.
            dataContainer.IsMatchingGroup = TimelineEffectPropertyDataContainer.GroupMatch.Invalid;
            return TimelineEffectPropertyDataContainer.GroupMatch.None;
        }

        /// <summary>
        /// Test if a scene target group is a match for the track group
        /// </summary>
        private bool TestForMatchingScene(TimelineSceneDataContainer sceneContainer)
        {
            TrackVM track = sceneContainer.Layer.Context as TrackVM;

            // Matches by reference equality of the scene's target group with the track group; a
            // missing track, group or scene never matches.
            if (track?.Group != null && sceneContainer.Scene != null && sceneContainer.Scene.TargetGroup == track.Group)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Test if the source and target are from the same dimensional family. E.g. both 2D, both 3D, etc.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        private static bool TestMatchingDimension(ContentClass source, ContentClass target)
        {
            // Render effects pair with transform targets of the same family and dimension; e.g. a
            // 2D colour render effect fits a 2D colour transform but not a 2D intensity one.
            if (source.IsKindOf(target))
            {
                return true;
            }
            if (source.IsKindOf(ColorEffectContentClasses.RenderEffect1D) && target.IsKindOf(ColorEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            if (source.IsKindOf(ColorEffectContentClasses.RenderEffect2D) && target.IsKindOf(ColorEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            if (source.IsKindOf(ColorEffectContentClasses.RenderEffect3D) && target.IsKindOf(ColorEffectContentClasses.TransformEffect3D))
            {
                return true;
            }
            if (source.IsKindOf(IntensityEffectContentClasses.RenderEffect1D) && target.IsKindOf(IntensityEffectContentClasses.TransformEffect1D))
            {
                return true;
            }
            if (source.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) && target.IsKindOf(IntensityEffectContentClasses.TransformEffect2D))
            {
                return true;
            }
            if (source.IsKindOf(IntensityEffectContentClasses.RenderEffect3D) && target.IsKindOf(IntensityEffectContentClasses.TransformEffect3D))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Test if a 3D effect (points) can be converted to a slice into a 2D group
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        private bool TestMatchingDimensionUsingSliceTransform(ContentClass source, ContentClass target)
        {
            // Only downward slicing is adaptable: 3D fits 2D or 1D, 2D fits 1D. Colour and
            // intensity are not separated here, so a 3D colour effect fits a 1D intensity target.
            if (source.IsKindOf(ColorEffectContentClasses.RenderEffect3D) || source.IsKindOf(IntensityEffectContentClasses.RenderEffect3D))
            {
                if (target.IsKindOf(ColorEffectContentClasses.TransformEffect2D) ||
                    target.IsKindOf(ColorEffectContentClasses.TransformEffect1D) ||
                    target.IsKindOf(ColorEffectContentClasses.RenderEffect2D) ||
                    target.IsKindOf(ColorEffectContentClasses.RenderEffect1D) ||
                    target.IsKindOf(IntensityEffectContentClasses.TransformEffect2D) ||
                    target.IsKindOf(IntensityEffectContentClasses.TransformEffect1D) ||
                    target.IsKindOf(IntensityEffectContentClasses.RenderEffect2D) ||
                    target.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
                {
                    return true;
                }
            }

            if (source.IsKindOf(ColorEffectContentClasses.RenderEffect2D) || source.IsKindOf(IntensityEffectContentClasses.RenderEffect2D))
            {
                if (target.IsKindOf(ColorEffectContentClasses.TransformEffect1D) ||
                    target.IsKindOf(ColorEffectContentClasses.RenderEffect1D) ||
                    target.IsKindOf(IntensityEffectContentClasses.TransformEffect1D) ||
                    target.IsKindOf(IntensityEffectContentClasses.RenderEffect1D))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Maps a layered effect class to the transform class of the same family and dimension, or
        /// null if none applies.
        /// </summary>
        private static ContentClass SelectContentClass(ContentClass effectClass)
        {
            if (effectClass.IsKindOf(LayeredColorEffect.Class1D))
            {
                return ColorEffectContentClasses.TransformEffect1D;
            }
            if (effectClass.IsKindOf(LayeredColorEffect.Class2D))
            {
                return ColorEffectContentClasses.TransformEffect2D;
            }
            if (effectClass.IsKindOf(LayeredColorEffect.Class3D))
            {
                return ColorEffectContentClasses.TransformEffect3D;
            }
            if (effectClass.IsKindOf(LayeredIntensityEffect.Class1D))
            {
                return IntensityEffectContentClasses.TransformEffect1D;
            }
            if (effectClass.IsKindOf(LayeredIntensityEffect.Class2D))
            {
                return IntensityEffectContentClasses.TransformEffect2D;
            }
            if (effectClass.IsKindOf(LayeredIntensityEffect.Class3D))
            {
                return IntensityEffectContentClasses.TransformEffect3D;
            }

            return null;
        }

        #endregion Static
    }
}
