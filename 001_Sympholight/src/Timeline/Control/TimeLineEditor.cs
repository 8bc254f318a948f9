/*
 * Connects the timeline editing view to the design-time content model. It builds view-model items
 * for dragged effects, scenes, media and live video, places pasted items on tracks, switches which
 * sequence is being edited, and keeps the layout tracks in step with added and removed layouts and
 * groups. The constructor creates the helper managers and subscribes to content, render and layout
 * events. Shared state ties the methods together: CurrentSequence, CurrentSequenceLayout, the
 * reachable-object set, a list of temporary objects to release, and a flag that suppresses change
 * handling while the editor mutates content itself. Selection changes reach the property inspector
 * through a shared delayed call and the WPF dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Autofac;
using Torverex.Base;
using Torverex.Base.Utils;
using Torverex.Content;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.Scenes;
using Torverex.Content.Model.Sequencer;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.MelleVio;
using Torverex.VideoInput.Contracts.Providers;
using Sympholight.Commands;
using Sympholight.Commands.Scenes;
using Sympholight.Commands.Timeline;
using Sympholight.ContentTab.Thumbnails;
using Sympholight.EffectTemplateLibrary.DataModel;
using Sympholight.Editor;
using Sympholight.Properties;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using log4net;
using SympholightCore.Arrangement;

namespace Sympholight.Timeline.Control
{
    public partial class TimeLineEditor
    {
        /// <summary>
        /// Delay handed to the shared delayed call on every selection update before the property
        /// inspector refresh runs.
        /// </summary>
        private const int PropertyInspectorUpdateDelay = 100;

        /// <summary>
        /// Static, so every editor instance shares it. The constructor seeds it from the control's
        /// actual width and SetSliderOffset later overwrites it with the zoom's time units per
        /// pixel.
        /// </summary>
        internal static double m_observer_TimeUnitsPerPixel;
        /// <summary>
        /// Static, so selection updates from every editor instance go through the same delayed
        /// call.
        /// </summary>
        private static readonly DelayedActionCall s_propertyInspectorUpdateCall = new DelayedActionCall();
        /// <summary>
        /// Receives either the single selected object or the whole selection list, as prepared by
        /// UpdateCurrentSelectedItems, and is invoked through the dispatcher at background
        /// priority.
        /// </summary>
        public Action<object> UpdatePropertyInspector;
        private readonly A.SequenceCueManager m_sequenceCueManager;
        private readonly DesignTimeContent m_dtc;
        private readonly A.TimelineManager m_sequenceManager;
        private readonly TimelineControler m_integrityManager;
        private readonly TimelineSolomuteManager m_layoutManager;
        private readonly LayoutModel m_layoutModel;
        private readonly RuntimeContent m_rtc;
        private readonly Sympholight.ContentTab.Scenes.SceneModelManager m_sna;
        private readonly IShowFileManager m_showFileManager;
        private readonly RenderManager m_sr;
        private readonly A.TimelineViewModel m_viewModel;
        private readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Renders and invalidates item thumbnails. It is uninitialized before track layers are
        /// rebuilt and re-rendered after a sequence switch.
        /// </summary>
        private readonly ThumbnailClipper m_observer = new ThumbnailClipper();
        /// <summary>
        /// Saved zoom, offset and layout per sequence id. MakeObjectCurrentTimeline writes the
        /// outgoing sequence's state here, and Clear empties it.
        /// </summary>
        private readonly Dictionary<Guid, TimelineViewState> m_timelineViewStates = new Dictionary<Guid, TimelineViewState>();

        /// <summary>
        /// Position, size and orientation properties of 2D and 3D channel group effect items.
        /// OnContentChanged returns at once for these, before any other check.
        /// </summary>
        private readonly HashSet<ContentObjectPropertyDescriptor> m_tracklessObjectProperties =
            new HashSet<ContentObjectPropertyDescriptor>
            {
                ChannelGroupEffect2DSequenceItem.PropertyPosition,
                ChannelGroupEffect2DSequenceItem.PropertySize,
                ChannelGroupEffect2DSequenceItem.PropertyAngle,
                ChannelGroupEffect3DSequenceItem.PropertyPosition,
                ChannelGroupEffect3DSequenceItem.PropertySize,
                ChannelGroupEffect3DSequenceItem.PropertyPan,
                ChannelGroupEffect3DSequenceItem.PropertyRoll,
                ChannelGroupEffect3DSequenceItem.PropertyTilt
            };

        /// <summary>
        /// View state of the sequence now on screen. It holds live offset and scale values only
        /// after MakeObjectCurrentTimeline copies them in when switching away.
        /// </summary>
        private TimelineViewState m_currentSequenceTempView;
        private bool m_isEventsAdded;
        /// <summary>
        /// While true, OnContentChanged and HandleLayoutNameChange do nothing. It is set around the
        /// editor's own content mutations, and inside OnContentChanged to stop reentrant handling
        /// of changes that the handler itself causes.
        /// </summary>
        private bool m_disableFlagMonitoring;
        /// <summary>
        /// Holds objects[0] when exactly one object is selected, otherwise the list itself. This is
        /// what the property inspector callback receives.
        /// </summary>
        private object m_selectedObject;
        private IList m_selectedObjects;
        /// <summary>
        /// Set whenever the selection is replaced and cleared when the inspector update is
        /// dispatched, so repeated delayed calls with no change do nothing.
        /// </summary>
        private bool m_isSelectionChanged;
        /// <summary>
        /// Temporary content objects created for drag data and paste. They are released, and the
        /// list reset to null, by CleanUpTempItems, which UpdateReachableObjects also calls.
        /// Entries may be null, for example a missing fade configuration.
        /// </summary>
        private List<Torverex.Content.Model.DesignTimeContentObject> m_disposables;
        /// <summary>
        /// Objects reachable from CurrentSequence. OnContentChanged reacts only to changes on
        /// these, and GetPreviousItemEnd uses the set to decide whether an effect belongs to the
        /// current sequence. It is null until UpdateReachableObjects first runs.
        /// </summary>
        private HashSet<Torverex.Content.Model.DesignTimeContentObject> m_reachableObjects;
        private Torverex.Content.Model.DesignTimeContentObject m_currentSequence;
        private TimelineLayoutItem m_currentSequenceLayout;
        /// <summary>
        /// Default fade length and enabled flag, kept separately for media (image and video) and
        /// for all other effects. CreateTrackLayerEffectItem applies them to new fade
        /// configurations.
        /// </summary>
        private long m_defaultFadeTimesForEffects;
        private long m_defaultFadeTimesForMedia;
        private bool m_defaultFadingEnabledForEffects;
        private bool m_defaultFadingEnabledForMedia;
        private readonly Editor.LayoutEditor m_layoutEditor;
        private readonly A.TimelineLayoutMap m_layoutMap;
        private TimeLinePersistence m_model;
        private readonly Sympholight.Commands.CommandManager.FocusDelegate m_focusDelegate;
        private readonly TimelineCollisionPreventer m_trackEditor;
        private readonly CommandRecorder m_undoRedoManager;
        private IList<MenuItem> m_createTrackForGroupMenuItems;

        /// <summary>
        /// Stores the collaborators and creates the cue, integrity, timeline and solo/mute
        /// managers, each bound to this editor and the view. It then subscribes to layout changes
        /// and attaches all content and render handlers at once, so events can arrive before the
        /// caller returns. Cleanup undoes the layout-list and content subscriptions.
        /// </summary>
        internal TimeLineEditor(
            A.TimelineViewModel viewModel,
            Editor.LayoutEditor layoutEditor,
            Sympholight.ContentTab.Scenes.SceneModelManager model,
            ICommandManager commandManager,
            Sympholight.Commands.CommandManager.FocusDelegate focus,
            LayoutModel arrangement,
            DesignTimeContent dtc,
            RuntimeContent rtc,
            RenderManager sr,
            IShowFileManager showFileManager,
            int actualWidth,
            bool isThumbnailsActive)
        {
            m_viewModel = viewModel;
            m_layoutModel = arrangement;
            m_layoutEditor = layoutEditor;
            m_sna = model;
            m_showFileManager = showFileManager;
            m_undoRedoManager = new CommandRecorder (commandManager);
            m_focusDelegate = focus;
            m_dtc = dtc;
            m_rtc = rtc;
            m_sr = sr;
            // The width in pixels serves as the initial time-units-per-pixel value until
            // SetSliderOffset supplies the real zoom factor.
            TimeLineEditor.m_observer_TimeUnitsPerPixel = actualWidth;

            m_layoutMap = new A.TimelineLayoutMap();
            m_sequenceCueManager = new A.SequenceCueManager(this, m_viewModel.TimelineView, rtc);
            m_integrityManager = new TimelineControler(this, m_viewModel.TimelineView, rtc);
            m_sequenceManager = new A.TimelineManager(this, viewModel, dtc, rtc);
            m_layoutManager = new TimelineSolomuteManager(this, m_viewModel.TimelineView);

            m_observer.Initialize(isThumbnailsActive, m_sr, viewModel.TimelineView);

            LayoutEditor.CurrentLayoutChanged += OnCurrentLayoutChanged;


            ((INotifyCollectionChanged) m_layoutModel.Layouts).CollectionChanged += OnLayoutListChanged;
            AddEventHandlersToSequencerViewModel();
            m_trackEditor = new TimelineCollisionPreventer(this);
        }

        /// <summary>
        /// Backed by the application settings. The setter rebuilds the track layers only when the
        /// value actually changes, so assigning the same value costs nothing.
        /// </summary>
        public bool HideTracksForOtherLayouts
        {
            get => Settings.Default.Timeline_HideForeignTracks;
            set
            {
                if (value != Settings.Default.Timeline_HideForeignTracks)
                {
                    Settings.Default.Timeline_HideForeignTracks = value;
                    ApplyTrackVisibility();
                }
            }
        }

        /// <summary>
        /// Returns the layout currently selected in the layout editor, not the m_layoutModel field
        /// that holds the whole layout collection.
        /// </summary>
        internal Layout LayoutModel => LayoutEditor.CurrentLayout;

        internal Torverex.Content.Model.DesignTimeContentObject CurrentSequence
        {
            get => m_currentSequence;
            private set => m_currentSequence = value;
        }

        internal TimelineLayoutItem CurrentSequenceLayout
        {
            get => m_currentSequenceLayout;
            private set => m_currentSequenceLayout = value;
        }

        internal long DefaultFadeTimesForEffects
        {
            get => m_defaultFadeTimesForEffects;
            set => m_defaultFadeTimesForEffects = value;
        }

        internal long DefaultFadeTimesForMedia
        {
            get => m_defaultFadeTimesForMedia;
            set => m_defaultFadeTimesForMedia = value;
        }

        internal bool DefaultFadingEnabledForEffects
        {
            get => m_defaultFadingEnabledForEffects;
            set => m_defaultFadingEnabledForEffects = value;
        }

        internal bool DefaultFadingEnabledForMedia
        {
            get => m_defaultFadingEnabledForMedia;
            set => m_defaultFadingEnabledForMedia = value;
        }

        internal Editor.LayoutEditor LayoutEditor => m_layoutEditor;
        internal A.TimelineLayoutMap LayoutMap => m_layoutMap;

        internal TimeLinePersistence Model
        {
            get => m_model;
            set => m_model = value;
        }

        internal Sympholight.ContentTab.Scenes.SceneModelManager SympholightModel => m_sna;

        internal Sympholight.Commands.CommandManager.FocusDelegate SetFocus => m_focusDelegate;

        internal TimelineCollisionPreventer TrackEditor => m_trackEditor;

        internal CommandRecorder UndoRedoManager => m_undoRedoManager;

        private IList<MenuItem> CreateTrackForGroupMenuItems
        {
            get => m_createTrackForGroupMenuItems;
            set => m_createTrackForGroupMenuItems = value;
        }

        /// <summary>
        /// Passes the set of active items to the thumbnail renderer so it can update which items
        /// use gradient thumbnails.
        /// </summary>
        public void ActivateThumbnails(HashSet<ItemVM> activeItems)
        {
            m_observer.UpdateGradientUsage(activeItems);
        }

        /// <summary>
        /// Creates an animation track for the item's content and attaches it to the item.
        /// </summary>
        public void AddAnimationToItem(DesignTimeContentObject animation, TimelineLayoutItem item)
        {
            var animationLayoutTrack = LayoutMap.CreateAnimationTrack(animation, item.Content);
            item.AddAnimationTrack(animationLayoutTrack);
        }

        /// <summary>
        /// Detaches the handlers added by AddEventHandlersToSequencerViewModel, the layout-list
        /// handler, and each layout's group-list handler.
        /// </summary>
        public void Cleanup()
        {
            RemoveEventHandlersFromSequencerViewModel();
            ((INotifyCollectionChanged) m_layoutModel.Layouts).CollectionChanged -= OnLayoutListChanged;
            foreach (var layout in m_layoutModel.Layouts)
            {
                layout.LayoutGroupsListChanged -= LayoutOnLayoutGroupsListChanged;
            }
        }

        /// <summary>
        /// Resets the view, forgets the saved per-sequence view states, clears the global trigger
        /// collection, and commits the pending undo transaction.
        /// </summary>
        public void Clear()
        {
            m_viewModel.TimelineView.Reset();
            m_timelineViewStates.Clear();
            TimelineTriggerCollection.Instance.Clear();            
            UndoRedoManager.CommitTransaction();
        }

        /// <summary>
        /// Builds drag data from an effect template. The factory receives every registered content
        /// type and returns the effect together with its layout item. Built-in templates get the
        /// default effect fade length on both fades, while custom templates keep their own fades.
        /// The item's content, fades and animation contents are recorded as temporaries so they are
        /// released if the drag is not completed. When the factory yields no item, a warning is
        /// logged and null is returned.
        /// </summary>
        public TimelineEffectPropertyDataContainer CreateDragData(EffectTemplate effectTemplate, bool isCustomTemplate)
        {
            var effectTemplateName = effectTemplate.TemplateData.Name;
            var effectTypesArray = new List<ContentObjectType>();
            foreach (var contentObjectType in m_rtc.RegisteredTypes)
            {
                effectTypesArray.Add(contentObjectType);
            }

            var templateFactory = new EffectTemplateFactory(m_showFileManager);
            var effect = templateFactory.CreateContentObjectSpecFromTemplate(effectTemplate, m_dtc, effectTypesArray, this, out var item);
            if (item != null && !isCustomTemplate)
            {
                var defaultFadeLength = DefaultFadeTimesForEffects;
                item.FadeInConfig?.SetPropertyValue(FadeConfiguration.PropertyLength, defaultFadeLength);
                item.FadeOutConfig?.SetPropertyValue(FadeConfiguration.PropertyLength, defaultFadeLength);
            }

            // The display name is taken from the template name, whichever fade path was taken.
            effect.SetPropertyValue(BaseContentClass.PropertyDisplayName, effectTemplateName);

            if (item != null)
            {
                // The list is created lazily because CleanUpTempItems sets it back to null after
                // each release.
                if (m_disposables == null)
                {
                    m_disposables = new List<DesignTimeContentObject>();
                }

                m_disposables.Add(item.Content);
                m_disposables.Add(item.FadeInConfig);
                m_disposables.Add(item.FadeOutConfig);
                foreach (var animationTrack in item.AnimationTracks)
                {
                    m_disposables.Add(animationTrack.Content);
                }

                var viewModel = new TrackLayerCreator(m_viewModel, item, m_observer).CreateTimelineEffectItem(item);
                return new TimelineEffectPropertyDataContainer(effect, viewModel);
            }

            m_logger.Warn("Could not create data container for item from template");
            return null;
        }

        /// <summary>
        /// Clones the scene into the design-time content and wraps the clone in a new effect of the
        /// scene's own effect type, created in the clone's owner. The effect gets the scene's name
        /// and the default duration.
        /// </summary>
        public TimelineSceneDataContainer CreateDragData(Scene scene)
        {
            var sceneClone = scene.GetCloneForEdit(m_dtc);
            var effect = sceneClone.Owner.CreateObject(scene.SceneEffectType);
            effect.FindPropertyByIdentifier(SceneEffect.PropertyNameScene).Value = sceneClone;

            effect.SetPropertyValue(BaseContentClass.PropertyDisplayName, scene.Name);

            var viewModel = CreateTrackLayerEffectItem(effect, Constants.DefaultDuration);
            return new TimelineSceneDataContainer(scene, viewModel);
        }

        /// <summary>
        /// Builds drag data for a library video or image. A video's length is its Duration
        /// multiplied by the timeline millisecond constant; Convert.ToInt64 rounds to the nearest
        /// integer, with halves going to the even value. An image gets the default duration. Both
        /// take the gamma presets from the settings. Null is returned for any other category, or
        /// when the item does not implement the interface that matches its category.
        /// </summary>
        public TimelineEffectPropertyDataContainer CreateDragData(IMediaLibraryItemInternal mediaItem)
        {
            if (mediaItem.Category == MediaFileType.Video)
            {
                if (mediaItem is IMediaLibraryVideoItemInternal videoItem)
                {
                    var duration = Convert.ToInt64(videoItem.Duration*Constants.TimelineMillisecondLength);
                    var effect = m_dtc.CreateObject(MediaVideoEffect.Type);
                    effect.SetPropertyValue(MediaVideoEffect.PropertyVideo, videoItem);
                    effect.SetPropertyValue(MediaVideoEffect.PropertyGammaRed, Settings.Default.GammaPresetRed);
                    effect.SetPropertyValue(MediaVideoEffect.PropertyGammaGreen, Settings.Default.GammaPresetGreen);
                    effect.SetPropertyValue(MediaVideoEffect.PropertyGammaBlue, Settings.Default.GammaPresetBlue);

                    effect.SetPropertyValue(MediaVideoEffect.PropertyFps, videoItem.Framerate);

                    effect.SetPropertyValue(BaseContentClass.PropertyDisplayName, videoItem.DisplayName);

                    var viewModel2 = CreateTrackLayerEffectItem(effect, duration);
                    return new TimelineEffectPropertyDataContainer(effect, viewModel2);
                }
            }


            if (mediaItem.Category == MediaFileType.Image)
            {
                if (mediaItem is IMediaLibraryImageItemInternal imageItem)
                {
                    var effect = m_dtc.CreateObject(MediaImageEffect.Type);
                    effect.SetPropertyValue(MediaImageEffect.PropertyImage, imageItem);
                    effect.SetPropertyValue(MediaImageEffect.PropertyGammaRed, Settings.Default.GammaPresetRed);
                    effect.SetPropertyValue(MediaImageEffect.PropertyGammaGreen, Settings.Default.GammaPresetGreen);
                    effect.SetPropertyValue(MediaImageEffect.PropertyGammaBlue, Settings.Default.GammaPresetBlue);

                    effect.SetPropertyValue(BaseContentClass.PropertyDisplayName, imageItem.DisplayName);

                    var viewModel3 = CreateTrackLayerEffectItem(effect, Constants.DefaultDuration);
                    return new TimelineEffectPropertyDataContainer(effect, viewModel3);
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a live video stream effect. Its source is the first video source registered in
        /// the show, or null if there is none. The display name comes from Item2 of the description
        /// tuple, and the duration is the default.
        /// </summary>
        public TimelineEffectPropertyDataContainer CreateLiveVideoStreamEffectDragData(Tuple<string, string> videoSourceDesc)
        {
            var effect = m_dtc.CreateObject(MediaLiveVideoStreamEffect.Type);

            var defaultDevice = IoC.MainLifetimeScope.Resolve<IVideoSourcesInShowProvider>().GetVideoSourcesInShow().FirstOrDefault();
            effect.SetPropertyValue(MediaLiveVideoStreamEffect.PropertyVideoSource, defaultDevice);
            effect.SetPropertyValue(BaseContentClass.PropertyDisplayName, videoSourceDesc.Item2);

            effect.SetPropertyValue(MediaLiveVideoStreamEffect.PropertyGammaRed, Settings.Default.GammaPresetRed);
            effect.SetPropertyValue(MediaLiveVideoStreamEffect.PropertyGammaGreen, Settings.Default.GammaPresetGreen);
            effect.SetPropertyValue(MediaLiveVideoStreamEffect.PropertyGammaBlue, Settings.Default.GammaPresetBlue);

            var viewModel2 = CreateTrackLayerEffectItem(effect, Constants.DefaultDuration);
            return new TimelineEffectPropertyDataContainer(effect, viewModel2);
        }

        /// <summary>
        /// Creates an effect of the given type with default duration and fade settings.
        /// </summary>
        public TimelineEffectPropertyDataContainer CreateDragData(ContentObjectType effectType)
        {
            var effect = m_dtc.CreateObject(effectType);
            var viewModel = CreateTrackLayerEffectItem(effect, Constants.DefaultDuration);
            return new TimelineEffectPropertyDataContainer(effect, viewModel);
        }

        /// <summary>
        /// Places a new layout item at the default start. Layered effects get child tracks built
        /// from the effect's own layers; every other effect gets the default children.
        /// </summary>
        public TimelineLayoutItem CreateLayoutItem(Torverex.Content.Model.DesignTimeContentObject effect, long length)
        {
            var item = m_layoutMap.CreateItem(effect, Constants.DefaultStartPosition, length);

            if (effect.Type.ContentClass.IsKindOf(LayeredEffect.Class))
            {
                new ChildrenCreator(this).Execute(item, effect);
            }
            else
            {
                new ChildrenCreator(this).Execute(item);
            }

            return item;
        }

        /// <summary>
        /// Copies the item with its children and registers the copy in the layout map. Fade
        /// configurations the copy did not receive are looked up in the clone mapping, and a miss
        /// leaves them null. External references are validated once the fades are in place.
        /// </summary>
        public TimelineLayoutItem GetClone(TimelineLayoutItem layoutItem, Dictionary<Torverex.Content.Model.DesignTimeContentObject, Torverex.Content.Model.DesignTimeContentObject> mapping)
        {
            var cloneItem = LayoutMap.CopyAndRegisterItem(layoutItem, mapping, Constants.WithChildren);
            if (layoutItem.FadeInConfig != null && cloneItem.FadeInConfig == null)
            {
                mapping.TryGetValue(layoutItem.FadeInConfig, out var clonedItem);
                cloneItem.FadeInConfig = clonedItem;
            }

            if (layoutItem.FadeOutConfig != null && cloneItem.FadeOutConfig == null)
            {
                mapping.TryGetValue(layoutItem.FadeOutConfig, out var clonedItem);
                cloneItem.FadeOutConfig = clonedItem;
            }

            cloneItem.ValidateExternalReferences();
            return cloneItem;
        }

        /// <summary>
        /// Returns the end of the item just before this effect's item on the same track, scaled by
        /// 1000. It returns 0 when the item is first or not found, and the default start when the
        /// effect is not reachable from the current sequence. This needs a prior
        /// UpdateReachableObjects call and a current layout.
        /// </summary>
        public long GetPreviousItemEnd(Torverex.Content.Model.DesignTimeContentObject effect)
        {
            if (m_reachableObjects.Contains(effect))
            {
                return GetLastItemEnd(CurrentSequenceLayout.FindInLayout(effect) as TimelineLayoutItem);
            }

            return Constants.DefaultStartPosition;
        }

        /// <summary>
        /// Returns the last selected item's content only when it is a channel group effect sequence
        /// item, otherwise null.
        /// </summary>
        public Torverex.Content.Model.DesignTimeContentObject GetSelectedSequenceItem()
        {
            var item = (Sympholight.Timeline.View.TimelineSelection.Instance.LastSelectedItem as ItemVM)?.Content;
            if (item != null && item.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class))
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// Pastes an item onto the selected sub-layer, or else the selected layer. The start
        /// position comes from the mouse when requested and free. Otherwise it comes from the
        /// playhead of a paused sub-sequence, and then from the latest end among the layer's items.
        /// The paste returns true when the item was added through an undoable command, and also
        /// when it was refused for exceeding the maximum show length. It returns false when no
        /// track is selected or the position is occupied. The item's objects are first recorded as
        /// temporaries.
        /// </summary>
        public bool Paste(
            TimelineLayoutItem layoutItem,
            bool useMousePosition,
            Torverex.Content.Model.DesignTimeContentObject originalCopy,
            Torverex.Content.Model.DesignTimeContentObject originalBlendEffect)
        {
            if (layoutItem != null)
            {
                if (m_disposables == null)
                {
                    m_disposables = new List<Torverex.Content.Model.DesignTimeContentObject>();
                }

                m_disposables.Add(layoutItem.Content);
                m_disposables.Add(layoutItem.FadeInConfig);
                m_disposables.Add(layoutItem.FadeOutConfig);
            }

            // is selected track ok?
            var selectedLayer = m_viewModel.Selection.SubLayer ?? m_viewModel.Selection.Layer;
            if (selectedLayer?.Context != null)
            {
                // if so, add the item to it's rightmost position
                var viewModel = new TrackLayerCreator(m_viewModel, layoutItem, m_observer).CreateTimelineEffectItem(layoutItem);
                var dest = Constants.NoMousePosition;
                if (useMousePosition)
                {
                    var x = Mouse.GetPosition(selectedLayer.ParentTrack).X;
                    // Converts the pointer's x position to timeline units. For example, 150 px at
                    // 10 units per pixel with an offset of 2000 gives 3500. A range already
                    // occupied falls back to InvalidTrackPosition.
                    dest = (long) Math.Round(x*viewModel.TimeUnitsPerPixel) + m_viewModel.Offset;
                    if (!selectedLayer.CanAddItem(dest, dest + viewModel.Length))
                    {
                        dest = Constants.InvalidTrackPosition;
                    }
                }

                // pasting within sub sequence
                if (dest == Constants.InvalidTrackPosition)
                {
                    SequenceImpl sceneSequence = null;
                    if (CurrentSequence != null)
                    {
                        // The runtime instance is fetched without creation and released below
                        // whether or not it was paused.
                        sceneSequence = m_rtc.GetInstance(CurrentSequence.ID, false) as SequenceImpl;
                    }

                    if (sceneSequence != null)
                    {
                        if (sceneSequence.IsActive && sceneSequence.IsPaused)
                        {
                            // Divides the runtime position by 1000, the factor GetLastItemEnd
                            // multiplies by, to get timeline units.
                            dest = sceneSequence.Position/1000;
                        }

                        sceneSequence.Release();
                    }
                }

                if (dest == Constants.InvalidTrackPosition)
                {
                    // Keeps the largest End among the layer's items, so the item goes after the
                    // last one. If every end is below the current dest value, dest is unchanged.
                    for (var i = 0; i < selectedLayer.Items.Count; i++)
                    {
                        var newPosCandidate = selectedLayer.Items[i].End;
                        if (dest < newPosCandidate)
                        {
                            dest = newPosCandidate;
                        }
                    }
                }

                if (dest == Constants.NoMousePosition)
                {
                    dest = Constants.DefaultStartPosition;
                }

                viewModel.Start = dest;

                //length can mean trouble when pasting to a BG track- check for this
                if (viewModel.End > TimeLine.MaxShowLength)
                {
                    m_logger.Info("paste item would exceed maxShowLength");
                    return true;
                }

                // On item layers, an item that would run past the layer is shifted left to end at
                // the layer's length. For example, with a layer length of 10000, an item length of
                // 3000 and a start of 9000, the start becomes 7000.
                if (selectedLayer is ItemLayer && viewModel.End > selectedLayer.Length)
                {
                    viewModel.Start = selectedLayer.Length - viewModel.Length;
                }

                // can item be added here?
                if (selectedLayer.CanAddItem(viewModel.Start, viewModel.End))
                {
                    // The item is added through an undoable command that targets the selected
                    // track's model id. Reachable objects are then recomputed, which also releases
                    // the recorded temporaries.
                    UndoRedoManager.RecordCommand(new CreateItemCommand(viewModel.Context as ItemVM, ((TrackVM) selectedLayer.Context).TrackModel.ID, m_dtc, m_rtc, this, SetFocus, originalCopy, originalBlendEffect));
                    
                    UpdateReachableObjects();
                    return true;
                }

              

                m_logger.Info("trying to add item at invalid position");
            }
            else
            {
                m_logger.Info("no track selected");
            }

            return false;
        }

        /// <summary>
        /// When the target is an item of the current layout, the collision preventer decides the
        /// value actually applied. Otherwise the property's current value, which must be a long, is
        /// returned unchanged.
        /// </summary>
        public long RecordTrackChanges(
            Torverex.Content.Model.DesignTimeContentObject target,
            DesignTimeProperty property,
            long newValue)
        {
            if (CurrentSequenceLayout.FindInLayout(target) is TimelineLayoutItem a)
            {
                return m_trackEditor.Preventer(property, newValue, a);
            }

            return (long) property.Value;
        }

        /// <summary>
        /// Stores a copy of the current sequence's layout in the model under the id of the
        /// sequence's mapped clone. If none of the copied tracks holds any child, the entry is
        /// removed and null is returned. Null is also returned when the sequence is not in the
        /// mapping or the copy fails.
        /// </summary>
        public TimelineLayoutItem Save(Dictionary<Torverex.Content.Model.DesignTimeContentObject, Torverex.Content.Model.DesignTimeContentObject> mapping)
        {
            if (mapping.TryGetValue(CurrentSequence, out var key))
            {
                // remember current layout

                var clone = m_layoutMap.CopyItem(CurrentSequenceLayout, mapping);

                if (clone != null)
                {
                    var hasSequences = false;
                    foreach (TimelineLayoutObject c in clone.Children)
                    {
                        if (c.Children.Count > 0)
                        {
                            hasSequences = true;
                            break;
                        }
                    }

                    if (!hasSequences)
                    {
                        Model.LayoutDict.Remove(key.ID);
                        return null;
                    }

                    Model.LayoutDict[key.ID] = clone;
                    return clone;
                }
            }

            return null;
        }

        /// <summary>
        /// Selects the view model of the item showing this content. If no such item exists, null is
        /// passed to SelectItem.
        /// </summary>
        public void SelectEffectItem(Torverex.Content.Model.DesignTimeContentObject sequenceItem)
        {
            if (CurrentSequenceLayout != null)
            {
                var item = CurrentSequenceLayout.FindInLayout(sequenceItem) as TimelineLayoutItem;
                SetEffectItemSelectionState(item?.ItemViewModel);
            }
        }

        public void ToggleThumbnails(bool isEnabled, HashSet<ItemVM> activeItems)
        {
            m_observer.SetGradientUsage(isEnabled, activeItems);
        }

        /// <summary>
        /// Builds one menu entry per group across all layouts, each running CreateTrackForGroup
        /// with the group as parameter. The layout name is appended only when several layouts
        /// exist, giving headers such as "Front  [Stage]". The method returns without change while
        /// there is no current sequence layout or current layout.
        /// </summary>
        public void UpdateCreateTrackForGroupMenu()
        {
            if (CurrentSequenceLayout == null || LayoutEditor?.CurrentLayout == null)
            {
                return;
            }

            CreateTrackForGroupMenuItems = new List<MenuItem>();

            var isMulti = LayoutEditor.LayoutModel.Layouts.Count > 1;

            foreach (var layout in LayoutEditor.LayoutModel.Layouts)
            {
                foreach (var group in layout.Groups)
                {
                    var menuItem = new MenuItem
                                   {
                                       Command = TimelineCommands.CreateTrackForGroup,
                                       CommandParameter = group,
                                       CommandTarget = m_viewModel.TimelineView,
                                       Header = isMulti ? (group.Name + "  [" + layout.Name + "]") : group.Name
                                   };
                    CreateTrackForGroupMenuItems.Add(menuItem);
                }
            }

            m_viewModel.CreateTrackForGroupMenuItems = CreateTrackForGroupMenuItems;
        }

        /// <summary>
        /// Idempotent through m_isEventsAdded, so repeated calls do not subscribe twice.
        /// RemoveEventHandlersFromSequencerViewModel reverses the same steps.
        /// </summary>
        internal void AddEventHandlersToSequencerViewModel()
        {
            if (!m_isEventsAdded)
            {
                m_sequenceCueManager.Attach();
                m_layoutManager.Initialize();
                m_integrityManager.Connect();
                m_sequenceManager.Subscribe();
                m_dtc.PropertyChanged += OnContentChanged;
                m_sr.EffectChanged += EffectChanged;
                m_isEventsAdded = true;
            }
        }

        /// <summary>
        /// Inserts a layout item into a track and updates the content model to match. Sequence
        /// items rebuild the sequence's item list. On a background track, the dropped content
        /// becomes the layered effect's background, and the layout item is switched to show the
        /// layered effect itself, with the reference counts moved accordingly. Otherwise the
        /// layered effect's layer list is recomputed. The view then scrolls the item into sight and
        /// selects it. Change monitoring stays off for the whole update.
        /// </summary>
        internal void AddGroupToTimeline(TimelineLayoutItem layoutItem, TimelineLayoutTrack trackItem)
        {
            if (layoutItem?.Content == null)
            {
                return;
            }

            DisableModifiedFlagMonitoring();
            layoutItem.ValidateExternalReferences();
            trackItem.AddChild(layoutItem);
            LayoutMap.RegisterRecursive(trackItem);
            new TrackLayerCreator(m_viewModel, CurrentSequenceLayout, m_observer).CreateTrackLayers(HideTracksForOtherLayouts, LayoutModel);

            if (layoutItem.Content.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class))
            {
                UpdateSequenceItems(CurrentSequenceLayout);
            }
            else if (trackItem.TrackVm.IsBackgroundTrack)
            {
                //Handle drag and drop of group effect into the ImageTrack
                trackItem.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Value = layoutItem.Content;
                layoutItem.Content.Release();

                layoutItem.ValidateExternalReferences();
                layoutItem.Content = trackItem.Content;
                layoutItem.Content.AddReference();

                var itemViewModel = layoutItem.ItemViewModel;
                var effectItem = itemViewModel?.EffectItem;

                if (effectItem != null) m_observer.InvalidateThumbnails(itemViewModel);
            }
            else
            {
                UpdateLayeredEffectChildren(trackItem);
            }

            layoutItem.ValidateExternalReferences();

            // make sure track is visible if anywhere out of view
            var leftEdge = m_viewModel.TimelineView.Offset;
            var rightEdge = m_viewModel.TimelineView.RightEdge;
            if (layoutItem.Start < leftEdge)
            {
                m_viewModel.TimelineView.Offset = layoutItem.Start;
            }
            else if (layoutItem.Start + layoutItem.Length > rightEdge)
            {
                // Scrolls so the item's end meets the right edge. For example, with an offset of
                // 1000, a right edge of 5000 and an item from 4500 to 5500, the offset becomes
                // 1500.
                m_viewModel.TimelineView.Offset = layoutItem.Start + layoutItem.Length - rightEdge + leftEdge;
            }

            // Switch focus to selected item in current time line
            SetEffectItemSelectionState(layoutItem.ItemViewModel);
            UpdateCurrentSelectedItems(true);
            EnableModifiedFlagMonitoring();
        }

        /// <summary>
        /// Registers the object as a trigger in the global collection and redraws cue sections and
        /// markers.
        /// </summary>
        internal void AddObjectCue(Torverex.Content.Model.DesignTimeContentObject targetItem)
        {
            TimelineTriggerCollection.Instance.AddTrigger(targetItem);
            m_sequenceCueManager.RedrawSectionsAndMarkers();
        }

        /// <summary>
        /// Releases every recorded temporary object, skipping nulls, and lets the design-time
        /// content clean up. The list is then reset so the next drag starts a fresh one.
        /// </summary>
        internal void CleanUpTempItems()
        {
            if (m_disposables != null)
            {
                foreach (var item in m_disposables)
                {
                    item?.Release();
                }

                m_dtc.Cleanup();
                m_disposables = null;
            }
        }

        internal void RemoveEventHandlersFromSequencerViewModel()
        {
            if (m_isEventsAdded)
            {
                m_sequenceCueManager.Detach();
                m_layoutManager.Dispose();
                m_integrityManager.Disconnect();
                m_sequenceManager.Unsubscribe();
                m_dtc.PropertyChanged -= OnContentChanged;
                m_sr.EffectChanged -= EffectChanged;
                m_isEventsAdded = false;
            }
        }

        /// <summary>
        /// Records an undoable removal for each scene whose target group id is in the changed list,
        /// and returns whether any scene was removed.
        /// </summary>
        internal bool CleanUpModifiedObjects(IList<Guid> changedGroups)
        {
            var removedScene = false;
            var scenes = m_sna.Model.Scenes;
            foreach (var scene in scenes)
            {
                if (changedGroups.Contains(scene.TargetGroup.ID))
                {
                    UndoRedoManager.RecordCommand(new RemoveSceneCommand(m_rtc, m_sna, m_layoutModel, scene, SetFocus));
                    removedScene = true;
                }
            }

            return removedScene;
        }

        /// <summary>
        /// Pairs with EnableModifiedFlagMonitoring. Besides the editor's own flag, it suspends the
        /// cue manager until resume.
        /// </summary>
        internal void DisableModifiedFlagMonitoring()
        {
            m_disableFlagMonitoring = true;
            m_sequenceCueManager.Suspend();
        }

        internal void EnableModifiedFlagMonitoring()
        {
            m_disableFlagMonitoring = false;
            m_sequenceCueManager.Resume();
        }

        /// <summary>
        /// Resolves the id in the design-time content and then searches the current layout. The
        /// current layout must exist whenever the id resolves.
        /// </summary>
        internal TimelineLayoutObject FindTreeItemFromDesignTimeId(Guid designTimeId)
        {
            var item = m_dtc.Find(designTimeId);
            if (item != null)
            {
                var treeItem = CurrentSequenceLayout.FindInLayout(item);
                return treeItem;
            }

            return null;
        }

        internal DesignTimeContent GetCurrentDesignTimeContent()
        {
            return m_dtc;
        }

        /// <summary>
        /// Searches the current layout tree by layout object id, and returns null when no sequence
        /// layout is loaded.
        /// </summary>
        internal TimelineLayoutObject FindTreeItemFromTimeline(Guid id)
        {
            if (CurrentSequenceLayout != null)
            {
                // find item in the item tree
                return FindTreeItem(CurrentSequenceLayout, id);
            }

            return null;
        }

        internal HashSet<Torverex.Content.Model.DesignTimeContentObject> GetCurrentReachableObjects()
        {
            return CurrentSequence.GetReachableObjects();
        }

        internal TimelineLayoutItem GetItemClone(TimelineLayoutItem item, Dictionary<Torverex.Content.Model.DesignTimeContentObject, Torverex.Content.Model.DesignTimeContentObject> mapping)
        {
            return m_layoutMap.CopyItem(item, mapping);
        }

        /// <summary>
        /// Chooses what the property inspector shows. Later checks override earlier ones, so a key
        /// frame wins over an animation, then a marker's trigger point, then a section, then the
        /// selected items. Several selected items are wrapped in one ContentObjectSelection. When
        /// nothing is selected, the current sequence is shown.
        /// </summary>
        internal void UpdateCurrentSelectedItems(bool forceTrackRecreation = false)
        {
            var selection = Sympholight.Timeline.View.TimelineSelection.Instance;
            IList objectsToSelect = null;

            if (selection.LastSelectedItem != null)
            {
                objectsToSelect = new List<object>();

                if (selection.Items.Count > 1)
                {
                    var set = new Sympholight.PropertyEditor.ContentModel.ContentObjectSelection();
                    foreach (var item in selection.Items)
                    {
                        var o = ((ItemVM) item).Content;
                        set.Items.Add(o);
                    }

                    objectsToSelect.Add(set);
                }
                else
                {
                    objectsToSelect.Add(((ItemVM) selection.LastSelectedItem).Content);
                }
            }

            if (selection.Section != null)
            {
                objectsToSelect = new List<object>
                                  {
                                      selection.Section.Content
                                  };
            }

            if (selection.Marker?.Content is TimelineTriggerItem triggerView)
            {
                objectsToSelect = new List<object>
                                  {
                                      triggerView.TriggerPoint
                                  };
            }

            if (selection.Animation != null)
            {
                objectsToSelect = new List<object>
                                  {
                                      ((AnimationVM) selection.Animation.Context).AnimationTrack.Content
                                  };
            }

            if (selection.KeyFrame != null)
            {
                objectsToSelect = new List<object>
                                  {
                                      selection.KeyFrame.Context
                                  };
            }

            if (objectsToSelect == null)
            {
                objectsToSelect = new List<object>
                                  {
                                      CurrentSequence
                                  };
            }

            UpdateCurrentSelectedItems(objectsToSelect, forceTrackRecreation);
        }

        /// <summary>
        /// Inserts the track at the given index, rebuilds visibility, and marks the model dirty.
        /// </summary>
        internal void InsertTrackInTimeline(TimelineLayoutItem layoutItem, TimelineLayoutTrack track, int index)
        {
            layoutItem.InsertChild(track, index);
            ApplyTrackVisibility();
            Model.IsDirty = true;
        }

        /// <summary>
        /// Makes the given sequence the one being edited. When it differs from the current one, the
        /// outgoing view state is saved, the layout map and view are reset, the stored layout is
        /// loaded, and track layers are built. The view model that is returned is based on the
        /// saved or newly created view state for the id. When the sequence is already current, only
        /// cues and thumbnails are refreshed and null is returned.
        /// </summary>
        internal A.TimelineViewModel MakeObjectCurrentTimeline(Guid id, Torverex.Content.Model.DesignTimeContentObject item, Dictionary<Torverex.Content.Model.DesignTimeContentObject, Torverex.Content.Model.DesignTimeContentObject> mapping)
        {
            A.TimelineViewModel keyframeManager = null;

            // if item is the sequence that user is editing in lower timeline, do not trigger event actions
            if (item != CurrentSequence)
            {
                m_disableFlagMonitoring = true;

                // handle camera zoom, track transcroll etc
                if (m_currentSequenceTempView != null)
                {
                    m_currentSequenceTempView.Offset = m_viewModel.Offset;
                    m_currentSequenceTempView.TimeUnitsPerPixel = m_viewModel.Scale;
                    m_currentSequenceTempView.SelectedLayout = LayoutEditor.CurrentLayout;
                    m_timelineViewStates[m_currentSequenceTempView.SequenceId] = m_currentSequenceTempView;
                    m_currentSequenceTempView = null;
                }

                m_observer.Uninitialize();

                // assign the item to current sequence and build Timeline layer items
                CurrentSequence = item;
                UpdateReachableObjects();
                LayoutMap.Initialize(this);
                // Kept null while the layers are rebuilt, so handlers that check it, such as
                // ApplyTrackVisibility, do nothing until the assignment below.
                CurrentSequenceLayout = null;
                m_viewModel.TimelineView.Reset();
                var currentLayout = Model.GetLayoutItem(id, mapping);
                currentLayout.ValidateExternalReferences();
                new TrackTemplateCreator(this).CreateTrackTemplate(currentLayout);

                // Reuses the saved zoom and offset for this sequence, or creates and stores a
                // fresh state on its first visit.
                if (!m_timelineViewStates.TryGetValue(id, out m_currentSequenceTempView))
                {
                    m_currentSequenceTempView = new TimelineViewState(id);
                    m_timelineViewStates.Add(id, m_currentSequenceTempView);
                }

                keyframeManager = new A.TimelineViewModel(m_currentSequenceTempView, m_viewModel.TimelineView);
                new TrackLayerCreator(m_viewModel, currentLayout, UndoRedoManager, m_observer, SetFocus).CreateTrackLayers(LayoutEditor, keyframeManager);
                CurrentSequenceLayout = currentLayout;
                if (HideTracksForOtherLayouts)
                {
                    ApplyTrackVisibility();
                }

                m_disableFlagMonitoring = false;
            }

            m_sequenceCueManager.LoadSequence(CurrentSequence);
            m_observer.RenderThumbnails(null);

            return keyframeManager;
        }

        /// <summary>
        /// Renders the activated item's thumbnails and those of its visible clip items.
        /// </summary>
        internal void OnItemActivated(ItemVM item)
        {
            m_observer.RenderThumbnails(item);
            m_observer.RenderVisibleClipItemThumbnails(item);
        }

        /// <summary>
        /// Unregisters the item and everything under it, detaches it from the track, and rebuilds
        /// the layers. It then removes the content from the owning collection: the sequence's
        /// items, the layered effect's background, or its layers. Monitoring is switched on at the
        /// end whatever its state on entry.
        /// </summary>
        internal void RemoveEffectFromTracksById(TimelineLayoutItem layoutItem, TimelineLayoutTrack trackItem)
        {
            RemoveItemFromLayoutMap(layoutItem);
            trackItem.RemoveChild(layoutItem);
            new TrackLayerCreator(m_viewModel, CurrentSequenceLayout, m_observer).CreateTrackLayers(HideTracksForOtherLayouts, LayoutModel);
            if (layoutItem.Content != null)
            {
                if (layoutItem.Content.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class))
                {
                    ((ObjectRefCollectionDesignTimeProperty) CurrentSequence.GetProperty(Torverex.Content.Model.Sequence.PropertyItems)).RemoveCollectionValue(layoutItem.Content);
                }
                else if (trackItem.TrackVm.IsBackgroundTrack)
                {
                    trackItem.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Value = null;
                }
                else
                {
                    ((ObjectRefCollectionDesignTimeProperty) trackItem.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameLayers)).RemoveCollectionValue(layoutItem.Content);
                }
            }

            EnableModifiedFlagMonitoring();
        }

        /// <summary>
        /// Throws ObjectNotFoundException when the id is not an item of the current layout.
        /// </summary>
        internal void RemoveEffectFromTracksById(Guid id, TimelineLayoutTrack trackItem)
        {
            if (FindTreeItemFromTimeline(id) is TimelineLayoutItem layout)
            {
                RemoveEffectFromTracksById(layout, trackItem);
            }
            else
            {
                throw new ObjectNotFoundException("unable to find layout item by id " + id);
            }
        }

        /// <summary>
        /// Group tracks can always be removed. Other tracks can be removed only if they are not
        /// background tracks and are not the container's last child: with two tracks one can go,
        /// with one the call returns false. The parent must be a TimelineLayoutItem.
        /// </summary>
        internal bool RemoveTrackFromTimeline(TimelineLayoutTrack track)
        {
            var container = (TimelineLayoutItem) track.Parent;
            var removed = false;

            if (track.Group != null)
            {
                container.RemoveChild(track);
                removed = true;
            }
            else if (!track.TrackVm.IsBackgroundTrack && container.Children.Count > 1)
            {
                container.RemoveChild(track);
                removed = true;
            }

            if (removed)
            {
                LayoutMap.Unregister(track);
                ApplyTrackVisibility();
                Model.IsDirty = true;
            }

            return removed;
        }

        internal void RemoveObjectCue(Torverex.Content.Model.DesignTimeContentObject targetItem)
        {
            TimelineTriggerCollection.Instance.RemoveTrigger(targetItem);
            m_sequenceCueManager.RedrawSectionsAndMarkers();
        }

        internal void SetKeyFrameSelectionState(KeyFrameVM keyFrame)
        {
            m_viewModel.SelectKeyFrame(keyFrame);
        }

        internal void SetEffectItemSelectionState(ItemVM item)
        {
            m_viewModel.SelectItem(item);
        }

        internal void ResetTimelineView(int withOffset)
        {
            m_viewModel.ChangeZoomLevel(withOffset);
        }

        internal void RestoreSelection()
        {
            m_viewModel.Selection.RaiseSelectionChanged();
        }

        /// <summary>
        /// True when any direct track of the current layout is solo, either itself or through its
        /// view model's layer.
        /// </summary>
        internal bool HasSoloTracks()
        {
            if (CurrentSequenceLayout?.Children == null)
                return false;
           var soloTracks = CurrentSequenceLayout.Children.Where(c => c is TimelineLayoutTrack)
                                                  .Cast<TimelineLayoutTrack>()
                                                  .Where(t =>
                                                         {
                                                             // a track is considered solo if its group track is solo'ed or the track itself is solo'ed.
                                                             if (t.TrackVm != null && t.TrackVm.Layer.IsSolo)
                                                                 return true;

                                                             return t.IsSolo;
                                                         });

            return soloTracks.Any();
        }

        /// <summary>
        /// Stores the new zoom factor and rebuilds the layers when a sequence layout is loaded.
        /// </summary>
        internal void SetSliderOffset(double unitsPerPixel)
        {
            TimeLineEditor.m_observer_TimeUnitsPerPixel = unitsPerPixel;

            if (CurrentSequenceLayout != null)
            {
                ApplyTrackVisibility();
            }
        }

        /// <summary>
        /// Rebuilds the current sequence's Items property from every SequenceItem found in the
        /// given item's tracks. Both loops run backwards, so the list starts with the last track's
        /// last item. The property is always set on CurrentSequence, whatever item is passed.
        /// </summary>
        internal void UpdateSequenceItems(TimelineLayoutItem layoutItem)
        {
            var sequenceItems = new List<Torverex.Content.Model.DesignTimeContentObject>();
            var children = layoutItem.Children;

            for (var k = children.Count - 1; k >= 0; k--)
            {
                var track = children[k] as TimelineLayoutTrack;
                if (track != null)
                {
                    for (var trackIndex = track.Children.Count - 1; trackIndex >= 0; trackIndex--)
                    {
                        var item = track.Children[trackIndex] as TimelineLayoutItem;
                        if (item != null)
                        {
                            var subEffectItem = item.Content;
                            if (subEffectItem != null && subEffectItem.Type.ContentClass.IsKindOf(SequenceItem.Class))
                            {
                                sequenceItems.Add(subEffectItem);
                            }
                        }
                    }
                }
            }

            CurrentSequence.SetPropertyValue(Torverex.Content.Model.Sequence.PropertyItems, new CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject>(sequenceItems));
        }

        /// <summary>
        /// A null list clears the selection. A new list is taken when there was none, when forced,
        /// or when AreEqual reports a different set. The delayed inspector call is scheduled every
        /// time, and it only dispatches when m_isSelectionChanged is set.
        /// </summary>
        internal void UpdateCurrentSelectedItems(IList objects, bool forceUpdate = false)
        {
            if (objects == null)
            {
                m_selectedObjects = null;
                m_selectedObject = null;
                m_isSelectionChanged = true;
            }
            else if (m_selectedObjects == null || forceUpdate || !AreEqual(m_selectedObjects, objects))
            {
                m_selectedObjects = objects;
                m_selectedObject = objects.Count == 1 ? objects[0] : objects;
                m_isSelectionChanged = true;
            }

            s_propertyInspectorUpdateCall.Execute(PropertyInspectorUpdateDelay, InvokeUpdatePropertyInspector);
        }

        /// <summary>
        /// Recomputes the set from CurrentSequence, which must be set, and releases the pending
        /// temporary objects.
        /// </summary>
        internal void UpdateReachableObjects()
        {
            m_reachableObjects = CurrentSequence.GetReachableObjects();
            CleanUpTempItems();
        }

        /// <summary>
        /// Rebuilds the track layers for the current layout, since rebuilding replaces them. The
        /// key frame, animation and item selection are captured first and restored if the rebuild
        /// replaced them. It does nothing before handlers are attached or without a sequence
        /// layout.
        /// </summary>
        internal void ApplyTrackVisibility()
        {
            if (m_isEventsAdded && CurrentSequenceLayout != null)
            {
                m_observer.Uninitialize();
                var selectedItems = m_viewModel.Selection.BaseItems;
                var selectedKeyFrame = m_viewModel.Selection.KeyFrame;
                var selectedAnimation = m_viewModel.Selection.Animation;
                new TrackLayerCreator(m_viewModel, CurrentSequenceLayout, m_observer).CreateTrackLayers(HideTracksForOtherLayouts, LayoutEditor.CurrentLayout);

                if (selectedKeyFrame != null && !object.Equals(selectedKeyFrame, m_viewModel.Selection.KeyFrame))
                {
                    m_viewModel.Selection.Animation = selectedAnimation;
                    m_viewModel.Selection.KeyFrame = selectedKeyFrame;
                    m_viewModel.Selection.RaiseSelectionChanged();
                }

                // The reference comparison detects that the rebuild replaced the selection's item
                // collection, and the old items are then added back.
                if (selectedItems.Count > 0 && selectedItems != m_viewModel.Selection.BaseItems)
                {
                    m_viewModel.Selection.AddItems(selectedItems);
                    RestoreKeyFrameSelection(m_viewModel.Selection);
                    m_viewModel.TimelineView.SetSelection(m_viewModel.Selection);
                }
            }
        }

        /// <summary>
        /// Rebuilds the layers like ApplyTrackVisibility but without restoring the selection.
        /// </summary>
        internal void ApplyTrackVisibilityBasedOnCurrentLayout()
        {
            if (m_isEventsAdded && CurrentSequenceLayout != null)
            {
                m_observer.Uninitialize();
                new TrackLayerCreator(m_viewModel, CurrentSequenceLayout, m_observer).CreateTrackLayers(HideTracksForOtherLayouts, LayoutEditor.CurrentLayout);
            }
        }

        /// <summary>
        /// Compares by reference, and returns true when any track shows this animation object.
        /// </summary>
        internal static bool ContainsAnimation(Torverex.Content.Model.DesignTimeContentObject animation, IEnumerable<TimelineLayoutAnimationTrack> tracks)
        {
            foreach (var track in tracks)
            {
                if (track.Content == animation)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares by reference, and returns true when the animation collection still holds the
        /// track's content.
        /// </summary>
        private static bool ContainsTrack(TimelineLayoutAnimationTrack track, CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject> animations)
        {
            for (var i = 0; i < animations.Elements.Count; i++)
            {
                if (animations.Elements[i] == track.Content)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first search starting with the parent itself, returning the first object whose id
        /// matches.
        /// </summary>
        private static TimelineLayoutObject FindTreeItem(TimelineLayoutObject parent, Guid id)
        {
            if (parent.ID == id)
            {
                return parent;
            }

            foreach (TimelineLayoutObject child in parent.Children)
            {
                var found = FindTreeItem(child, id);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the end of the preceding sibling, multiplied by 1000: a sibling starting at 200
        /// with length 300 gives 500000. It returns 0 for a null or parentless item, for the first
        /// item, or for an item not found among its siblings. The preceding sibling must be a
        /// TimelineLayoutItem.
        /// </summary>
        private static long GetLastItemEnd(TimelineLayoutItem item)
        {
            if (item?.Parent == null)
            {
                return 0;
            }

            var siblings = item.Parent.Children.ToArray();
            var count = siblings.Length;
            var index = -1;
            for (var i = 0; i < count; i++)
            {
                if (siblings[i] == item)
                {
                    index = i;
                    break;
                }
            }

            if (index <= 0)
            {
                return 0;
            }

            var previous = (TimelineLayoutItem) siblings[index - 1];
            return (previous.Start + previous.Length) * 1000;
        }

        /// <summary>
        /// Order-insensitive, and checks only the count and that each element of first is contained
        /// in second. So [a, b] and [b, a] are equal, and so are [a, a] and [a, b].
        /// </summary>
        private static bool AreEqual(IList first, IList second)
        {
            if (first.Count == second.Count)
            {
                foreach (var o in first)
                {
                    if (!second.Contains(o))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the layered effect's layer list to the contents of all non-background sibling
        /// tracks, walking the tracks from last to first. Every child of the parent must be a
        /// TimelineLayoutTrack.
        /// </summary>
        private static void UpdateLayeredEffectChildren(TimelineLayoutTrack track)
        {
            var layeredEffect = track.Content;
            var parent = (TimelineLayoutItem) track.Parent;
            var layers = new List<Torverex.Content.Model.DesignTimeContentObject>();
            for (var i = parent.Children.Count - 1; i >= 0; i--)
            {
                var childTrack = (TimelineLayoutTrack) parent.Children[i];
                if (!childTrack.TrackVm.IsBackgroundTrack)
                {
                    foreach (TimelineLayoutObject child in childTrack.Children)
                    {
                        layers.Add(child.Content);
                    }
                }
            }

            layeredEffect.FindPropertyByIdentifier(LayeredEffect.PropertyNameLayers).Value = new CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject>(layers);
        }

        /// <summary>
        /// Copies a display name onto the item's content. A media library value supplies its own
        /// name and ends the method. A scene value, or content that is itself a scene, supplies the
        /// scene's name, and when both apply the content's name is written last. The layout item
        /// must not be null.
        /// </summary>
        private static void UpdateTrackLayerContent(TimelineLayoutItem layoutItem, Torverex.Content.Model.DesignTimeContentObject designTimeContent, object newValue)
        {
            if (newValue is Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal mediaType)
            {
                layoutItem.Content.SetPropertyValue(BaseContentClass.PropertyDisplayName, mediaType.DisplayName);
                return;
            }

            if (newValue is Torverex.Content.Model.DesignTimeContentObject sceneEffect && sceneEffect.Type.ContentClass.IsKindOf(ContentScene.Class))
            {
                layoutItem.Content.SetPropertyValue(BaseContentClass.PropertyDisplayName, sceneEffect.GetPropertyValue(BaseContentClass.PropertyDisplayName));
            }

            if (designTimeContent != null && designTimeContent.Type.ContentClass.IsKindOf(ContentScene.Class))
            {
                layoutItem.Content.SetPropertyValue(BaseContentClass.PropertyDisplayName, designTimeContent.GetPropertyValue(BaseContentClass.PropertyDisplayName));
            }
        }

        /// <summary>
        /// Looks for the key frame in the rebuilt animation layer that has the same collection
        /// property and index as the selected one. If found, it selects that key and layer and
        /// returns true, since rebuilt layers hold new key objects.
        /// </summary>
        private static bool CheckIfAddedSequenceFocused(TimelineSelection selection, TimelineLayer other)
        {
            if (other is AnimationLayer animationLayer && selection.KeyFrame != null)
            {
                var selected = (KeyFrameVM) selection.KeyFrame.Context;
                var keyframes = animationLayer.Items;
                foreach (AnimationKey t in keyframes)
                {
                    var keyFrameVM = (KeyFrameVM) t.Context;
                    if (keyFrameVM.CollectionProperty == selected.CollectionProperty && keyFrameVM.Index == selected.Index)
                    {
                        selection.KeyFrame = t;
                        selection.Animation = animationLayer;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ensures a track for the group exists in every stored sequence layout and in the current
        /// one, then follows the group's name changes.
        /// </summary>
        private void AddGroupToLayoutObjects(LayoutGroup group)
        {
            foreach (var pair in Model.LayoutDict)
            {
                LayoutMap.GetOrCreateTrack(pair.Value, group);
            }

            if (CurrentSequenceLayout != null)
            {
                LayoutMap.GetOrCreateTrack(CurrentSequenceLayout, group);
            }

            group.NameChanged += HandleLayoutNameChange;
        }

        /// <summary>
        /// Creates a layout item at the default start with fresh fade-in and fade-out
        /// configurations. These and the effect are recorded as temporaries. Image and video
        /// effects get the media fade defaults; every other type, live video included, gets the
        /// effect defaults. Layered effects also get child tracks from their layers. The view-model
        /// item is returned.
        /// </summary>
        private TimelineEffectItem CreateTrackLayerEffectItem(Torverex.Content.Model.DesignTimeContentObject effect, long length)
        {
            var item = LayoutMap.CreateItem(effect, Constants.DefaultStartPosition, length);
            item.FadeInConfig = effect.Owner.CreateObject(FadeConfiguration.Type);
            item.FadeOutConfig = effect.Owner.CreateObject(FadeConfiguration.Type);

            if (m_disposables == null)
            {
                m_disposables = new List<Torverex.Content.Model.DesignTimeContentObject>();
            }

            m_disposables.Add(effect);
            m_disposables.Add(item.FadeInConfig);
            m_disposables.Add(item.FadeOutConfig);

            if (effect.Type.ContentClass.IsKindOf(MediaImageEffect.Class) || effect.Type.ContentClass.IsKindOf(MediaVideoEffect.Class))
            {
                item.FadeInConfig.SetPropertyValue(FadeConfiguration.PropertyIsEnabled, DefaultFadingEnabledForMedia);
                item.FadeInConfig.SetPropertyValue(FadeConfiguration.PropertyLength, DefaultFadeTimesForMedia);
                item.FadeOutConfig.SetPropertyValue(FadeConfiguration.PropertyIsEnabled, DefaultFadingEnabledForMedia);
                item.FadeOutConfig.SetPropertyValue(FadeConfiguration.PropertyLength, DefaultFadeTimesForMedia);
            }
            else
            {
                item.FadeInConfig.SetPropertyValue(FadeConfiguration.PropertyIsEnabled, DefaultFadingEnabledForEffects);
                item.FadeInConfig.SetPropertyValue(FadeConfiguration.PropertyLength, DefaultFadeTimesForEffects);
                item.FadeOutConfig.SetPropertyValue(FadeConfiguration.PropertyIsEnabled, DefaultFadingEnabledForEffects);
                item.FadeOutConfig.SetPropertyValue(FadeConfiguration.PropertyLength, DefaultFadeTimesForEffects);
            }

            var childrenCreator = new ChildrenCreator(this);
            if (effect.Type.ContentClass.IsKindOf(LayeredEffect.Class))
            {
                childrenCreator.Execute(item, effect);
            }

            var trackLayerCreator = new TrackLayerCreator(m_viewModel, item, m_observer);
            return trackLayerCreator.CreateTimelineEffectItem(item);
        }

        /// <summary>
        /// If the selected item's track belongs to a group of a different layout than the new
        /// current one, the selection is cleared and a selection-changed notification is raised.
        /// When foreign tracks are hidden, the layers are rebuilt.
        /// </summary>
        private void OnCurrentLayoutChanged(object arg1, EventArgs arg2)
        {
            var layoutEditor = (LayoutEditor) arg1;

            if (Sympholight.Timeline.View.TimelineSelection.Instance.LastSelectedItem != null)
            {
                var tracVm = Sympholight.Timeline.View.TimelineSelection.Instance.Layer?.Context as TrackVM;

                if (tracVm?.Group != null)
                {
                    var trackLayoutLayer = tracVm.Group.Layout;
                    //this is for when we change layout
                    if (trackLayoutLayer.ID != layoutEditor.CurrentLayout.ID)
                    {
                        Sympholight.Timeline.View.TimelineSelection.Instance.Clear();
                        this.RestoreSelection();
                    }
                }
            }
            

            if (HideTracksForOtherLayouts)
            {
                ApplyTrackVisibilityBasedOnCurrentLayout();
            }
        }

        /// <summary>
        /// Reacts to design-time property changes on objects reachable from the current sequence.
        /// It updates labels and thumbnails, animation tracks, the reachable-object set and the
        /// layers. It ignores trackless position and orientation properties, changes raised while
        /// monitoring is off, and changes on cues, trigger points and the current sequence itself.
        /// The flag is set for the duration, so changes made here are not handled again. Each early
        /// return resets it.
        /// </summary>
        private void OnContentChanged(object sender, DesignTimePropertyEventArgs dtpe)
        {
            var dp = dtpe.Property.Description;
            if (m_tracklessObjectProperties.Contains(dp))
            {
                return;
            }

            if (!m_disableFlagMonitoring && CurrentSequence != null)
            {
                m_disableFlagMonitoring = true;
                var item = dtpe.Property.OwnerObject;
                var newValue = dtpe.Property.Value;
                
                
                if(item.Type == SequenceCue.Type)
                {
                    m_disableFlagMonitoring = false;
                    return;
                }

                if(item.Type == Sequence.Type)
                {
                    if(item == CurrentSequence)
                    {
                        m_disableFlagMonitoring = false;
                        return;
                    }
                }

                if (item.Type == SequenceTriggerPoint.Type)
                {
                    m_disableFlagMonitoring = false;
                    return;
                }
               

                if (m_reachableObjects != null && m_reachableObjects.Contains(item))
                {
                    var effectItem = CurrentSequenceLayout.FindInLayout(item) as TimelineLayoutItem;

                    // update content of track layer on some property changes
                    if (dp.Identifier == SceneEffect.PropertyNameScene
                        || dp == MediaVideoEffect.PropertyVideo
                        || dp == MediaImageEffect.PropertyImage)
                    {
                        UpdateTrackLayerContent(effectItem, item, newValue);

                        var effectItemResult = effectItem?.ItemViewModel;
                        var effect = effectItemResult?.EffectItem;
                        if (effect != null) m_observer.InvalidateThumbnails(effectItemResult);
                    }

                    // update track layer item label
                    if (dp == BaseContentClass.PropertyDisplayName)
                    {
                        var effectItems = CurrentSequenceLayout.FindAllMatchingItems(item);
                        foreach (var effectItemX in effectItems)
                        {
                            UpdateTrackLayerContent(effectItemX, item, newValue);
                            var effectItemResult = effectItemX?.ItemViewModel;
                            var effect = effectItemResult?.EffectItem;
                            if (effect != null) m_observer.InvalidateThumbnails(effectItemResult);
                        }
                    }

                    // animations added / removed
                    if (item.Type.ContentClass.IsKindOf(PropertyAnimator.Class) && newValue is CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject> coll)
                    {
                        UpdateTrackLayerAnimationCollection(item, coll, effectItem);
                    }

                    // A changed object reference can add or remove reachable objects, so the set
                    // is recomputed.
                    if (dp.Type is ObjectRefPropertyType || dp.Type is ObjectRefCollectionPropertyType)
                    {
                        UpdateReachableObjects();
                    }

                    if (effectItem != null)
                    {
                        // When RefreshEffectLabel reports true, the item's thumbnails are
                        // invalidated and the layers rebuilt. Changes on reachable objects with no
                        // layout item always rebuild the layers.
                        var length = new TrackLayerCreator(m_viewModel, effectItem, m_observer).RefreshEffectLabel(effectItem, dtpe.Property, new ChildrenCreator(this));
                        if (length)
                        {
                            m_observer.InvalidateThumbnails(effectItem.ItemViewModel);
                            ApplyTrackVisibility();
                        }
                    }
                    else
                    {
                        ApplyTrackVisibility();
                    }
                }

                m_disableFlagMonitoring = false;
            }
        }

        /// <summary>
        /// When layouts are added, tracks are created for each of their groups and the handlers are
        /// attached. When layouts are removed, their tracks are dropped and the handlers detached.
        /// Other collection actions are ignored, as is any change while no WPF Application exists.
        /// </summary>
        private void OnLayoutListChanged(object arg1, NotifyCollectionChangedEventArgs args)
        {
            if (Application.Current == null)
            {
                return;
            }

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (args.NewItems != null && args.NewItems.Count > 0)
                    {
                        for (var i = 0; i < args.NewItems.Count; i++)
                        {
                            if (args.NewItems[i] is Layout layout)
                            {
                                foreach (var group in layout.Groups)
                                {
                                    AddGroupToLayoutObjects(group);
                                }

                                layout.NameChanged += HandleLayoutNameChange;
                                layout.LayoutGroupsListChanged += LayoutOnLayoutGroupsListChanged;
                            }
                        }

                        ApplyTrackVisibilityBasedOnCurrentLayout();
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (args.OldItems != null && args.OldItems.Count > 0)
                    {
                        for (var i = 0; i < args.OldItems.Count; i++)
                        {
                            if (args.OldItems[i] is Layout layout)
                            {
                                foreach (var group in layout.Groups)
                                {
                                    RemoveGroupFromLayoutObjects(group);
                                }

                                layout.NameChanged -= HandleLayoutNameChange;
                                layout.LayoutGroupsListChanged -= LayoutOnLayoutGroupsListChanged;
                            }
                        }

                        ApplyTrackVisibilityBasedOnCurrentLayout();
                    }

                    break;
            }
        }

        /// <summary>
        /// Keeps tracks in step with one layout's group list. For removed groups, the items on the
        /// group's tracks are removed first, which updates content, and only then the tracks
        /// themselves, since RemoveGroupItems needs the tracks to find the items.
        /// </summary>
        private void LayoutOnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CurrentSequenceLayout == null || Application.Current == null)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var g in e.NewItems)
                    {
                        AddGroupToLayoutObjects((LayoutGroup) g);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var g in e.OldItems)
                    {
                        RemoveGroupItems((LayoutGroup) g);
                        RemoveGroupFromLayoutObjects((LayoutGroup) g);
                    }

                    break;
            }

            ApplyTrackVisibilityBasedOnCurrentLayout();
        }

        /// <summary>
        /// Rebuilds the layers so renamed layouts and groups show their new names, unless
        /// monitoring is off.
        /// </summary>
        private void HandleLayoutNameChange(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
        {
            if (!m_disableFlagMonitoring)
            {
                ApplyTrackVisibility();
            }
        }

        /// <summary>
        /// Unregisters nested items recursively, then each track, then the item, and finally
        /// releases the item's references. Track contents are copied to an array first because the
        /// recursion changes them.
        /// </summary>
        private void RemoveItemFromLayoutMap(TimelineLayoutItem layoutItem)
        {
            foreach (TimelineLayoutObject child in layoutItem.Children)
            {
                var track = child as TimelineLayoutTrack;
                if (track != null)
                {
                    var trackChildren = track.Children.ToArray();
                    for (var i = 0; i < trackChildren.Length; i++)
                    {
                        RemoveItemFromLayoutMap((TimelineLayoutItem) trackChildren[i]);
                    }
                }

                LayoutMap.Unregister(track);
            }

            LayoutMap.Unregister(layoutItem);
            layoutItem.ReleaseItemReferences();
        }

        /// <summary>
        /// Removes every item with content from tracks that belong to this group, using a copy of
        /// each track's children because removal modifies them.
        /// </summary>
        private void RemoveGroupItems(LayoutGroup group)
        {
            // Each child of the current layout is cast to a track; a non-track child would throw
            // here, and tracks built from content have no Group and are skipped.
            foreach (TimelineLayoutTrack track in CurrentSequenceLayout.Children)
            {
                if (track.Group != null && track.Group.ID == group.ID)
                {
                    var items = track.Children.ToArray();
                    for (var i = 0; i < items.Length; i++)
                    {
                        var item = (TimelineLayoutItem) items[i];
                        if (item.Content != null)
                        {
                            RemoveEffectFromTracksById(item, track);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the group's tracks from every stored layout and from the current one, and stops
        /// following its name changes.
        /// </summary>
        private void RemoveGroupFromLayoutObjects(LayoutGroup group)
        {
            foreach (var pair in Model.LayoutDict)
            {
                LayoutMap.RemoveTracks(pair.Value, group);
            }

            if (CurrentSequenceLayout != null)
            {
                LayoutMap.RemoveTracks(CurrentSequenceLayout, group);
            }

            group.NameChanged -= HandleLayoutNameChange;
        }

        /// <summary>
        /// Runs when the delayed call fires. It clears the change flag before posting, so one
        /// change leads to one inspector update, and posts the callback with the current selection
        /// at Background priority.
        /// </summary>
        private void InvokeUpdatePropertyInspector()
        {
            var updatePropertyInspector = UpdatePropertyInspector;
            if (updatePropertyInspector != null && m_isSelectionChanged)
            {
                m_isSelectionChanged = false;
                var dispatcher = Application.Current.Dispatcher;
                if (dispatcher == null)
                {
                    return;
                }

                dispatcher.BeginInvoke(updatePropertyInspector, DispatcherPriority.Background, m_selectedObject);
            }
        }

        /// <summary>
        /// The sender is expected to be a boxed Guid. The thumbnails of every layout item with that
        /// id are invalidated and re-rendered. If no item matched, or the sender was not a Guid,
        /// all thumbnails are invalidated by passing null.
        /// </summary>
        private void EffectChanged(object sender, EventArgs e)
        {
            if (m_isEventsAdded)
            {
                var updatedCount = 0;
                if (sender is Guid id)
                {
                    foreach (var item in LayoutMap.FindItems(id))
                    {
                        m_observer.InvalidateThumbnails(item?.ItemViewModel);
                        m_observer.RenderVisibleClipItemThumbnails(item?.ItemViewModel);
                        updatedCount++;
                    }
                }

                if (updatedCount == 0)
                {
                    m_observer.InvalidateThumbnails(null);
                    m_observer.RenderVisibleClipItemThumbnails(null);
                }
            }
        }

        /// <summary>
        /// Adds a track for each new animation when the collection holds more animations than the
        /// item has tracks. Otherwise it removes the tracks whose animation is gone, iterating over
        /// a copy. When the counts are equal, only the removal pass runs. The item's animation
        /// layers are refreshed afterwards.
        /// </summary>
        private void UpdateTrackLayerAnimationCollection(
            Torverex.Content.Model.DesignTimeContentObject animator,
            CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject> animations,
            TimelineLayoutItem layoutItem)
        {
            if (layoutItem.AnimationTracks.Count < animations.Elements.Count)
            {
                foreach (Torverex.Content.Model.DesignTimeContentObject animation in animations)
                {
                    if (!ContainsAnimation(animation, layoutItem.AnimationTracks))
                    {
                        var animationTrack = LayoutMap.CreateAnimationTrack(animation, animator);
                        layoutItem.AddAnimationTrack(animationTrack);
                    }
                }
            }
            else
            {
                foreach (var animationTrack in new List<TimelineLayoutAnimationTrack>(layoutItem.AnimationTracks))
                {
                    if (!ContainsTrack(animationTrack, animations))
                    {
                        layoutItem.RemoveAnimationTrack(animationTrack);
                    }
                }
            }

            new TrackLayerCreator(m_viewModel, layoutItem, m_observer).UpdateAnimationLayers(layoutItem.ItemViewModel);
        }

        /// <summary>
        /// The first group layer holding the previously selected key frame restores it. If none
        /// does, the whole selection is cleared, including the items that were just re-added.
        /// </summary>
        private void RestoreKeyFrameSelection(TimelineSelection selection)
        {
            foreach (TimelineLayer layer in m_viewModel.TimelineView.GetAllGroupLayers())
            {
                if (CheckIfAddedSequenceFocused(selection, layer))
                {
                    return;
                }
            }

            selection.Clear();
        }
    }
}
