/*
 * Builds and wires the main ribbon window around the frontend's backend. The constructor picks the
 * UI culture from settings and creates the layout, wire, address, selection and content editors on
 * the backend models. It then registers show-file hooks and event handlers, fills the property
 * grids with data factories, starts the engine and finally starts the periodic UI timers. Later
 * steps read fields set by earlier ones (LayoutEditor, UndoRedoManager, _selectionManager,
 * WireModel), and named XAML controls are only usable after InitializeComponent, so the order of
 * the constructor matters. The public properties expose wave canvas grid, snapping, scene tool and
 * matrix-offset settings for binding. The preview input handlers restart the inactivity timer.
 */
namespace Sympholight
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ActiproSoftware.Windows.Controls.Ribbon;
    using Autofac;
    using Torverex.Base;
    using Torverex.Base.Events;
    using Torverex.Content.MediaLibrary;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Scenes;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.EventArgs;
    using Torverex.DistributedData.NetFramework;
    using Torverex.License.Contracts.Internal;
    using Torverex.OldRenderEngine.Dmx;
    using Torverex.OldRenderEngine.Engine;
    using Torverex.OldRenderEngine.Engine.Core;
    using Torverex.OldRenderEngine.Rendering.Data;
    using Torverex.OldRenderEngine.Rendering.Faders;
    using Torverex.Scripting.Compatibility;
    using Torverex.VideoInput.Contracts.Providers;
    using Sympholight.ActionPad;
    using Sympholight.Commands;
    using Sympholight.Common.Converters;
    using Sympholight.Common.Utils;
    using Sympholight.ContentTab;
    using Sympholight.ContentTab.Thumbnails;
    using Sympholight.Editor;
    using Sympholight.Editor.AddressMapping;
    using Sympholight.Editor.Utilities;
    using Sympholight.Interfaces.Wave3D.Config;
    using Sympholight.KeyboardShortcutManager;
    using Sympholight.MasterSlave.Engine;
    using Sympholight.PropertyEditor.ContentModel;
    using Sympholight.PropertyEditor.LayoutModel;
    using Sympholight.PropertyEditor.RdmModel;
    using Sympholight.PropertyEditor.SystemModel;
    using Sympholight.PropertyEditor.ValueEditors.MediaItemPropertyEditor;
    using MelleVio;
    using Sympholight.TestingTools;
    using Sympholight.Wave3D;
    using Sympholight.Wave3D.LayoutLayers;
    using Sympholight.Wave3D.Utilities;
    using SympholightCore.Backup;
    using SympholightCore.ShowManagement.Persistence.WireModel;
    using WaveCanvasConfiguration = Wave3D.Config.WaveCanvasConfiguration;
    using Settings = Sympholight.Properties.Settings;

    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// The frontend is stored first because the Frontend property, used throughout the rest of
        /// the constructor, only returns this field.
        /// </summary>
        public MainWindow(SympholightWpfFrontend frontend)
        {
            _frontend = frontend;

            // A Language setting of 1 selects US English; every other value, including 0, falls
            // back to German. The culture is set on the current thread before InitializeComponent,
            // so localized resources resolved later on this thread use it.
            if (Settings.Default.Language == 1)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de");
            }

            // This configuration object is shared: the layout layer manager receives it here,
            // ApplyWaveCanvasConfiguration later hands it to the canvas control, and the grid and
            // matrix properties below read and write through it.
            _waveCanvasConfiguration = new WaveCanvasConfiguration();
            _layoutLayerManager = new LayoutLayerManager(Frontend.Backend.Models.LayoutModel, _waveCanvasConfiguration, Frontend.Backend.Models.SystemModel, Frontend.Backend.Core.ShowFileManager);

            // _isEditMode starts false, so setting true here passes the change check in the
            // setter. That runs MuteOutputCheckboxSetStatus and SetSimulatedSympholightMuteStatus
            // with true before any XAML control exists.
            IsInDesignModeUtility.IsInDesignMode = false;
            IsEditMode = true;

            _client = IoC.Get<DataHubClient>();

            // The wire model is registered with the show file manager as model, reader and writer,
            // together with an updater object built on the layout model. The observer also
            // receives this window.
            WireModel = new WireModel(frontend.Backend.Models.LayoutModel, frontend.Backend.Models.SystemModel, frontend.Backend.Core.ShowSettingsContainer);
            frontend.Backend.Core.ShowFileManager.RegisterModel(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelReader(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelWriter(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelUpdater(new PersistentWireModelUpdater1To2(frontend.Backend.Models.LayoutModel));
            var wireModelObserver = new WireModelObserver(WireModel, frontend.Backend.Models.SystemModel, frontend.Backend.Models.LayoutModel, this);

            frontend.Backend.Core.ShowFileManager.RegisterModelObserver(wireModelObserver);

            // The same config file name is then resolved to a user configuration path;
            // CommandRegistry.LoadKeyGestures reads that path near the end of the constructor.
            frontend.Backend.Core.PathHelper.UpdateSettingsFile("SympholightCommandKeyGestures.config");

            // With UnloadShowOnError false, a failing show stays loaded and recurring errors are
            // reported only through HandleEngineRecurringErrorOccurred.
            frontend.Backend.Core.Engine.UnloadShowOnError = false;
            frontend.Backend.Core.Engine.RecurringErrorOccurred += HandleEngineRecurringErrorOccurred;

            _keyGestureConfigurationFilePath = frontend.Backend.Core.PathHelper.GetPath(RootPathKind.User, VersionedPath.Configuration, "SympholightCommandKeyGestures.config");

            _commandManager = IoC.Get<ICommandManager>();
            // The undo/redo collection is observed before any editor receives UndoRedoManager, so
            // changes made during construction are already seen.
            UndoRedoManager.CollectionChanged += UndoRedoManagerCollectionChanged;

            // The layout manager and the persistent layout reader both receive the same initial
            // grid cell sizes from the user settings.
            frontend.Backend.Core.LayoutManager.InitialGridCellSizeX = Settings.Default.GridCellSizeX;
            frontend.Backend.Core.LayoutManager.InitialGridCellSizeY = Settings.Default.GridCellSizeY;
            frontend.Backend.Core.PersistentLayoutModelReader.InitialGridCellSizeX = Settings.Default.GridCellSizeX;
            frontend.Backend.Core.PersistentLayoutModelReader.InitialGridCellSizeY = Settings.Default.GridCellSizeY;
            frontend.Backend.Core.PersistentLayoutModelReader.UserFeedbackProvider = new PatchImportFeedbackProvider();

            // LayoutEditor must exist before the address editor, the selection managers and the
            // property-grid factories, which all take it as a dependency.
            _layoutEditor = new LayoutEditor(Frontend.Backend.Models.LayoutModel, UndoRedoManager);
            LayoutEditor.CurrentLayoutChanged += HandleCurrentLayoutChanged;

            // The address editor needs WireModel in its constructor, while WireModel gets its
            // address and layout editors through properties afterwards, because it was built
            // before either existed.
            _addressEditor = new AddressEditor(frontend.Backend.Models.SystemModel, frontend.Backend.Models.LayoutModel, UndoRedoManager, LayoutEditor, FocusTargets.FocusSetup, WireModel, frontend.Backend.Core.ShowSettingsContainer);
            _addressEditor.Activate();

            WireModel.AddressEditor = _addressEditor;
            WireModel.LayoutEditor = LayoutEditor;
            // Any dirty-state change of the wire model is forwarded to OnAnythingChanged.
            WireModel.IsDirtyChanged += OnAnythingChanged;

            // The main selection manager feeds the show tree, the testing tool, the property grid
            // and the 3D control handlers below, and it becomes the layout editor's selection
            // manager.
            _selectionManager = new SelectionManager(UndoRedoManager, FocusTargets.FocusSetup, LayoutEditor, frontend.Backend.Core.SympholightDaliManager,
                Frontend.Backend.Models.RdmDesignTimeModel.ModelManager);
            LayoutEditor.SelectionManager = _selectionManager;

            _selectionManager.ShowTreeSelection.CollectionChanged += ShowTreeSelection_CollectionChanged;

            // A second instance built from the same arguments; it is passed only to the
            // content-tab selection workflow provider further down.
            _tablevSelectionManager = new SelectionManager(UndoRedoManager, FocusTargets.FocusSetup, LayoutEditor, frontend.Backend.Core.SympholightDaliManager,
                Frontend.Backend.Models.RdmDesignTimeModel.ModelManager);

            _testingTool = new TestingTool(_selectionManager, Frontend.Backend.Core.TestingToolDmxRenderer, Frontend.Backend.Core.DmxRenderer);

            // Both initializers run before InitializeComponent. Controls declared in XAML, such as
            // _propertyGridControl and thumbnailPanel, are touched only after it.
            InitializeLayout();

            InitializeWindowCommandsAndStatus();

            InitializeComponent();
            InitializeCommands();
            // Binding against the window itself lets XAML reach properties like GridCellSizeX and
            // IsEditMode; those that call OnPropertyChanged update bound controls.
            this.DataContext = this;

            // Set up Dali windows
            _mainWindowControl?.DaliVirtualDevicesViewModel.Init(frontend.Backend.Models.SystemModel,
                frontend.Backend.Core.ShowFileManager, _selectionManager, frontend.Backend.Core.SympholightDaliManager, frontend.Backend.Models.LayoutModel
            ,Frontend.Backend.Core.DirectXCapsUi.AvailableCaps == DirectXCapabilities.Version9);

            // Creating a new show and opening an existing one share the same handler, so both get
            // the same preparation.
            frontend.Backend.Core.ShowFileManager.ShowCreating += HandleShowFileManagerShowOpening;
            frontend.Backend.Core.ShowFileManager.ShowOpening += HandleShowFileManagerShowOpening;
            frontend.Backend.Core.ShowFileManager.ShowLoaded += HandleShowFileManagerShowLoaded;
            frontend.Backend.Core.ShowFileManager.MediaImported += HandleShowFileManagerMediaImported;
            frontend.Backend.Core.ShowFileManager.FixtureLibraryImported += HandleShowFileManagerLibraryImported;

            // The surface-lost handler is called once directly, with old and new capabilities both
            // set to the current value, to set the initial state before subscribing.
            // BackupManagerOnStatusChanged repeats this same call.
            ProtectionUserInterfaceDirectXSurfaceLostEventHandler(this, new ValueChangedEventArgs<DirectXCapabilities>(frontend.Backend.Core.DirectXCapsUi.AvailableCaps, frontend.Backend.Core.DirectXCapsUi.AvailableCaps));

            frontend.Backend.Core.DirectXCapsUi.DirectXSurfaceLost += ProtectionUserInterfaceDirectXSurfaceLostEventHandler;
            frontend.Backend.Core.BackupManager.StatusChanged += BackupManagerOnStatusChanged;

            // Media Library
            MediaImagePropertyEditorControl.MediaManagerInstance = frontend.Backend.Core.MediaManager;
            // The media manager is assigned to static members and a serializer singleton, so every
            // instance of these editors shares it.
            MediaVideoPropertyEditorControl.MediaManagerInstance = frontend.Backend.Core.MediaManager;
            MediaLibraryImageItemSerializer.Instance.MediaManager = frontend.Backend.Core.MediaManager;
            _mediaLibraryAdapter.MediaManager = frontend.Backend.Core.MediaManager;

            // Remote Host
            frontend.Backend.Core.RemoteInstanceManager.LoginFailed += HandleRemoteInstanceManagerLoginFailed;
            frontend.Backend.Core.RemoteInstanceManager.LoginSucceeded += HandleRemoteInstanceManagerLoginSucceeded;

            // Offline DMX data from the interface map is handled by
            // HandleDmxControllerMapDmxOfflineDataPrepared.
            frontend.Backend.Core.DmxInterfaceMap.DmxOfflineDataPrepared += HandleDmxControllerMapDmxOfflineDataPrepared;

            // The channel color utility is created over LayoutEditor with the default color
            // channel table.
            ChannelColorUtility.CreateInstance(LayoutEditor, ColorDefaults.ColorChannelDictionary);

            frontend.Backend.Core.DevicesManager.EndpointDevicesChanged += HandleDevicesManagerFixturesChanged;
            frontend.Backend.Core.DevicesManager.InterfacesChanged += HandleDevicesManagerInterfacesChanged;

            // The engine is cast to EngineCore here and in several later steps; a different engine
            // type would make the cast throw InvalidCastException.
            _contentRenderPipeline = new ContentRenderPipeline("Preview", (EngineCore)frontend.Backend.Core.Engine);

            ((EngineCore)frontend.Backend.Core.Engine).RuntimeContent.Register(new MasterSlaveStateFactory());

            // This is a direct cast, so the null check covers only an unset field; a non-null
            // object of another type would throw before the check.
            var mergerInstance = (DmxUniverseMerger)Frontend.Backend.Core._dmxUniverseMerger;
            if (mergerInstance != null)
            {
                mergerInstance.Rendered += HandleDmxRendered;
            }

            // Each fader class is bound to its own buffer manager as default renderer: RGB to
            // color, intensity to intensity, RGBW to RGBW.
            _renderManager = new RenderManager(((EngineCore)frontend.Backend.Core.Engine).RuntimeContent);
            _renderManager.AddDefaultRenderer(RgbFaderFuncSpec.Class, frontend.Backend.Core.ColorBufferManager);
            _renderManager.AddDefaultRenderer(IntensityFaderFuncSpec.Class, frontend.Backend.Core.IntensityBufferManager);
            _renderManager.AddDefaultRenderer(RgbwFaderFuncSpec.Class, frontend.Backend.Core.RgbwBufferManager);

            // All four playback transitions use one handler, so the player display refreshes on
            // any state change.
            frontend.Backend.Core.Engine.Started += HandlePlayerDisplayUpdateEvent;
            frontend.Backend.Core.Engine.Stopped += HandlePlayerDisplayUpdateEvent;
            frontend.Backend.Core.Engine.Resumed += HandlePlayerDisplayUpdateEvent;
            frontend.Backend.Core.Engine.Paused += HandlePlayerDisplayUpdateEvent;

            // Add the ProPhotoColorTypeConverter to the Type Descriptors.
            TypeDescriptor.AddAttributes(typeof(ProPhotoColor), new TypeConverterAttribute(typeof(ProPhotoColorTypeConverter)));

            // Image
            _propertyGridControl.RegisterFactory(new ImageDataFactory(UndoRedoManager, FocusTargets.FocusSetup));

            // Each data factory lets the property grid build editors for one kind of selected
            // item; setup items get FocusSetup for undo/redo.
            _propertyGridControl.RegisterFactory(new 
                LabelDataFactory(UndoRedoManager, FocusTargets.FocusSetup));

            _propertyGridControl.RegisterFactory(new BusDataFactory(_addressEditor, WireModel, Frontend.Backend.Models.SystemModel,
                LayoutEditor, Frontend.Backend.Core.ShowSettingsContainer, _layoutLayerManager, Frontend.Backend.Models.ArtNetUniverseRepository,
                Frontend.Backend.Models.StreamingAcnUniverseRepository));
            _propertyGridControl.RegisterFactory(new GroupDataFactory(UndoRedoManager, FocusTargets.FocusSetup));
            _propertyGridControl.RegisterFactory(new DeviceDataFactory(frontend.Backend.Core.DevicesManager, frontend.Backend.Models.SystemModel,
                frontend.Backend.Core.SympholightModbusManager, _addressEditor, UndoRedoManager, frontend.Backend.Core.DateTimeProvider, WireModel, Frontend.Backend.Core.DirectXCapsUi));
            _propertyGridControl.RegisterFactory(new LayoutDataFactory());
            _propertyGridControl.RegisterFactory(new RdmModelDataFactory());

            // Context menus on property grid items are built by
            // HandleRdmPropertyGridItemContextMenuOpening.
            _propertyGridControl.ItemContextMenuOpening += HandleRdmPropertyGridItemContextMenuOpening;

            _propertyGridControl.IsSortedGrid = true;

            ((INotifyCollectionChanged)_selectionManager.PropertyGridSelection).CollectionChanged += HandleSelectionManagerPropertyGridCollectionChanged;
            ((INotifyCollectionChanged)_selectionManager.Control3DSelection).CollectionChanged += HandleSelectionManagerControl3DSelectionChanged;

            // The preview player uses the sequencer of the "Preview" pipeline with its own
            // design-time content, separate from the backend's DesignTimeContent model.
            var designTimeContent = new DesignTimeContent("Preview");
            var previewPlayer = new PreviewPlayer(_contentRenderPipeline.Sequencer, designTimeContent, ((EngineCore)Frontend.Backend.Core.Engine).RuntimeContent);

            _contentObjectEditor = new ContentObjectEditor(LayoutEditor, Frontend.Backend.Models.SceneModel, Frontend.Backend.Models.LayoutModel,
                Frontend.Backend.Models.DesignTimeContent, designTimeContent, ((EngineCore)Frontend.Backend.Core.Engine).RuntimeContent, frontend.Backend.Core.SympholightDaliManager,
                UndoRedoManager, FocusTargets.FocusContent);

            // The view model is activated at once and kept in no field; its activation is all that
            // is used.
            var contentObjectEditorFixtureFilterPropertyGridViewModel = new ContentObjectEditorFixtureFilterPropertyGridViewModel(
                Frontend.Backend.Models.SystemModel,
                _contentObjectEditor);

            contentObjectEditorFixtureFilterPropertyGridViewModel.Activate();

            // The player is stopped before the content tab workflows, master/slave management and
            // scheduler are set up.
            PlayerStop();
            SetupContentTabWorkflows();
            SetupMasterSlaveManagement();
            SetupContentScheduler();
            SetupSceneCreationCounter();
            ApplyWaveCanvasConfiguration();
            // The content-tab workflow gets the preview player and the second selection manager,
            // not the main one.
            _contentTabSelectionWorkflowProvider.SetDependencies(_contentObjectEditor, previewPlayer, _tablevSelectionManager, UndoRedoManager, Frontend.Backend.Models.SystemModel);
            SetupEffectUsageProtocolling();
            _designWorkflowActivator.SetDependencies(frontend, UndoRedoManager, FocusTargets.FocusWorkflowDesigner);

            _logicDesignerPanelManager.SetDependencies(Frontend.Backend.Models.RdmDesignTimeModel.ModelManager.RunTimeModel, _selectionManager, Frontend.Backend.Core.SympholightRdmManager);
            _workflowSelectionLogicBridge.FixtureTypes = frontend.Backend.Models.SystemModel.FixtureDeviceTypes;
            // The whole-second count comes from integer division of the tick count, so fractions
            // are dropped: 2.5 s is 25,000,000 ticks, and 25,000,000 / 10,000,000 gives 2.
            Frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForEffects = Settings.Default.DefaultFadeTimesForEffects.Ticks / TimeSpan.TicksPerSecond;
            Frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForMedia = Settings.Default.DefaultFadeTimesForMedia.Ticks / TimeSpan.TicksPerSecond;

            SetupContentLibrary(previewPlayer);
            SetupPropertyGridControl();
            SetupTablePropertyGridControl();
            SetupDeviceSetupPropertyGridControl();
            SetupRepertoire();
            SetupThumbnailPanel();
            SetupRdmKilesPropertyGridControl();
            SetupRdmLogicPropertyGridControl();
            SetupToolPanels();
            SetupStatusBar();
            // Thumbnails sort by Name ascending. Live sorting on Name re-sorts an item when its
            // name changes, without another Refresh.
            thumbnailPanel.Items.SortDescriptions.Clear();
            var nameDescription = new SortDescription("Name", ListSortDirection.Ascending);
            thumbnailPanel.Items.SortDescriptions.Add(nameDescription);
            thumbnailPanel.Items.Refresh();
            thumbnailPanel.Items.IsLiveSorting = true;
            thumbnailPanel.Items.LiveSortingProperties.Add("Name");

            _frontend.Backend.Models.DesignTimeContent.PropertyChanged += HandleDesignTimeContentPropertyChanged;

            // The factory gets the content property editor, runtime content, the timeline clone
            // editor, the layered effect class and ContentScene as its one-element class array,
            // plus a video source provider resolved from the container.
            var contentObjectDataFactory = new ContentObjectDataFactory(
                    _contentObjectPropertyEditor,
                    ((EngineCore)frontend.Backend.Core.Engine).RuntimeContent,
                    _timelineCloneEditor,
                    LayeredEffect.Class,
                    true,
                    true,
                    UndoRedoManager,
                    FocusTargets.FocusContent,
                    new []{ContentScene.Class},
                    true,
                    IoC.MainLifetimeScope.Resolve<IVideoSourcesInShowProvider>()
                    );
            // The effect layer factory wraps the content object factory registered just before it.
            _contentObjectPropertyEditor.RegisterFactory(contentObjectDataFactory);
            _contentObjectPropertyEditor.RegisterFactory(new EffectLayerDataFactory(contentObjectDataFactory, UndoRedoManager));
            _contentObjectPropertyEditor.ItemContextMenuOpening += HandleEffectPropGridItemContextMenuOpening;

            // While the window exists the system is not allowed to enter standby.
            PowerManager.AllowSystemStandBy = false;

            _logAccessProvider.LogAccessProvider = frontend.Backend.LogAccessProviderInternal;
            _logAccessProvider.LogPath = frontend.LogDirectory;

            SetupKeyboardShortcutHandling();
            SetupNotifications();
            SetupRemotesWpfUiGluecode();

            // Forces WPF to query CanExecute again for all commands now that their dependencies
            // exist.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();

            // This sets the simulated mute status back to false after the earlier IsEditMode
            // assignment set it to true.
            SetSimulatedSympholightMuteStatus(false);

            Settings.Default.PropertyChanged += ApplicationSettingChanged;

            // Both command classes are touched before key gestures load, so their commands exist
            // when CommandRegistry applies the gestures from the user file.
            GuiEditorCommands.PreventDelayLoading();
            UiCommands.PreventDelayLoading();

            CommandRegistry.LoadKeyGestures(_keyGestureConfigurationFilePath);
            // The engine starts only after all handlers and renderers above are attached.
            frontend.Backend.Core.Engine.Start();

            // A DispatcherTimer ticks on the UI thread; 100 ms gives about ten GUI refreshes per
            // second.
            _fpsTimer = new DispatcherTimer();
            _fpsTimer.Tick += RefreshGui;
            _fpsTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _fpsTimer.Start();

            // Player state is refreshed at the same 100 ms rate by its own timer.
            _playPauseTimer = new DispatcherTimer();
            _playPauseTimer.Tick += RefreshPlayer;
            _playPauseTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _playPauseTimer.Start();

            // Only the Tick handler is attached here; ResetInactivityTimer starts and restarts
            // this timer.
            _inactivityTimer.Tick += HandleInactivityTimerElapsed;

            UpdateDefaultLightControlDockablePosition();

            // An auto-save check runs every 60 seconds.
            _autoSaveTimer.Interval = TimeSpan.FromSeconds(60);
            _autoSaveTimer.Tick += HandleAutoSaveTimerElapsed;
            _autoSaveTimer.Start();

            // The free FPS converter check runs every 30 seconds. The direct call after Start sets
            // the property now instead of leaving the default false until the first tick.
            _freeFpsConverterCheckTimer = new DispatcherTimer();
            _freeFpsConverterCheckTimer.Tick += CheckIsFreeFpsConverterAvailable;
            _freeFpsConverterCheckTimer.Interval = new TimeSpan(0, 0, 0, 30, 0);
            _freeFpsConverterCheckTimer.Start();
            CheckIsFreeFpsConverterAvailable(this, EventArgs.Empty);

            Frontend.Backend.Core.DevicesManager.SympholightInstancesChanged += OnDevicesManagerSympholightInstancesChanged;

            Frontend.Backend.Core.DevicesManager.IsMutedChanged += SetIsMuted;
        }

        /// <summary>
        /// The canvas control receives the same configuration object that the layout layer manager
        /// holds, so changes through either side are seen by both.
        /// </summary>
        private void ApplyWaveCanvasConfiguration()
        {
            _mainWindowControl.WaveCanvasConfiguration = WaveCanvasConfiguration;
        }

        /// <summary>
        /// Device manager mute changes are mirrored into IsSympholightMuted.
        /// </summary>
        void SetIsMuted(object sender, bool isMuted)
        {
            IsSympholightMuted = isMuted;
        }
        /// <summary>
        /// The event arguments are ignored; every backup status change re-runs the surface-lost
        /// handler with unchanged capabilities.
        /// </summary>
        void BackupManagerOnStatusChanged(object sender, AttributeChangedEventArgs<BackupStatus> args)
        {
                ProtectionUserInterfaceDirectXSurfaceLostEventHandler(this, new ValueChangedEventArgs<DirectXCapabilities>(Frontend.Backend.Core.DirectXCapsUi.AvailableCaps, Frontend.Backend.Core.DirectXCapsUi.AvailableCaps));
        }

        #region Public properties
        /// <summary>
        /// The grid cell width is exposed as an integer in hundredths. The getter multiplies by 100
        /// and truncates, so 0.257 gives 25; the setter divides, so 25 becomes 0.25. The size is
        /// read, changed and written back whole, and no PropertyChanged is raised here.
        /// </summary>
        public int GridCellSizeX
        {
            get
            {
                return (int)(WaveCanvasConfiguration.Settings.GridCellSize.X * 100);
            }
            set
            {
                var gridCellSize = WaveCanvasConfiguration.Settings.GridCellSize;
                gridCellSize.X = value / 100.0f;
                WaveCanvasConfiguration.Settings.GridCellSize = gridCellSize;
            }
        }

        /// <summary>
        /// Same hundredths conversion as GridCellSizeX, applied to the Y component.
        /// </summary>
        public int GridCellSizeY
        {
            get
            {
                return (int)(WaveCanvasConfiguration.Settings.GridCellSize.Y * 100);
            }
            set
            {
                var gridCellSize = WaveCanvasConfiguration.Settings.GridCellSize;
                gridCellSize.Y = value / 100.0f;
                WaveCanvasConfiguration.Settings.GridCellSize = gridCellSize;
            }
        }

        /// <summary>
        /// Passes straight through to the configuration settings without raising PropertyChanged.
        /// </summary>
        public bool SnapToGrid
        {
            get { return WaveCanvasConfiguration.Settings.SnapToGrid; }
            set
            {
                WaveCanvasConfiguration.Settings.SnapToGrid = value;
            }
        }

        /// <summary>
        /// Only the class itself can replace the configuration object; the constructor's field
        /// assignment bypasses this setter.
        /// </summary>
        public IWaveCanvasConfiguration WaveCanvasConfiguration
        {
            get { return _waveCanvasConfiguration; }
            private set
            {
                _waveCanvasConfiguration = value;
            }
        }

        /// <summary>
        /// The active scene tool lives in the configuration settings, not in the window.
        /// </summary>
        public SceneTools SceneTool
        {
            get
            {
                return WaveCanvasConfiguration.Settings.SceneTool;
            }
            set
            {
                WaveCanvasConfiguration.Settings.SceneTool = value;
            }
        }

        /// <summary>
        /// Gets or sets the matrix offset in pixel -X coordinate.
        /// </summary>
        public float MatrixOffsetX
        {
            get { return WaveCanvasConfiguration.Settings.MatrixOffsetX; }
            set
            {
                WaveCanvasConfiguration.Settings.MatrixOffsetX = value;
            }
        }

        /// <summary>
        /// Gets or sets the matrix offset in pixel -Y coordinate.
        /// </summary>
        public float MatrixOffsetY
        {
            get { return WaveCanvasConfiguration.Settings.MatrixOffsetY; }
            set
            {
                WaveCanvasConfiguration.Settings.MatrixOffsetY = value;
            }
        }

        /// <summary>
        /// Dependency properties hold status bar texts and the converter flag; the string defaults
        /// are shown until the window sets new values.
        /// </summary>
        public static DependencyProperty IsFreeFpsConverterAvailableProperty = DependencyProperty.Register("IsFreeFpsConverterAvailable", typeof(bool), typeof(MainWindow), new FrameworkPropertyMetadata(false));

        public static DependencyProperty StatusBarControllersContentProperty = DependencyProperty.Register("StatusBarControllersContent", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("Offline"));

        public static DependencyProperty StatusBarFixturesContentProperty = DependencyProperty.Register("StatusBarFixturesContent", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("Offline"));

        public static DependencyProperty StatusBarSelectedFixturesContentProperty = DependencyProperty.Register("StatusBarSelectedFixturesContent", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("0 fixture(s) selected /(0 unique)"));

        public static DependencyProperty StatusBarFpsContentProperty = DependencyProperty.Register("StatusBarFpsContent", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("0 fps"));

        public static DependencyProperty StatusBarMainContentProperty = DependencyProperty.Register("StatusBarMainContent", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("No information available."));

        /// <summary>
        /// Raises PropertyChanged so bindings on the canvas manager update when it is replaced.
        /// </summary>
        public WaveCanvasManager WaveCanvasManager
        {
            get { return _waveCanvasManager; }
            private set
            {
                _waveCanvasManager = value;
                OnPropertyChanged("WaveCanvasManager");
            }
        }

        public SympholightWpfFrontend Frontend
        {
            get { return _frontend; }
        }

        /// <summary>
        /// When there is no manager or default configuration, the getter returns false and the
        /// setter does nothing.
        /// </summary>
        public bool IsSequenceEffectRectangleVisible
        {
            get { return WaveCanvasManager?.DefaultConfiguration?.Settings.IsSequenceEffectRectangleVisible == true; }
            set
            {
                if (WaveCanvasManager?.DefaultConfiguration == null)
                {
                    return;
                }

                WaveCanvasManager.DefaultConfiguration.Settings.IsSequenceEffectRectangleVisible = value;
                OnPropertyChanged("IsSequenceEffectRectangleVisible");
            }
        }

        /// <summary>
        /// MatrixOffsetFromBorder and MatrixOffsetFromCenter are two views of one
        /// MatrixOffsetBorder flag. Both notifications are raised so a paired pair of controls
        /// stays in sync. With no configuration, the null-conditional comparison makes both getters
        /// return false.
        /// </summary>
        public bool MatrixOffsetFromBorder
        {
            get { return WaveCanvasManager?.DefaultConfiguration?.Settings.MatrixOffsetBorder == true; }
            set
            {
                var defaultConfiguration = WaveCanvasManager?.DefaultConfiguration;
                if (defaultConfiguration == null)
                {
                    return;
                }

                if (defaultConfiguration.Settings.MatrixOffsetBorder != value)
                {
                    defaultConfiguration.Settings.MatrixOffsetBorder = value;
                    OnPropertyChanged("MatrixOffsetFromBorder");
                    OnPropertyChanged("MatrixOffsetFromCenter");
                }
            }
        }

        /// <summary>
        /// Center is the negation of the border flag: setting true stores MatrixOffsetBorder false.
        /// The setter acts only when the stored flag differs from !value.
        /// </summary>
        public bool MatrixOffsetFromCenter
        {
            get { return WaveCanvasManager?.DefaultConfiguration?.Settings.MatrixOffsetBorder == false; }
            set
            {
                var defaultConfiguration = WaveCanvasManager?.DefaultConfiguration;
                if (defaultConfiguration == null)
                {
                    return;
                }

                if (defaultConfiguration.Settings.MatrixOffsetBorder != !value)
                {
                    defaultConfiguration.Settings.MatrixOffsetBorder = !value;
                    OnPropertyChanged("MatrixOffsetFromBorder");
                    OnPropertyChanged("MatrixOffsetFromCenter");
                }
            }

        }

        private bool _isEditMode = false;

        /// <summary>
        /// The checkbox, simulated mute status and notification are updated only on an actual
        /// change; assigning the current value does nothing.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    MuteOutputCheckboxSetStatus(_isEditMode);
                    SetSimulatedSympholightMuteStatus(_isEditMode);
                    OnPropertyChanged(nameof(IsEditMode));
                }
            }
        }
        #endregion

        /// <summary>
        /// Mouse movement counts as activity only while this window is active. Key presses below
        /// reset the timer without that check.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (IsActive)
            {
                ResetInactivityTimer();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            ResetInactivityTimer();
        }

        /// <summary>
        /// The mode setting is stored as a string and compared with the enum name; in any other
        /// mode this does nothing. In that mode, an active output mute is lifted and the checkbox
        /// synced. Stop followed by Start restarts the countdown from zero.
        /// </summary>
        private void ResetInactivityTimer()
        {
            if (Sympholight.Properties.Settings.Default.MuteDisplayMode == MuteDisplayModes.MuteOutputDuringInactivity.ToString())
            {
                if (Frontend.Backend.Core.DevicesManager.MuteOutput)
                {
                    Frontend.Backend.Core.DevicesManager.MuteOutput = false;
                    SetUiMuteOutputToCheckBox();
                }
                _inactivityTimer.Stop();
                _inactivityTimer.Start();
            }
        }
    }
}
