using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Threading;
using ActiproSoftware.Shared.Input;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.Bars;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Input;
using Torverex.Devices;
using Torverex.DistributedData;
using log4net;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Label = System.Windows.Controls.Label;
using Microsoft.Win32;
using Sympholight.ActionPad;
using Sympholight.Common;
using Sympholight.Common.Utils;
using Sympholight.Common.ActiproEnhancements;
using Sympholight.ContentTab.EffectTemplateTree;
using Sympholight.ContentTab.Scenes;
using Sympholight.ContentTab.Scenes.SceneTree;
using Sympholight.Dali;
using Sympholight.Dali.View;
using Sympholight.Logging;
using Sympholight.MediaLibrary;
using Sympholight.OutputTab;
using Sympholight.OutputTab.Sequencer;
using Sympholight.PropertyEditor;
using Sympholight.Rdm.View;
using MelleVio;
using Sympholight.SetupTab.ProjectSetupTree;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.View;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using Sympholight.Timeline;
using Sympholight.Timeline.Control;
using Sympholight.Wave3D;
using Sympholight.Workflow.View;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Path = System.IO.Path;
using ActiproSoftware.Windows;
using System.Windows.Interop;
using Torverex.Base;
using Torverex.Contracts;
using Torverex.Sympholight.EDmx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpDX;
using Grid = System.Windows.Controls.Grid;
using Sympholight.Commands;
using Sympholight.ContentTab.Thumbnails;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Platform;
using Torverex.OldRenderEngine.Engine;
using Torverex.OldRenderEngine.Engine.Core;
using Sympholight.Hasp;
using RibbonButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Sympholight
{
    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion events
        
        #region myCommands

        /// <summary>
        /// Represents a command that invokes clicking on a menu item. 
        /// </summary>
        private RoutedCommand _resetViewCommand;
        /// <summary>
        /// Represents a command that invokes clicking on a menu item. 
        /// </summary>
        private RoutedCommand _addGroupCommand;
        /// <summary>
        /// Represents a command that invokes clicking on a menu item. 
        /// </summary>
        private RoutedCommand _layoutAddImageCommand;
        /// <summary>
        /// Represents a command that invokes clicking on a menu item. 
        /// </summary>
        private RoutedCommand _layoutAddLabelCommand;
        /// <summary>
        /// Represents a command that invokes clicking on a menu item. 
        /// </summary>
        private RoutedCommand _layoutRemoveElementCommand;
        /// <summary>
        /// Used to create a group of a selection.
        /// </summary>
        private RoutedCommand _createGroupCommand;
        /// <summary>
        /// Allows us to cancel editing the contents of a group by pressing the Escape key.
        /// </summary>
        private RoutedCommand _onCancelEditGroupCommand;
        /// <summary>
        /// Allows us to exit editing the contents of a group by pressing Ctrl + Escape.
        /// </summary>
        private RoutedCommand _onExitEditGroupCommand;

        private RoutedCommand _togglePlayPauseCommand;

        private RoutedCommand _stopCommand;

        private RoutedCommand _copyCommand;
        private RoutedCommand _pasteCommand;

        private RoutedCommand _addKeyframingCommand;

        #endregion

        #region LogCounter
        
        /// <summary>
        /// Stores the number of logs of each logtype for a day and how to display it.
        /// </summary>
        public DayLog DayLog { get; set; }

        #endregion LogCounter

        #region Status
        /// <summary>
        /// Stores the current version of our status and is able to display it.
        /// </summary>
        public CurrentStatus CurrentStatus { get; set; }

        #endregion Status

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow(SympholightWpfFrontend frontend)
        {
            _frontend = frontend;

            if (Sympholight.Properties.Settings.Default.Language == 1)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("de");
            }

            _waveCanvasConfiguration = new Sympholight.Wave3D.Config.WaveCanvasConfiguration();
            _layoutLayerManager = new Sympholight.Wave3D.LayoutLayers.LayoutLayerManager(frontend.Backend.Models.LayoutModel, _waveCanvasConfiguration, frontend.Backend.Models.SystemModel, frontend.Backend.Core.ShowFileManager);

            WireModel = new WireModel(frontend.Backend.Models.LayoutModel, frontend.Backend.Models.SystemModel, frontend.Backend.Core.ShowSettingsContainer);
            frontend.Backend.Core.ShowFileManager.RegisterModel(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelReader(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelWriter(WireModel);
            frontend.Backend.Core.ShowFileManager.RegisterModelUpdater(new SympholightCore.ShowManagement.Persistence.WireModel.PersistentWireModelUpdater1To2(frontend.Backend.Models.LayoutModel));
            frontend.Backend.Core.ShowFileManager.RegisterModelObserver(new WireModelObserver(WireModel, frontend.Backend.Models.SystemModel, frontend.Backend.Models.LayoutModel, this));

            _commandManager = IoC.Get<ICommandManager>();

            frontend.Backend.Core.LayoutManager.InitialGridCellSizeX = Sympholight.Properties.Settings.Default.GridCellSizeX;
            frontend.Backend.Core.LayoutManager.InitialGridCellSizeY = Sympholight.Properties.Settings.Default.GridCellSizeY;
            frontend.Backend.Core.PersistentLayoutModelReader.InitialGridCellSizeX = Sympholight.Properties.Settings.Default.GridCellSizeX;
            frontend.Backend.Core.PersistentLayoutModelReader.InitialGridCellSizeY = Sympholight.Properties.Settings.Default.GridCellSizeY;
            frontend.Backend.Core.PersistentLayoutModelReader.UserFeedbackProvider = new PatchImportFeedbackProvider();

            _layoutEditor = new LayoutEditor(frontend.Backend.Models.LayoutModel, _commandManager);
            _addressEditor = new AddressEditor(frontend.Backend.Models.SystemModel, frontend.Backend.Models.LayoutModel, _commandManager, _layoutEditor, A.RibbonTabSwitcher.FocusSetup, WireModel, frontend.Backend.Core.ShowSettingsContainer);
            _selectionManager = new SelectionManager(_commandManager, A.RibbonTabSwitcher.FocusSetup, _layoutEditor, frontend.Backend.Core.SympholightDaliManager, frontend.Backend.Core.SympholightRdmManager.ModelManager);
            // The content tab's selection is kept apart from the setup selection.
            _tablevSelectionManager = new SelectionManager(_commandManager, A.RibbonTabSwitcher.FocusSetup, _layoutEditor, frontend.Backend.Core.SympholightDaliManager, frontend.Backend.Core.SympholightRdmManager.ModelManager);
            _testingTool = new Sympholight.TestingTools.TestingTool(_selectionManager, frontend.Backend.Core.TestingToolDmxRenderer, frontend.Backend.Core.DmxRenderer);
            ((System.Collections.Specialized.INotifyCollectionChanged)_selectionManager.PropertyGridSelection).CollectionChanged += HandleSelectionManagerPropertyGridCollectionChanged;

            _resetViewCommand = new RoutedCommand();
            _addGroupCommand = new RoutedCommand();
            _layoutAddImageCommand = new RoutedCommand();
            _layoutAddLabelCommand = new RoutedCommand();
            _layoutRemoveElementCommand = new RoutedCommand();
            _createGroupCommand = new RoutedCommand();
            _onCancelEditGroupCommand = new RoutedCommand();
            _onExitEditGroupCommand = new RoutedCommand();
            _togglePlayPauseCommand = new RoutedCommand();
            _stopCommand = new RoutedCommand();
            _copyCommand = new RoutedCommand();
            _pasteCommand = new RoutedCommand();
            _addKeyframingCommand = new RoutedCommand();
            DayLog = new DayLog();
            CurrentStatus = new CurrentStatus();

            InitializeComponent();
            InitializeCommands();

            this.DataContext = this;

            // The Setup tab's property grid (part 2's factories).
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.LayoutModel.ImageDataFactory(_commandManager, A.RibbonTabSwitcher.FocusSetup));
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.LayoutModel.LabelDataFactory(_commandManager, A.RibbonTabSwitcher.FocusSetup));
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.SystemModel.BusDataFactory(_addressEditor, WireModel, frontend.Backend.Models.SystemModel,
                _layoutEditor, frontend.Backend.Core.ShowSettingsContainer, _layoutLayerManager, frontend.Backend.Models.ArtNetUniverseRepository,
                frontend.Backend.Models.StreamingAcnUniverseRepository));
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.LayoutModel.GroupDataFactory(_commandManager, A.RibbonTabSwitcher.FocusSetup));
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.SystemModel.DeviceDataFactory(frontend.Backend.Core.DevicesManager, frontend.Backend.Models.SystemModel,
                frontend.Backend.Core.SympholightModbusManager, _addressEditor, _commandManager, frontend.Backend.Core.DateTimeProvider, WireModel, frontend.Backend.Core.DirectXCapsUi));
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.LayoutModel.LayoutDataFactory());
            PropertyEditor.RegisterFactory(new Sympholight.PropertyEditor.RdmModel.RdmModelDataFactory());
            PropertyEditor.IsSortedGrid = true;

            _contentRenderPipeline = new ContentRenderPipeline("Preview", (EngineCore)frontend.Backend.Core.Engine);
            _renderManager = new RenderManager(((EngineCore)frontend.Backend.Core.Engine).RuntimeContent);
            _renderManager.AddDefaultRenderer(Torverex.OldRenderEngine.Rendering.Faders.RgbFaderFuncSpec.Class, frontend.Backend.Core.ColorBufferManager);
            _renderManager.AddDefaultRenderer(Torverex.OldRenderEngine.Rendering.Faders.IntensityFaderFuncSpec.Class, frontend.Backend.Core.IntensityBufferManager);
            _renderManager.AddDefaultRenderer(Torverex.OldRenderEngine.Rendering.Faders.RgbwFaderFuncSpec.Class, frontend.Backend.Core.RgbwBufferManager);
            SetupTimeline();
            var effectTemplates = new Sympholight.EffectTemplateLibrary.DataModel.EffectTemplates(((EngineCore)frontend.Backend.Core.Engine).RuntimeContent, frontend.Backend.PathHelper);
            effectTemplates.Initialize();
            TemplateTree.EffectTemplates = effectTemplates;
            TimeLineView.CreateEffectTemplate = HandleTimelineCreateEffectTemplate;
            frontend.Backend.Core.ShowFileManager.MediaImported += HandleShowFileManagerMediaImported;
            frontend.Backend.Core.ShowFileManager.ShowLoaded += HandleShowFileManagerShowLoaded;
            DeviceLibrary.Initialize(frontend.Backend.Models.SystemModel, frontend.Backend.Core.ShowFileManager);
            MediaLibraryList.MediaManager = frontend.Backend.Core.MediaManager;
            SetupContentPropertyGrid();
            SetupEditorManagers();
            FillSourceEffectsTree();
            SetupWaveCanvasManager();
            SetupLayoutElementAlignmentEditor();
            SetupShowTreeEditor();
            SetupControllerTree();
            SetupControllerTabView();
            SetupSceneTree();
            // Part 2's lines: the master/slave state type, the colour converter of the property grids,
            // the default fade times, no standby, and the user's key gestures (once all commands are registered).
            ((EngineCore)frontend.Backend.Core.Engine).RuntimeContent.Register(new Sympholight.MasterSlave.Engine.MasterSlaveStateFactory());
            TypeDescriptor.AddAttributes(typeof(Torverex.Scripting.Compatibility.ProPhotoColor), new TypeConverterAttribute(typeof(Sympholight.PropertyEditor.ContentModel.ProPhotoColorTypeConverter)));
            frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForEffects = Sympholight.Properties.Settings.Default.DefaultFadeTimesForEffects.Ticks / TimeSpan.TicksPerSecond;
            frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForMedia = Sympholight.Properties.Settings.Default.DefaultFadeTimesForMedia.Ticks / TimeSpan.TicksPerSecond;
            Sympholight.Common.Utils.PowerManager.AllowSystemStandBy = false;
            frontend.Backend.Core.PathHelper.UpdateSettingsFile("SympholightCommandKeyGestures.config");
            GuiEditorCommands.PreventDelayLoading();
            MelleVio.UiCommands.PreventDelayLoading();
            Sympholight.KeyboardShortcutManager.CommandRegistry.LoadKeyGestures(frontend.Backend.Core.PathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.User, Torverex.Contracts.Internal.VersionedPath.Configuration, "SympholightCommandKeyGestures.config"));
            RdmView.Initialize(frontend.Backend.Core.SympholightRdmManager.ModelManager.RunTimeModel, _selectionManager, frontend.Backend.Core.SympholightRdmManager);
            DaliVirtualDevices.Initialize(frontend.Backend.Core.SympholightDaliManager, frontend.Backend.Models.SystemModel, _selectionManager, _commandManager);
            ((Torverex.OldRenderEngine.Dmx.DmxUniverseMerger)frontend.Backend.Core._dmxUniverseMerger).Rendered += HandleDmxRendered;
            // Only the tick handler is attached here. The inactivity timer is started by
            // ResetInactivityTimer, and only in the mute-on-inactivity display mode.
            _inactivityTimer.Tick += HandleInactivityTimerElapsed;

            frontend.Backend.Core.Engine.Start();
        }

        /// <summary>
        /// Builds the timeline editor on the show's content and initializes the timeline control with it.
        /// </summary>
        private void SetupTimeline()
        {
            var models = _frontend.Backend.Models;
            var core = _frontend.Backend.Core;
            var runtimeContent = ((EngineCore)core.Engine).RuntimeContent;
            // The timeline edits a clone of the sequence in the preview content, which its player plays.
            var previewContent = new Torverex.Content.Model.DesignTimeContent("Preview");
            var player = new PreviewPlayer(_contentRenderPipeline.Sequencer, previewContent, runtimeContent);
            _sceneModelManager = new SceneModelManager(_layoutEditor, models.SceneModel, models.LayoutModel, models.DesignTimeContent, previewContent, runtimeContent, core.SympholightDaliManager, _commandManager, A.RibbonTabSwitcher.FocusContent);
            var viewModel = new A.TimelineViewModel(null, TimeLineView._timeline);
            var editor = new TimeLineEditor(viewModel, _layoutEditor, _sceneModelManager, _commandManager, A.RibbonTabSwitcher.FocusContent, models.LayoutModel,
                previewContent, runtimeContent, _renderManager, core.ShowFileManager, (int)TimeLineView.ActualWidth, TimeLineView.AreThumbnailsEnabled);
            var persistence = new TimeLinePersistence(editor, TimeLineView);
            editor.Model = persistence;
            // The timeline layouts are saved and loaded with the show.
            core.ShowFileManager.RegisterModel(persistence);
            core.ShowFileManager.RegisterModelReader(new A.PersistentTimelineLayoutModelReader(persistence, models.DesignTimeContent));
            core.ShowFileManager.RegisterModelWriter(new PersistentTimelineLayoutModelWriter(persistence));
            _timelineCloneEditor = new TimelineCloneEditor(editor, persistence, models.DesignTimeContent, previewContent, runtimeContent, player, _commandManager, models.SceneModel, new InfoControlHolder(models.DesignTimeContent));
            var sequenceList = new A.SequenceListController(models.DesignTimeContent);
            TimeLineView.Init(persistence, _timelineCloneEditor, viewModel, _layoutEditor, _tablevSelectionManager, sequenceList, core.MediaManager, _commandManager, A.RibbonTabSwitcher.FocusContent);
            SequencesList.Init(sequenceList);
            SceneEditor.Initialize(_sceneModelManager, player, _tablevSelectionManager, _commandManager, models.SystemModel);
        }

        /// <summary>
        /// The Content tab's property grid (part 2's content-object factories) shows what the timeline selects.
        /// </summary>
        private void SetupContentPropertyGrid()
        {
            var contentObjectDataFactory = CreateContentObjectDataFactory(ContentPropertyEditor);
            ContentPropertyEditor.RegisterFactory(contentObjectDataFactory);
            ContentPropertyEditor.RegisterFactory(new A.MultiContentObjectDataFactory(contentObjectDataFactory, _commandManager));
            _timelineCloneEditor.Editor.UpdatePropertyInspector = HandleTimelineUpdatePropertyInspector;
        }

        private Sympholight.PropertyEditor.ContentModel.ContentObjectDataFactory CreateContentObjectDataFactory(ContentObjectPropertyEditor grid)
        {
            return new Sympholight.PropertyEditor.ContentModel.ContentObjectDataFactory(grid, ((EngineCore)_frontend.Backend.Core.Engine).RuntimeContent, _timelineCloneEditor,
                Torverex.Content.Model.LayeredEffect.Class, true, true, _commandManager, A.RibbonTabSwitcher.FocusContent, new[] { Torverex.Content.Model.Scenes.ContentScene.Class },
                true, IoC.Get<Torverex.VideoInput.Contracts.Providers.IVideoSourcesInShowProvider>());
        }

        #endregion Constructor

        #region Layout

        internal Grid MainGrid;
        internal Grid LayoutSlot;
        internal System.Windows.Controls.MenuItem Disable3dConsoleMenu;
        internal System.Windows.Controls.MenuItem Disable3dFrameworkOutputMenu;
        internal System.Windows.Controls.MenuItem DiagnosticControl;
        internal System.Windows.Controls.Primitives.ToggleButton LightPreview;
        internal System.Windows.Controls.Primitives.ToggleButton ContentTree;
        internal TabControl Tabs;
        internal TabItem SetupTab;
        internal TabDockSite SetupDockSite;
        internal ToolWindowContainer ProjectSetupContainer;
        private ToolWindow _projectSetupToolWindow;
        internal ProjectSetupControllers _treeController;
        internal SympholightInstanceControl InstanceControl;
        internal ToolWindowContainer DeviceLibraryContainer;
        internal DeviceLibraryTree DeviceLibrary;
        internal TextBlock SetupPreviewHeader;
        internal WaveCanvas Wave3DViewport;
        internal System.Windows.Controls.ComboBox SetupViewModeComboBox;
        internal System.Windows.Controls.RadioButton BuildMode;
        internal System.Windows.Controls.RadioButton PatchMode;
        internal System.Windows.Controls.RadioButton ImageEditingMode;
        internal System.Windows.Controls.RadioButton TestMode;
        internal System.Windows.Controls.ToolBar EditToolBar;
        internal System.Windows.Controls.RadioButton SeBtn;
        internal ExtendedSplitButton SelectionSplitButton;
        internal System.Windows.Controls.TextBox _zoomTextbox;
        internal System.Windows.Controls.TextBox _angleTextbox;
        internal System.Windows.Controls.Primitives.ToggleButton GridToggleButton;
        internal System.Windows.Controls.Primitives.ToggleButton SnapToggleButton;
        internal ExtendedPopupButton AlignPopupButton;
        internal ExtendedPopupButton DistributePopupButton;
        internal ExtendedPopupButton SpacePopupButton;
        internal System.Windows.Controls.ToolBar PatchToolBar;
        internal ExtendedPopupButton RowAddressingPopupButton;
        internal ExtendedPopupButton ColumnAddressingPopupButton;
        internal ExtendedPopupButton RowSnakeAddressingPopupButton;
        internal ExtendedPopupButton ColumnSnakeAddressingPopupButton;
        internal System.Windows.Controls.ToolBar ElementToolBar;
        internal System.Windows.Controls.Button RemoveElementButton;
        internal System.Windows.Controls.ToolBar ViewToolBar;
        internal ToolWindowContainer DaliRdmContainer;
        internal DaliVirtualDevicesView DaliVirtualDevices;
        internal RdmAreaView RdmView;
        internal ToolWindowContainer ShowDeviceContainer;
        internal ToolWindow ShowDeviceToolWindow;
        internal Sympholight.ShowDeviceTree.TreeListBox ShowDeviceList;
        internal ToolWindowContainer SetupPropertiesContainer;
        internal ContentObjectPropertyEditor PropertyEditor;
        internal TabItem ContentTabItem;
        internal TabDockSite ContentDockSite;
        internal TextBlock ContentPreviewHeader;
        internal WaveCanvas ContentWave3DViewport;
        internal System.Windows.Controls.ComboBox ContentViewModeComboBox;
        internal System.Windows.Controls.Primitives.ToggleButton ContentToggleButton;
        internal ExtendedPopupButton ContentPopupButton;
        internal ToolWindowContainer TimelineContainer;
        internal ToolWindow TimelineToolWindow;
        internal TimeLineControl TimeLineView;
        internal ToolWindow SceneEditorToolWindow;
        internal SceneEditorWindow SceneEditor;
        internal ToolWindowContainer ContentLibraryContainer;
        internal ToolWindow TemplateTreeToolWindow;
        internal TemplateTreeControl TemplateTree;
        internal ToolWindow MediaLibraryToolWindow;
        internal MediaLibraryListBoxControl MediaLibraryList;
        internal ToolWindow SceneTreeToolWindow;
        internal Sympholight.ContentTab.Scenes.SceneTree.TreeListBox SceneTreeList;
        internal ToolWindow SourceEffectsToolWindow;
        internal System.Windows.Controls.TreeView SourceEffectsTree;
        internal ToolWindowContainer ContentPropertiesContainer;
        internal ToolWindow ContentPropertiesToolWindow;
        internal ContentObjectPropertyEditor ContentPropertyEditor;
        internal TabItem AutomationTab;
        internal TabControl AutomationTabs;
        internal TabItem WorkflowTabItem;
        internal WorkFlowEditorView WorkflowEditor;
        internal TabItem ScriptingTabItem;
        internal ScriptingWindow ScriptingEditor;
        internal TabItem ActionPadTabItem;
        internal GuiEditorWindow ActionPadEditor;
        internal TabItem OutputTabItem;
        internal TabDockSite OutputDockSite;
        internal ToolWindowContainer DmxOutputContainer;
        internal ToolWindow DmxOutputToolWindow;
        internal DmxOutputGrid DmxOutputView;
        internal TextBlock OutputPreviewHeader;
        internal WaveCanvas OutputWave3DViewport;
        internal System.Windows.Controls.ComboBox OutputViewModeComboBox;
        internal ExtendedPopupButton OutputPopupButton;
        internal ToolWindowContainer SequencesContainer;
        internal ToolWindow SequencesToolWindow;
        internal SequencesListBoxControl SequencesList;
        internal TabItem LogTabItem;
        internal LogView LogViewControl;
        internal Canvas StatusCanvas;

        /// <summary>
        /// Builds the layout of the main window and connects its events.
        /// </summary>
        private void InitializeComponent()
        {
            this.Closing += HandleEventWindowClosing;
            this.Loaded += HandleWindowLoaded;
            this.Initialized += HandleMainWindowInitialized;
            this.MouseWheel += HandleMainWindowMouseWheel;
            this.PreviewKeyUp += HandleMainWindowPreviewKeyUp;
            this.StateChanged += HandleWindowStateChanged;

            var resetViewButton = new RibbonButton();
            resetViewButton.Click += HandleBtnResetView;
            var changeResetViewPositionButton = new RibbonButton();
            changeResetViewPositionButton.Click += HandleBtnChangeResetViewPosition;

            MainGrid = new Grid();
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.RowDefinitions.Add(new RowDefinition());
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainGrid.PreviewDragEnter += HandleMainWindowGridPreviewDragEnter;
            MainGrid.PreviewDragOver += HandleMainWindowGridPreviewDragOver;
            MainGrid.PreviewDrop += HandleMainWindowGridPreviewDrop;
            this.Content = MainGrid;

            var viewButtons = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            viewButtons.Children.Add(resetViewButton);
            viewButtons.Children.Add(changeResetViewPositionButton);
            MainGrid.Children.Add(viewButtons);

            LayoutSlot = new Grid();
            for (int i = 0; i < 4; i++)
            {
                LayoutSlot.ColumnDefinitions.Add(new ColumnDefinition());
            }
            Grid.SetRow(LayoutSlot, 1);
            MainGrid.Children.Add(LayoutSlot);

            var debugMenuItem = new System.Windows.Controls.MenuItem();
            debugMenuItem.Items.Add(CreateMenuItem(ExportShowForReddis));
            debugMenuItem.Items.Add(CreateMenuItem(GenerateRandomSensorDataClicked));
            debugMenuItem.Items.Add(CreateMenuItem(PrintPropertyDesc));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix1));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix2));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix3));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix4));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix5));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix6));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix7));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix8));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix9));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix10));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix11));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix12));
            debugMenuItem.Items.Add(CreateMenuItem(BtnCreateFaderMatrix13));
            debugMenuItem.Items.Add(CreateMenuItem(DebugPrintWires));
            debugMenuItem.Items.Add(CreateMenuItem(DebugPrintContent));
            debugMenuItem.Items.Add(CreateMenuItem(DebugPrintCommandStack));
            debugMenuItem.Items.Add(CreateMenuItem(Debug3DWriteBuffers));
            debugMenuItem.Items.Add(CreateMenuItem(Debug3DCopyEntityList));
            debugMenuItem.Items.Add(CreateMenuItem(Debug3DThrowException));
            debugMenuItem.Items.Add(CreateMenuItem(DebugThreadAccessViolation));
            debugMenuItem.Items.Add(CreateMenuItem(Debug3DTryAddOnLayoutChange));
            debugMenuItem.Items.Add(CreateMenuItem(DebugWireModelEmpty));
            debugMenuItem.Items.Add(CreateMenuItem(DebugResetWireRenderer));
            debugMenuItem.Items.Add(CreateMenuItem(DebugGenerate100Toasts));

            var disable3DControlMenuItem = new System.Windows.Controls.MenuItem { IsCheckable = true };
            disable3DControlMenuItem.Checked += Disable3DControl;
            disable3DControlMenuItem.Unchecked += Enable3DControl;
            debugMenuItem.Items.Add(disable3DControlMenuItem);

            var disablePlayerControlMenuItem = new System.Windows.Controls.MenuItem { IsCheckable = true };
            disablePlayerControlMenuItem.Checked += DisablePlayerControl;
            disablePlayerControlMenuItem.Unchecked += EnablePlayerControl;
            debugMenuItem.Items.Add(disablePlayerControlMenuItem);

            debugMenuItem.Items.Add(CreateMenuItem(DebugCreateDmxUniverse));
            debugMenuItem.Items.Add(CreateMenuItem(DebugCreateDaliLine));
            debugMenuItem.Items.Add(CreateMenuItem(DebugPerformUpdate));

            Disable3dConsoleMenu = new System.Windows.Controls.MenuItem();
            debugMenuItem.Items.Add(Disable3dConsoleMenu);
            Disable3dFrameworkOutputMenu = new System.Windows.Controls.MenuItem();
            debugMenuItem.Items.Add(Disable3dFrameworkOutputMenu);
            DiagnosticControl = new System.Windows.Controls.MenuItem { Visibility = Visibility.Collapsed };
            debugMenuItem.Items.Add(DiagnosticControl);

            var menu = new System.Windows.Controls.Menu();
            menu.Items.Add(debugMenuItem);
            LayoutSlot.Children.Add(menu);

            LightPreview = new System.Windows.Controls.Primitives.ToggleButton();
            ContentTree = new System.Windows.Controls.Primitives.ToggleButton();
            var previewToggles = new System.Windows.Controls.StackPanel();
            previewToggles.Children.Add(LightPreview);
            previewToggles.Children.Add(ContentTree);
            Grid.SetColumn(previewToggles, 1);
            LayoutSlot.Children.Add(previewToggles);

            Tabs = new TabControl();
            Tabs.SelectionChanged += TabsSelectionChanged;
            Grid.SetColumn(Tabs, 2);
            Grid.SetColumnSpan(Tabs, 2);
            LayoutSlot.Children.Add(Tabs);

            Tabs.Items.Add(BuildSetupTab());
            Tabs.Items.Add(BuildContentTab());
            Tabs.Items.Add(BuildAutomationTab());
            Tabs.Items.Add(BuildOutputTab());

            LogTabItem = new TabItem();
            LogViewControl = new LogView();
            LogTabItem.Content = LogViewControl;
            Tabs.Items.Add(LogTabItem);

            StatusCanvas = new Canvas();
            Grid.SetRow(StatusCanvas, 2);
            MainGrid.Children.Add(StatusCanvas);
        }

        /// <summary>
        /// Builds the tab in which the project is set up and patched.
        /// </summary>
        private TabItem BuildSetupTab()
        {
            SetupTab = new TabItem();
            SetupDockSite = new TabDockSite();
            SetupTab.Content = SetupDockSite;

            var setupSplit = new SplitContainer();
            SetupDockSite.Child = setupSplit;

            ProjectSetupContainer = new ToolWindowContainer();
            _projectSetupToolWindow = new ToolWindow();
            _projectSetupToolWindow.IsVisibleChanged += HandleProjectSetupTreeControllersIsVisibleChanged;
            var projectSetupPanel = new System.Windows.Controls.StackPanel();
            _treeController = new ProjectSetupControllers();
            InstanceControl = new SympholightInstanceControl();
            projectSetupPanel.Children.Add(_treeController);
            projectSetupPanel.Children.Add(InstanceControl);
            _projectSetupToolWindow.Content = projectSetupPanel;
            ProjectSetupContainer.Items.Add(_projectSetupToolWindow);
            setupSplit.Children.Add(ProjectSetupContainer);

            DeviceLibraryContainer = new ToolWindowContainer();
            DeviceLibrary = new DeviceLibraryTree();
            DeviceLibraryContainer.Items.Add(CreateToolWindow(DeviceLibrary));
            setupSplit.Children.Add(DeviceLibraryContainer);

            SetupPreviewHeader = new TextBlock();
            Wave3DViewport = new WaveCanvas();
            SetupViewModeComboBox = new System.Windows.Controls.ComboBox();

            BuildMode = new System.Windows.Controls.RadioButton();
            BuildMode.Checked += HandleBuildModeButtonClick;
            PatchMode = new System.Windows.Controls.RadioButton();
            PatchMode.Checked += HandlePatchModeButtonClick;
            ImageEditingMode = new System.Windows.Controls.RadioButton();
            ImageEditingMode.Checked += HandleImageEditingModeButtonClick;
            TestMode = new System.Windows.Controls.RadioButton();
            TestMode.Checked += HandleTestModeChecked;
            TestMode.Unchecked += HandleTestModeUnchecked;
            var modePanel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            modePanel.Children.Add(BuildMode);
            modePanel.Children.Add(PatchMode);
            modePanel.Children.Add(ImageEditingMode);
            modePanel.Children.Add(TestMode);

            EditToolBar = new System.Windows.Controls.ToolBar();
            SeBtn = new System.Windows.Controls.RadioButton();
            SeBtn.PreviewMouseLeftButtonDown += HandleMoveScaleRotatePreviewMouseLeftButtonDown;
            EditToolBar.Items.Add(SeBtn);
            SelectionSplitButton = new ExtendedSplitButton();
            EditToolBar.Items.Add(SelectionSplitButton);
            _zoomTextbox = new System.Windows.Controls.TextBox();
            EditToolBar.Items.Add(_zoomTextbox);
            _angleTextbox = new System.Windows.Controls.TextBox();
            EditToolBar.Items.Add(_angleTextbox);
            GridToggleButton = new System.Windows.Controls.Primitives.ToggleButton();
            EditToolBar.Items.Add(GridToggleButton);
            SnapToggleButton = new System.Windows.Controls.Primitives.ToggleButton();
            EditToolBar.Items.Add(SnapToggleButton);
            AlignPopupButton = new ExtendedPopupButton();
            EditToolBar.Items.Add(AlignPopupButton);
            DistributePopupButton = new ExtendedPopupButton();
            EditToolBar.Items.Add(DistributePopupButton);
            SpacePopupButton = new ExtendedPopupButton();
            EditToolBar.Items.Add(SpacePopupButton);

            PatchToolBar = new System.Windows.Controls.ToolBar();
            var patchMoveButton = new System.Windows.Controls.RadioButton();
            patchMoveButton.PreviewMouseLeftButtonDown += HandleMoveScaleRotatePreviewMouseLeftButtonDown;
            PatchToolBar.Items.Add(patchMoveButton);
            RowAddressingPopupButton = new ExtendedPopupButton();
            PatchToolBar.Items.Add(RowAddressingPopupButton);
            ColumnAddressingPopupButton = new ExtendedPopupButton();
            PatchToolBar.Items.Add(ColumnAddressingPopupButton);
            RowSnakeAddressingPopupButton = new ExtendedPopupButton();
            PatchToolBar.Items.Add(RowSnakeAddressingPopupButton);
            ColumnSnakeAddressingPopupButton = new ExtendedPopupButton();
            PatchToolBar.Items.Add(ColumnSnakeAddressingPopupButton);

            ElementToolBar = new System.Windows.Controls.ToolBar();
            var addImageButton = new System.Windows.Controls.Button();
            addImageButton.Click += LayoutAddImageCmdExecuted;
            ElementToolBar.Items.Add(addImageButton);
            var addLabelButton = new System.Windows.Controls.Button();
            addLabelButton.Click += LayoutAddLabelCmdExecuted;
            ElementToolBar.Items.Add(addLabelButton);
            RemoveElementButton = new System.Windows.Controls.Button();
            ElementToolBar.Items.Add(RemoveElementButton);

            ViewToolBar = new System.Windows.Controls.ToolBar();

            setupSplit.Children.Add(CreateWorkspace(SetupPreviewHeader, SetupViewModeComboBox, modePanel, EditToolBar, PatchToolBar, ElementToolBar, ViewToolBar, Wave3DViewport));

            DaliRdmContainer = new ToolWindowContainer();
            DaliVirtualDevices = new DaliVirtualDevicesView();
            DaliRdmContainer.Items.Add(CreateToolWindow(DaliVirtualDevices));
            RdmView = new RdmAreaView();
            DaliRdmContainer.Items.Add(CreateToolWindow(RdmView));
            setupSplit.Children.Add(DaliRdmContainer);

            ShowDeviceContainer = new ToolWindowContainer();
            ShowDeviceList = new Sympholight.ShowDeviceTree.TreeListBox();
            ShowDeviceToolWindow = CreateToolWindow(ShowDeviceList);
            ShowDeviceContainer.Items.Add(ShowDeviceToolWindow);
            setupSplit.Children.Add(ShowDeviceContainer);

            SetupPropertiesContainer = new ToolWindowContainer();
            PropertyEditor = new ContentObjectPropertyEditor();
            SetupPropertiesContainer.Items.Add(CreateToolWindow(PropertyEditor));
            setupSplit.Children.Add(SetupPropertiesContainer);

            return SetupTab;
        }

        /// <summary>
        /// Builds the tab in which scenes, timelines and media are edited.
        /// </summary>
        private TabItem BuildContentTab()
        {
            ContentTabItem = new TabItem();
            ContentDockSite = new TabDockSite();
            ContentTabItem.Content = ContentDockSite;

            var contentSplit = new SplitContainer();
            ContentDockSite.Child = contentSplit;

            ContentPreviewHeader = new TextBlock();
            ContentWave3DViewport = new WaveCanvas();
            ContentViewModeComboBox = new System.Windows.Controls.ComboBox();
            ContentToggleButton = new System.Windows.Controls.Primitives.ToggleButton();
            ContentPopupButton = new ExtendedPopupButton();
            contentSplit.Children.Add(CreateWorkspace(ContentPreviewHeader, ContentViewModeComboBox, ContentToggleButton, ContentPopupButton, ContentWave3DViewport));

            TimelineContainer = new ToolWindowContainer();
            TimeLineView = new TimeLineControl();
            TimelineToolWindow = CreateToolWindow(TimeLineView);
            TimelineToolWindow.IsVisibleChanged += HandleTimelineIsVisibleChanged;
            TimelineContainer.Items.Add(TimelineToolWindow);
            SceneEditor = new SceneEditorWindow();
            SceneEditorToolWindow = CreateToolWindow(SceneEditor);
            SceneEditorToolWindow.IsVisibleChanged += HandleSceneEditorIsVisibleChanged;
            TimelineContainer.Items.Add(SceneEditorToolWindow);
            contentSplit.Children.Add(TimelineContainer);

            ContentLibraryContainer = new ToolWindowContainer();
            TemplateTree = new TemplateTreeControl();
            TemplateTreeToolWindow = CreateToolWindow(TemplateTree);
            ContentLibraryContainer.Items.Add(TemplateTreeToolWindow);

            var smoothenVideoToggleButton = new System.Windows.Controls.Primitives.ToggleButton();
            smoothenVideoToggleButton.Checked += HandleSmoothenVideoToggleButtonCheckedChanged;
            smoothenVideoToggleButton.Unchecked += HandleSmoothenVideoToggleButtonCheckedChanged;
            var homepageLink = new Hyperlink();
            homepageLink.Click += HomepageLinkClicked;
            var homepageText = new TextBlock();
            homepageText.Inlines.Add(homepageLink);
            MediaLibraryList = new MediaLibraryListBoxControl();
            var mediaLibraryPanel = new DockPanel();
            DockPanel.SetDock(smoothenVideoToggleButton, System.Windows.Controls.Dock.Top);
            DockPanel.SetDock(homepageText, System.Windows.Controls.Dock.Top);
            mediaLibraryPanel.Children.Add(smoothenVideoToggleButton);
            mediaLibraryPanel.Children.Add(homepageText);
            mediaLibraryPanel.Children.Add(MediaLibraryList);
            MediaLibraryToolWindow = CreateToolWindow(mediaLibraryPanel);
            ContentLibraryContainer.Items.Add(MediaLibraryToolWindow);

            SceneTreeList = new Sympholight.ContentTab.Scenes.SceneTree.TreeListBox();
            SceneTreeToolWindow = CreateToolWindow(SceneTreeList);
            ContentLibraryContainer.Items.Add(SceneTreeToolWindow);

            SourceEffectsTree = new System.Windows.Controls.TreeView();
            SourceEffectsTree.PreviewMouseLeftButtonDown += SourceEffectsTreePreviewMouseLeftButtonDown;
            SourceEffectsTree.PreviewMouseLeftButtonUp += SourceEffectsTreePreviewMouseUp;
            SourceEffectsTree.PreviewMouseMove += SourceEffectsTreePreviewMouseMove;
            SourceEffectsToolWindow = CreateToolWindow(SourceEffectsTree);
            ContentLibraryContainer.Items.Add(SourceEffectsToolWindow);
            contentSplit.Children.Add(ContentLibraryContainer);

            ContentPropertiesContainer = new ToolWindowContainer();
            ContentPropertyEditor = new ContentObjectPropertyEditor();
            ContentPropertiesToolWindow = CreateToolWindow(ContentPropertyEditor);
            ContentPropertiesContainer.Items.Add(ContentPropertiesToolWindow);
            contentSplit.Children.Add(ContentPropertiesContainer);

            return ContentTabItem;
        }

        /// <summary>
        /// Builds the tab that holds the workflow, scripting and action pad editors.
        /// </summary>
        private TabItem BuildAutomationTab()
        {
            AutomationTab = new TabItem();
            AutomationTabs = new TabControl();
            AutomationTabs.SelectionChanged += HandleAutomationTabControlSelectionChanged;
            AutomationTab.Content = AutomationTabs;

            WorkflowTabItem = new TabItem();
            WorkflowEditor = new WorkFlowEditorView();
            // Workflow templates are kept as XML files beside the effect templates (no file names their folder).
            var workflowViewModel = new Sympholight.Workflow.ViewModel.WorkflowViewModel(Frontend.Backend.Models.DesignTimeWorkflowModel, _commandManager, A.RibbonTabSwitcher.FocusWorkflowDesigner,
                Frontend.Backend.PathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.AppDataPath, Torverex.Contracts.Internal.VersionedPath.Versioned, "WorkflowTemplates"), "xml", Frontend.Backend.Core.WorkflowTemplateImporter);
            WorkflowEditor.DataContext = workflowViewModel;
            // Read once the view's block library follows the template list.
            workflowViewModel.LoadTemplates();
            WorkflowTabItem.Content = WorkflowEditor;
            AutomationTabs.Items.Add(WorkflowTabItem);

            ScriptingTabItem = new TabItem();
            ScriptingEditor = new ScriptingWindow();
            ScriptingTabItem.Content = ScriptingEditor;
            AutomationTabs.Items.Add(ScriptingTabItem);

            ActionPadTabItem = new TabItem();
            ActionPadEditor = new GuiEditorWindow();
            // The editor's web files are unpacked where the core's ActionPad handler serves its pages from (the core's package folder).
            ActionPadEditor.Initialize(Frontend.Backend.Core.ActionPadLibrary, Frontend.Backend.Core.MediaManager, Frontend.Backend.Core.ShowFileManager,
                new GuiEditorConfiguration(Frontend.Backend.PathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.Temp, Torverex.Contracts.Internal.VersionedPath.Exclusive, "PackageManager"),
                    Frontend.Backend.Configuration.WebserverIpAddress, Frontend.Backend.Configuration.WebserverPort), _commandManager, A.RibbonTabSwitcher.FocusGuiEditor);
            ActionPadTabItem.Content = ActionPadEditor;
            AutomationTabs.Items.Add(ActionPadTabItem);

            return AutomationTab;
        }

        /// <summary>
        /// Builds the tab that shows the DMX output and the sequences.
        /// </summary>
        private TabItem BuildOutputTab()
        {
            OutputTabItem = new TabItem();
            OutputDockSite = new TabDockSite();
            OutputTabItem.Content = OutputDockSite;

            var outputSplit = new SplitContainer();
            OutputDockSite.Child = outputSplit;

            DmxOutputContainer = new ToolWindowContainer();
            DmxOutputView = new DmxOutputGrid();
            DmxOutputToolWindow = CreateToolWindow(DmxOutputView);
            DmxOutputContainer.Items.Add(DmxOutputToolWindow);
            outputSplit.Children.Add(DmxOutputContainer);

            OutputPreviewHeader = new TextBlock();
            OutputWave3DViewport = new WaveCanvas();
            OutputViewModeComboBox = new System.Windows.Controls.ComboBox();
            OutputPopupButton = new ExtendedPopupButton();
            outputSplit.Children.Add(CreateWorkspace(OutputPreviewHeader, OutputViewModeComboBox, OutputPopupButton, OutputWave3DViewport));

            SequencesContainer = new ToolWindowContainer();
            SequencesList = new SequencesListBoxControl();
            SequencesToolWindow = CreateToolWindow(SequencesList);
            SequencesContainer.Items.Add(SequencesToolWindow);
            outputSplit.Children.Add(SequencesContainer);

            return OutputTabItem;
        }

        private static System.Windows.Controls.MenuItem CreateMenuItem(RoutedEventHandler click)
        {
            var menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Click += click;
            return menuItem;
        }

        private static ToolWindow CreateToolWindow(object content)
        {
            return new ToolWindow { Content = content };
        }

        /// <summary>
        /// Stacks the given elements on top of each other, the last one fills the remaining space.
        /// </summary>
        private static Workspace CreateWorkspace(params UIElement[] elements)
        {
            var panel = new DockPanel();
            foreach (var element in elements)
            {
                DockPanel.SetDock(element, System.Windows.Controls.Dock.Top);
                panel.Children.Add(element);
            }
            return new Workspace { Content = panel };
        }

        #endregion Layout

        #region Initialization

        /// <summary>
        /// Initializes the commands that our main window uses and their key gestures.
        /// </summary>
        private void InitializeCommands()
        {
            _resetViewCommand.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));
            _addGroupCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            _layoutAddImageCommand.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));
            _layoutAddLabelCommand.InputGestures.Add(new KeyGesture(Key.T, ModifierKeys.Control));
            _layoutRemoveElementCommand.InputGestures.Add(new KeyGesture(Key.Delete));
            _createGroupCommand.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
            _copyCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            _pasteCommand.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));

            _onCancelEditGroupCommand.InputGestures.Add(new KeyGesture(Key.Escape));
            _onExitEditGroupCommand.InputGestures.Add(new KeyGesture(Key.Escape, ModifierKeys.Control));
            _togglePlayPauseCommand.InputGestures.Add(new KeyGesture(Key.Space));
            _stopCommand.InputGestures.Add(new KeyGesture(Key.Space, ModifierKeys.Control));

            var bg = new CommandBinding(ApplicationCommands.New);
            this.CommandBindings.Add(bg);
            bg.Executed += NewShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Open);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Save);
            this.CommandBindings.Add(bg);
            bg.Executed += SaveShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.SaveAs);
            this.CommandBindings.Add(bg);
            bg.Executed += SaveShowAsCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Close);
            this.CommandBindings.Add(bg);
            bg.Executed += CloseApplication;

            bg = new CommandBinding(ApplicationCommands.Undo, this.UndoCmdExecuted, this.UndoCmdCanExecute);
            this.CommandBindings.Add(bg);
            bg = new CommandBinding(ApplicationCommands.Redo, this.RedoCmdExecuted, this.RedoCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(ApplicationCommands.Help);
            this.CommandBindings.Add(bg);
            bg.Executed += HelpCmdExecuted;

            bg = new CommandBinding(_resetViewCommand, this.ResetViewCmdExecuted, this.ResetViewCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.ImportPatch);
            this.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(MainCommands.ExportPatch);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(MainCommands.ExportProject);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(MainCommands.ConfigureBackup);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(MainCommands.BackupReuploadShow, this.BackupReuploadShowExecuted, this.BackupReuploadShowCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.BackupGiveControlBack, this.BackupGiveControlBackExecuted, this.BackupGiveControlBackCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.BackupReset, this.BackupResetExecuted, this.BackupResetCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.OpenSettingsDialog);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.OpenBulkChangeDialog);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.ConfigureKeyboardShortcuts);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowScriptingHelp);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowScriptingHelpCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowAboutDialog);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowWhatsNewDialog, this.ShowWhatsNewDialogCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.ShowLicenseOverviewWindow);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowFirstStepsDmxDialog);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowFirstStepsDmxDialogCmdExecuted;

            bg = new CommandBinding(_addGroupCommand, this.AddGroupCmdExecute, this.AddGroupCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddImageCommand, this.LayoutAddImageCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddLabelCommand, this.LayoutAddLabelCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_createGroupCommand, this.CreateGroupCmdExecuted, this.CreateGroupCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_onCancelEditGroupCommand, this.OnCancelEditGroupCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_onExitEditGroupCommand, this.OnExitEditGroupCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_togglePlayPauseCommand, this.TogglePlayPauseCommandExecuted, this.TogglePlayPauseCommandCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(_stopCommand, this.StopCommandExecuted, this.StopCommandCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(ApplicationCommands.New);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += NewShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Open);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Save);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += SaveShowCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.SaveAs);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += SaveShowAsCmdExecuted;

            bg = new CommandBinding(ApplicationCommands.Close);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += CloseApplication;

            bg = new CommandBinding(ApplicationCommands.Help);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += HelpCmdExecuted;

            bg = new CommandBinding(_resetViewCommand, this.ResetViewCmdExecuted, this.ResetViewCanExecute);
            this.LayoutSlot.CommandBindings.Add(bg);

            bg = new CommandBinding(MainCommands.ImportPatch);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(MainCommands.ExportPatch);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(MainCommands.ExportProject);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(MainCommands.ConfigureBackup);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(MainCommands.OpenSettingsDialog);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.OpenBulkChangeDialog);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.ConfigureKeyboardShortcuts);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowAboutDialog);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowWhatsNewDialog);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowWhatsNewDialogCmdExecuted;

            bg = new CommandBinding(MainCommands.ShowLicenseOverviewWindow);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.LayoutRemoveElementCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute));

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignLeft, this.LayoutAlignLeftCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignRight, this.LayoutAlignRightCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignTop, this.LayoutAlignTopCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignBottom, this.LayoutAlignBottomCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignHorizontalCenter, this.LayoutAlignHorizontalCenterCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutAlignVerticalCenter, this.LayoutAlignVerticalCenterCmdExecuted));

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutSpaceHorizontally, this.LayoutSpaceHorizontallyCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutSpaceVertically, this.LayoutSpaceVerticallyCmdExecuted));

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeLeft, this.LayoutDistributeLeftCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeRight, this.LayoutDistributeRightCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeTop, this.LayoutDistributeTopCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeBottom, this.LayoutDistributeBottomCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeHorizontalCenter, this.LayoutDistributeHorizontalCenterCmdExecuted));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.LayoutDistributeVerticalCenter, this.LayoutDistributeVerticalCenterCmdExecuted));

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseTopLeft, this.PatchAddressRowwiseTopLeftExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseTopRight, this.PatchAddressRowwiseTopRightExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseBottomLeft, this.PatchAddressRowwiseBottomLeftExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseBottomRight, this.PatchAddressRowwiseBottomRightExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseTopLeft, this.PatchAddressColumnwiseTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseTopRight, this.PatchAddressColumnwiseTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseBottomLeft, this.PatchAddressColumnwiseBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseBottomRight, this.PatchAddressColumnwiseBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseSnakeTopLeft, this.PatchAddressRowwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseSnakeTopRight, this.PatchAddressRowwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseSnakeBottomLeft, this.PatchAddressRowwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressRowwiseSnakeBottomRight, this.PatchAddressRowwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseSnakeTopLeft, this.PatchAddressColumnwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseSnakeTopRight, this.PatchAddressColumnwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseSnakeBottomLeft, this.PatchAddressColumnwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.PatchAddressColumnwiseSnakeBottomRight, this.PatchAddressColumnwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.RemovePatchingSelection, this.RemovePatchingSelectionCmdExecuted, this.RemovePatchingSelectionCmdCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.RemovePatchingLayout, this.RemovePatchingLayoutCmdExecuted, this.RemovePatchingLayoutCmdCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(MainCommands.RemovePatchingAll, this.RemovePatchingAllCmdExecuted, this.RemovePatchingAllCmdCanExecute));

            this.SetupDockSite.CommandBindings.Add(new CommandBinding(_copyCommand, this.CopyCmdExecuted, this.CopyCmdCanExecute));
            this.SetupDockSite.CommandBindings.Add(new CommandBinding(_pasteCommand, this.PasteCmdExecuted, this.PasteCmdCanExecute));

            bg = new CommandBinding(_copyCommand, this.CopyCmdExecuted, this.CopyCmdCanExecute);
            this.Wave3DViewport.CommandBindings.Add(bg);

            bg = new CommandBinding(_pasteCommand, this.PasteCmdExecuted, this.PasteCmdCanExecute);
            this.Wave3DViewport.CommandBindings.Add(bg);

            bg = new CommandBinding(_addKeyframingCommand, this.OnAddKeyframingExecute, this.OnAddKeyframingCanExecute);
            this.ContentPropertiesToolWindow.CommandBindings.Add(bg);
        }

        #endregion Initialization

        #region Drag & Drop

        /// <summary>
        /// Verifies whether a file is draggable or not.
        /// </summary>
        /// <param name="data">The dataobject.</param>
        /// <returns>True if the file has an extension that is draggable.</returns>
        private static bool IsDraggable(IDataObject data)
        {
            bool retVal = false;
            foreach (var extension in new[] { Properties.Resources.ShowUploadDialog_ProjectFileExt })
            if (data.GetDataPresent(DataFormats.FileDrop) && ((string[])data.GetData(DataFormats.FileDrop))[0].ToLower().EndsWith(extension))
            {
                retVal = true;
                break;
            }
            return retVal;
        }

        /// <summary>
        /// Completes the drag and drop process and handles the file being dropped.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            e.Handled = true;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                foreach (var path in (string[])e.Data.GetData(DataFormats.FileDrop))
                    _frontend.Backend.Core.ShowFileManager.LoadFromFile(path.Trim());
            base.OnDrop(e);
        }

        #endregion Drag & Drop

        #region Play/Pause/Stop command

        // Space and Ctrl+Space play, pause and stop the timeline's preview player.
        private void TogglePlayPauseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TimeLineView.TogglePlaySequence();
        }

        private void TogglePlayPauseCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TimeLineView.CanToggleSequencePlayPause();
            e.Handled = true;
        }

        private void StopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TimeLineView.StopPlayer();
        }

        private void StopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = TimeLineView.IsSomethingPlaying();
            e.Handled = true;
        }

        #endregion Play/Pause/Stop command

        #region General commands
        
        public void CloseApplication(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        public void NewShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _frontend.Backend.Core.ShowFileManager.CreateNewShow();
        }

        public void OpenShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) == true) _frontend.Backend.Core.ShowFileManager.LoadFromFile(dialog.FileName);
            e.Handled = true;
        }
        
        public void SaveShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SaveShowAsCmdExecuted(sender, e);
        }

        public void SaveShowAsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new SaveFileDialog();
            if (dialog.ShowDialog(this) == true)
                using (var stream = File.Create(dialog.FileName))
                    _frontend.Backend.Core.ShowFileManager.SaveToStream(stream, false, false, showFileName: dialog.FileName);
            e.Handled = true;
        }
      
        private void HelpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void UndoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _commandManager.Undo();
            e.Handled = true;
        }

        private void UndoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _commandManager.CanUndo;
            e.Handled = true;
        }

        private void RedoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _commandManager.Redo();
            e.Handled = true;
        }

        private void RedoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _commandManager.CanRedo;
            e.Handled = true;
        }

        #endregion
        #region Setup Commands

        private void ImportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A patch file of the program is merged into the open show by the show file manager, a patch document by its importer.
            var dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) == true)
            {
                if (Path.GetExtension(dialog.FileName).Equals(SympholightCore.ShowManagement.Persistence.ShowFileManager.FileExtensionPatchOnly, StringComparison.OrdinalIgnoreCase))
                    _frontend.Backend.Core.ShowFileManager.LoadFromFile(dialog.FileName);
                else
                    new SympholightCore.ShowManagement.Persistence.PatchelorDocImporter(_frontend.Backend.Models.SystemModel, _frontend.Backend.Models.LayoutModel, _frontend.Backend.Core.ShowFileManager).Import(dialog.FileName);
            }
            e.Handled = true;
        }

        private void ExportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A patch holds the system, layout and wire models (as the patch document importer makes one).
            var dialog = new SaveFileDialog { DefaultExt = SympholightCore.ShowManagement.Persistence.ShowFileManager.FileExtensionPatchOnly };
            if (dialog.ShowDialog(this) == true)
                using (var stream = File.Create(dialog.FileName))
                    _frontend.Backend.Core.ShowFileManager.SaveToStream(stream, false, false, null,
                        new Torverex.Scripting.Compatibility.IEditableModel[] { (Torverex.Scripting.Compatibility.IEditableModel)_frontend.Backend.Models.SystemModel, _frontend.Backend.Models.LayoutModel, WireModel });
            e.Handled = true;
        }

        private static void ExportProjectCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            new ExportShowDialog { Owner = Application.Current.MainWindow }.ShowDialog();
            e.Handled = true;
        }
        #endregion

        #region Options Commands
        /// <summary>
        /// Switches to the setup tab and focuses on the project setup.
        /// </summary>
        private void ConfigureBackupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var configuration = _frontend.Backend.Configuration;
            var backupManager = _frontend.Backend.Core.BackupManager;
            // Saved settings reach the running backup manager as the core's backup settings page hands them on.
            new BackupConfigWindow(configuration, _frontend.Backend.PathHelper) { Owner = this, ApplyConfigration = () =>
            {
                backupManager.Enabled = false;
                backupManager.IsMaster = configuration.IsBackupMaster;
                backupManager.PartnerAddress = configuration.GetBackupPartnerAddress();
                backupManager.ShowFile = configuration.BackupProjectFilePath;
                backupManager.Enabled = configuration.IsBackupEnabled;
            } }.ShowDialog();
            e.Handled = true;
        }

        private void BackupReuploadShowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _frontend.Backend.Core.BackupManager.Enabled;
            e.Handled = true;
        }

        private void BackupReuploadShowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _frontend.Backend.Core.BackupManager.ReuploadShow();
            e.Handled = true;
        }

        private void BackupGiveControlBackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _frontend.Backend.Core.BackupManager.Enabled;
            e.Handled = true;
        }

        private void BackupGiveControlBackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _frontend.Backend.Core.BackupManager.GiveControlBack();
            e.Handled = true;
        }

        private void BackupResetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _frontend.Backend.Core.BackupManager.Enabled;
            e.Handled = true;
        }

        private void BackupResetExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _frontend.Backend.Core.BackupManager.Reset();
            e.Handled = true;
        }

        #endregion

        #region Dialogs
        /// <summary>
        /// Shows the settings dialog, dismantles all timeline entries and stops any video playing.
        /// </summary>
        private void OpenSettingsDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (new ApplicationSettingsWindow(_frontend.Backend.Configuration, _frontend.Backend.PathHelper) { Owner = this }.ShowDialog() == true)
            {
                // New items take the saved default fade times, as the constructor hands them on.
                _frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForEffects = Sympholight.Properties.Settings.Default.DefaultFadeTimesForEffects.Ticks / TimeSpan.TicksPerSecond;
                _frontend.Backend.Core.ContentModelObserver.DefaultFadeTimesForMedia = Sympholight.Properties.Settings.Default.DefaultFadeTimesForMedia.Ticks / TimeSpan.TicksPerSecond;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Opens the dialog for bulk editing.
        /// </summary>
        private void OpenBulkChangeDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var bulkChangeDialog = new BulkChangeDialog();
            bulkChangeDialog.Owner = Application.Current.MainWindow;
            bulkChangeDialog.Init(((EngineCore)Frontend.Backend.Core.Engine).RuntimeContent.RegisteredTypes, Frontend.Backend.Models.DesignTimeContent, CreateContentObjectDataFactory(bulkChangeDialog.PropGrid));
            bulkChangeDialog.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Shows the keyboard shortcuts dialog in case the user wants to remap our keyboard commands.
        /// </summary>
        private void ConfigureKeyboardShortcutsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var commandWindow = new Sympholight.KeyboardShortcutConfiguration.CommandProvider();
            commandWindow.Owner = Application.Current.MainWindow;
            if (commandWindow.ShowDialog() == true)
                Sympholight.KeyboardShortcutManager.CommandRegistry.SaveKeyGestures(Frontend.Backend.Core.PathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.User, Torverex.Contracts.Internal.VersionedPath.Configuration, "SympholightCommandKeyGestures.config"));
            e.Handled = true;
        }

        private void ShowScriptingHelpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WatchOnlineTutorial();
        }

        public static void WatchOnlineTutorial()
        {
            string defaultPath = Loc.Get("Help_Link_Scripting_Url");

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("explorer", '\"' + defaultPath + '\"');
            p.StartInfo.UseShellExecute = true;
            p.Start();
        }

        /// <summary>
        /// Displays the about window.
        /// </summary>
        private void ShowAboutDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            new AboutWindow(_frontend.Backend.Core.DirectXCapsUi) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Displays the what's new window.
        /// </summary>
        private void ShowWhatsNewDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            new WindowChanges { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Displays the license overview.
        /// </summary>
        private void ShowLicenseOverviewWindowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LicenseOverviewWindow lo = new LicenseOverviewWindow();
            lo.Owner = Application.Current.MainWindow;
            lo.ShowDialog();
        }

        /// <summary>
        /// Opens the getting started document for DMX.
        /// </summary>
        private void ShowFirstStepsDmxDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string sourceFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documentation", "Sympholight_TORVEREX-eDMX514_GettingStarted_002_EN.pdf");
                // A copy is opened, so a manual marked read-only or updated later does not stand in the way.
                string destinationFile = _frontend.Backend.PathHelper.GetPath(Torverex.Contracts.Internal.RootPathKind.Document, Torverex.Contracts.Internal.VersionedPath.None, System.IO.Path.GetFileName(sourceFile));

                System.IO.File.Copy(sourceFile, destinationFile, true);
                Process.Start(destinationFile);
            }
            catch (Exception ex)
            {
                _log.Info("Cannot open pdf file " + ex + " - " + ex.Message + " - " + ex.StackTrace);
            }
            e.Handled = true;
        }

        #endregion
        #region Project Preview


        #endregion Project Preview

        #region Layout Commands


        /// <summary>
        /// Command in which we add a new group.
        /// If we are editing a group and press create selection we go back to the layout and create a new group.
        /// </summary>
        private void AddGroupCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Verifies whether a patch is active or not.
        /// </summary>
        private void AddGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        public void LayoutAddImageCmdExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutAddLabelCmdExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
        #endregion Layout Commands

        #region Commands Patch Context Menu


        /// <summary>
        /// Deletes all selected elements.
        /// </summary>
        public void LayoutRemoveElementCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // As the 3D view deletes them: with their wires and the universes no longer used, one undo step.
            if (_selectionManager.Control3DSelectionIndices.Count > 0)
                Sympholight.Wave3D.CommandBehavior.DeleteFixturesFrom3DControl(_commandManager, _selectionManager, WaveCanvasConfiguration, _selectionManager.Control3DSelectionIndices.ToList());
            e.Handled = true;
        }
        /// <summary>
        /// Sets the CanExecute state of the layout remover button.
        /// </summary>
        public void LayoutRemoveElementCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selectionManager.Control3DSelectionIndices.Count > 0;
            e.Handled = true;
        }

        public void CreateGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selected elements become a group of the current layout (as the show tree makes one).
            _commandManager.RecordCommand(new Sympholight.Commands.Layouts.CreateLayoutGroupCommand(_layoutEditor.CurrentLayout, _selectionManager.Control3DSelectionIndices.ToList(), _selectionManager, default, default, A.RibbonTabSwitcher.FocusSetup));
            e.Handled = true;
        }

        public void CreateGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutEditor.CurrentLayout != null && _selectionManager.Control3DSelectionIndices.Count > 0;
            e.Handled = true;
        }

        private void OnCancelEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void OnExitEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public double LayoutTransformRotateAngle
        {
            get
            {
                return 0;
            }
        }

        #endregion Commands Patch Context Menu

        #region View-Layout Transfers
        #endregion View-Layout Transfers

        #region Preview Zoom
        /// <summary>
        /// Calculates scale between the previously selected zoom factor and the new one.
        /// </summary>
        private decimal CalcFactor(double sliderValue, decimal factor)
        {
            decimal sliderValueInDecimal = (decimal)sliderValue;
            decimal retVal = factor / (sliderValueInDecimal / 100);
            return retVal;
        }


        #endregion

        #region Preview Zoom Handling

        /// <summary>
        /// Handles the change of the zoom value.
        /// If ctrls pressed --> Then we can change the preview position without changing the zoom.
        /// If not pressed --> Then we change the zoom.
        /// </summary>
        private void HandleMainWindowMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        /// <summary>
        /// Changes the Zoom factor when pressing a specific key.
        /// </summary>
        private void HandleMainWindowPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Resets the preview view onto the whole layout (zoom, position).
        /// Triggered by hotkeys.
        /// </summary>
        private void ResetViewCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WaveCanvasConfiguration.Core.Game.CameraGoHome();
            e.Handled = true;
        }

        /// <summary>
        /// Changes the home position.
        /// </summary>
        private void HandleBtnChangeResetViewPosition(object sender, ExecuteRoutedEventArgs e)
        {
            WaveCanvasConfiguration.Core.Game.CameraSetHome();
        }

        /// <summary>
        /// Handles the click event of the btnResetView which lies within the zoom area of the menu.
        /// It resets our Zoom and position to the default settings.
        /// </summary>
        private void HandleBtnResetView(object sender, ExecuteRoutedEventArgs e)
        {
            WaveCanvasConfiguration.Core.Game.CameraGoHome();
            e.Handled = true;
        }

        /// <summary>
        /// Vetoes the resetViewOnLayout if no carrier is ready yet.
        /// </summary>
        private void ResetViewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WaveCanvasConfiguration.Core.Game?.Scene != null;
            e.Handled = true;
        }



        #endregion Previewzoom Handling

        #region Rotation Commands



        #endregion Rotation Commands

        #region Shape and Image Modes

        #endregion Shape and Image Modes

        #region IndicatorRefreshers








        #endregion IndicatorRefreshers

        /// <summary>
        /// Switches to the first tab whenever the closed tab is opened again.
        /// </summary>
        private void TabsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.SetupTab.Equals(Tabs.SelectedItem))
            {
                this._projectSetupToolWindow.Activate();
            }
        }

        #region WaveEngine Integration

        #region Nested types

        enum MouseWaveState : int
        {
            Up,
            Down
        }

        #endregion Nested types
        
        private MouseWaveState mouse3DState = MouseWaveState.Up;

        #endregion WaveEngine Integration

        #region Delete-On-Layout



        #endregion Delete-On-Layout

        #region StatusBar

        private void HomepageLinkClicked(object sender, RoutedEventArgs e)
        {
            Process.Start(Loc.Get("MainWindow_Statusbar_Homepage_Link_Url"));
            e.Handled = true;
        }

        #endregion StatusBar

        #region Closing

        /// <summary>
        /// Stops all background threads and saves the last used user configuration.
        /// </summary>
        private void HandleEventWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (this.Wave3DViewport.IsRunning)
                {
                   this.Wave3DViewport.Stop();
                }
                this.Wave3DViewport.Destroy();
            }
            catch (Exception ex)
            {
                _log.Error("MainWindow::HandleEventWindowClosing:" + ex.Message + "|" + ex.StackTrace);
            }

            // If the window is minimized, the state is not stored; the bounds are those of a normal window.
            if (WindowState != WindowState.Minimized)
            {
                Properties.Settings.Default.MainWindowState = WindowState;
            }
            Properties.Settings.Default.MainWindowLocation = RestoreBounds.TopLeft;
            Properties.Settings.Default.MainWindowSize = RestoreBounds.Size;
        }

        #endregion Closing

        #region Window Loaded

        // The dock sites' layouts, as SerializeLayout saves or reads them.
        private string _setupDockSiteLayout;
        private string _contentDockSiteLayout;
        private string _outputDockSiteLayout;

        /// <summary>
        /// Embeds the tabs within our main tabs.
        /// </summary>
        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.MainWindowState == WindowState.Minimized)
            {
                this.WindowState = Properties.Settings.Default.MainWindowState;
            }

            new A.RibbonTabSwitcher(SetupTab, ContentTabItem, AutomationTab, WorkflowTabItem, ActionPadTabItem);

            // Logging
            this.LogTabItem.Content = new LogView(DayLog) { LogAccessProvider = _frontend.Backend.LogAccessProviderInternal };
#if DEBUG
            DiagnosticControl.Visibility = Visibility.Visible;
#endif // DEBUG

            Tabs.SelectedIndex = Properties.Settings.Default.StartUpTab;

            // If an argument was passed, the one argument is expected to be a show file path
            var showFileManager = _frontend.Backend.Core.ShowFileManager;
            string commandLineShowFile = _frontend.Backend.Core.CommandLineOptions.Items.FirstOrDefault();
            // A show given on the command line always takes priority over auto restore.
            if (!string.IsNullOrEmpty(commandLineShowFile))
            {
                showFileManager.LoadFromFile(commandLineShowFile);
            }
            else if (_frontend.Backend.Configuration.IsAutoRestoreProjectEnabled)
            {
                // A backup instance that is not the master never restores the last show.
                if (true == _frontend.Backend.Configuration.IsBackupEnabled && false == _frontend.Backend.Configuration.IsBackupMaster)
                {
                    showFileManager.CreateNewShow();
                    _notify.Error("Autoload project was ignored because sympholight is a backup instance.");
                }
                else
                {
                    string lastShowPath = Properties.Settings.Default.LastLoadedOrSavedProject;
                    if (string.IsNullOrEmpty(lastShowPath) == false)
                    {
                        showFileManager.LoadFromFile(lastShowPath);
                    }
                    else
                    {
                        showFileManager.CreateNewShow();
                    }
                }
            }
            else
            {
                showFileManager.CreateNewShow();
            }

            // The three dock sites are restored after the show is opened, and the splash screen is
            // closed only after that.
            DockSiteWindowPositionSerializerExtension.SerializeLayout(SetupDockSite, Properties.Settings.Default.EditorTabDocking, (DockSiteSerializationBehavior)Properties.Settings.Default.WireEditorTabLayoutManager, ref _setupDockSiteLayout);
            DockSiteWindowPositionSerializerExtension.SerializeLayout(ContentDockSite, Properties.Settings.Default.SketchEditorTabDocking, (DockSiteSerializationBehavior)Properties.Settings.Default.SketchEditorTabLayoutManager, ref _contentDockSiteLayout);
            DockSiteWindowPositionSerializerExtension.SerializeLayout(OutputDockSite, Properties.Settings.Default.ContentTabDocking, (DockSiteSerializationBehavior)Properties.Settings.Default.ContentTabLayoutManager, ref _outputDockSiteLayout);

            ScriptingEditor.DockSiteLayoutSerialize(Properties.Settings.Default.SessionScriptingEditorDockSiteLayoutManager);

            // splash is closed after deserializing the layouts and loading the show
            Splasher.CloseSplash();

            WindowChanges messageBox = new WindowChanges
                                {
                                    ShowActivated = Properties.Settings.Default.MessageBoxShowActivated,
                                    ShowInTaskbar = Properties.Settings.Default.MessageBoxShowInTaskbar,
                                    Owner = this,
                                    WindowStartupLocation = Properties.Settings.Default.MessageBoxStartupLocation
                                };

            // The changes window appears only when it has not been shown before.
            if (!messageBox.AlreadyShown)
            {
                ActiproSoftware.Windows.Themes.ThemeManager.SetTheme(messageBox, ActiproSoftware.Windows.Themes.ThemeManager.GetTheme(this));
                messageBox.Show();
            }
        }

        #endregion Window Loaded

        #region Image_Editing

        private void HandleImageEditingModeButtonClick(object sender, RoutedEventArgs e)
        {
            WaveCanvasConfiguration.Settings.SetupMode = SetupMode.Background;
        }
        #endregion Image_Editing

        #region Test_Mode

        private void HandleTestModeChecked(object sender, RoutedEventArgs e)
        {
            WaveCanvasConfiguration.Settings.SetupMode = SetupMode.Test;
            _testingTool.IsActive = true;
        }

        private void HandleTestModeUnchecked(object sender, RoutedEventArgs e)
        {
            _testingTool.IsActive = false;
        }

        private void HandleMoveScaleRotatePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion Test_Mode
        
        #region OpenGL_Exception_Handler

        private void DebugThreadAccessViolation(object sender, RoutedEventArgs e)
        {
        }

        #endregion OpenGL_Exception_Handler
        
        #region Ribbon_Preview
        
        private void HandleBuildModeButtonClick(object sender, RoutedEventArgs e)
        {
            WaveCanvasConfiguration.Settings.SetupMode = SetupMode.Build;
        }

        private void HandlePatchModeButtonClick(object sender, RoutedEventArgs e)
        {
            WaveCanvasConfiguration.Settings.SetupMode = SetupMode.Patch;
        }
        #endregion Ribbon_Preview

        #region Layout_Alignment

        public void LayoutAlignLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.Left);
            e.Handled = true;
        }

        public void LayoutAlignRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.Right);
            e.Handled = true;
        }

        public void LayoutAlignTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.Top);
            e.Handled = true;
        }

        public void LayoutAlignBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.Bottom);
            e.Handled = true;
        }

        public void LayoutAlignHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.HorizontalCenter);
            e.Handled = true;
        }

        public void LayoutAlignVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutElementAlignmentEditor.Align(Torverex.Devices.Arrangement.EditLayout.AlignmentType.VerticalCenter);
            e.Handled = true;
        }

        #endregion Layout_Alignment

        #region Layout_Spacing

        public void LayoutSpaceHorizontallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Equal gaps between the selected elements, sorted along the axis.
            LayoutElementAlignmentEditor.Distribute(Torverex.Devices.Arrangement.EditLayout.AlignmentType.HorizontalCenter);
            e.Handled = true;
        }

        public void LayoutSpaceVerticallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Equal gaps between the selected elements, sorted along the axis.
            LayoutElementAlignmentEditor.Distribute(Torverex.Devices.Arrangement.EditLayout.AlignmentType.VerticalCenter);
            e.Handled = true;
        }

        #endregion Layout_Spacing

        #region Layout_Distribute
       
        public void LayoutDistributeTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutDistributeBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutDistributeHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutDistributeVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutDistributeLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        public void LayoutDistributeRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        #endregion Layout_Distribute


        #region PatchAddressing_RowwiseTopLeft

        public void PatchAddressRowwiseTopLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, false, true, true);
            e.Handled = true;
        }

        public void PatchAddressRowwiseTopRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, false, true, false);
            e.Handled = true;
        }

        public void PatchAddressRowwiseBottomLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, false, false, true);
            e.Handled = true;
        }

        public void PatchAddressRowwiseBottomRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, false, false, false);
            e.Handled = true;
        }

        #endregion PatchAddressing_RowwiseTopLeft

        #region PatchAddressing_ColumnwiseTopLeft

        public void PatchAddressColumnwiseTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, false, true, true);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, false, true, false);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, false, false, true);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, false, false, false);
            e.Handled = true;
        }

        #endregion PatchAddressing_ColumnwiseTopLeft
        
        #region PatchAddressing_RowwiseSnakeTopLeft

        public void PatchAddressRowwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, true, true, true);
            e.Handled = true;
        }

        public void PatchAddressRowwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, true, true, false);
            e.Handled = true;
        }

        public void PatchAddressRowwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, true, false, true);
            e.Handled = true;
        }

        public void PatchAddressRowwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(true, true, false, false);
            e.Handled = true;
        }

        #endregion PatchAddressing_RowwiseSnakeTopLeft
        
        #region PatchAddressing_ColumnwiseSnakeTopLeft

        public void PatchAddressColumnwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, true, true, true);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, true, true, false);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, true, false, true);
            e.Handled = true;
        }

        public void PatchAddressColumnwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AutoAddressSelection(false, true, false, false);
            e.Handled = true;
        }

        #endregion PatchAddressing_ColumnwiseSnakeTopLeft

        /// <summary>
        /// Chains the devices of the selected layout elements in the order of their positions
        /// (rows or columns, straight or snake, from the named corner), so each one gets the address
        /// after the one before it, from the first one's address on; one undo step.
        /// </summary>
        private void AutoAddressSelection(bool rowsFirst, bool serpentine, bool fromTop, bool fromLeft)
        {
            var layout = _layoutEditor.CurrentLayout;
            var systemModel = _frontend.Backend.Models.SystemModel;
            var devices = _selectionManager.Control3DSelection.Select(s => systemModel.GetDevice(s.Item2.Id)).Where(d => d != null).ToList();
            // The sorter's snake pass turns round the first row (column) and every other one, so
            // it is handed the opposite direction along the rows (columns).
            var sorter = new Sympholight.Editor.AddressMapping.DeviceSorter(rowsFirst, serpentine, serpentine && !rowsFirst ? !fromTop : fromTop,
                serpentine && rowsFirst ? !fromLeft : fromLeft, Torverex.Devices.Interfaces.Dmx.Topology.DmxSlaveBusInterface.Type);
            _commandManager.RecordCommand(new Sympholight.Commands.Wires.AutoAddressDevicesCommand(sorter.SortDevices(layout, devices), _addressEditor, systemModel, layout, A.RibbonTabSwitcher.FocusSetup));
        }


        private void GenerateRandomSensorDataClicked(object sender, EventArgs e)
        {
        }

        #region Patches, Layouts

        private void BtnCreateFaderMatrix1(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix2(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix3(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix4(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix5(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix6(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix7(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix8(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix9(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix10(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix11(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix12(object sender, RoutedEventArgs e)
        {
        }

        private void BtnCreateFaderMatrix13(object sender, RoutedEventArgs e)
        {
        }
        #endregion Patches, Layouts

        #region Debugging
        private void DebugPrintWires(object sender, RoutedEventArgs e)
        {
            // The wires of a chain follow one another from its start wire.
            int wires = WireModel.Chains.Sum(chain =>
            {
                int count = 0;
                for (var wire = chain.StartWire; wire != null; wire = wire.Next) count++;
                return count;
            });
            System.Windows.MessageBox.Show("Wires: " + wires);
            Trace.WriteLine("Wires: " + wires);
        }

        private void DebugPrintContent(object sender, RoutedEventArgs e)
        {
            foreach (var layout in _frontend.Backend.Models.LayoutModel.Layouts)
            {
                Trace.WriteLine("Layout " + layout.Name + ": " + layout.Elements.Count);
            }
        }

        private void DebugPrintCommandStack(object sender, RoutedEventArgs e)
        {
            foreach (var command in _commandManager.EnumUndoableCommands()) Trace.WriteLine(command);
        }

        private void Debug3DWriteBuffers(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("HOW CAN THIS BE A DEBUGGING METHOD??");
        }

        private void Debug3DCopyEntityList(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("Is not called anywais. commented it out");
        }

        private void Debug3DThrowException(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("Not finished");
        }

        private void Disable3DControl(object sender, RoutedEventArgs e)
        {
        }

        private void Enable3DControl(object sender, RoutedEventArgs e)
        {
        }

        private void DisablePlayerControl(object sender, RoutedEventArgs e)
        {
        }

        private void EnablePlayerControl(object sender, RoutedEventArgs e)
        {
        }
        #endregion Debugging

        private void HandleMainWindowGridPreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Handled = !IsDraggable(e.Data);
        }

        private void HandleMainWindowGridPreviewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = IsDraggable(e.Data) ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        private void HandleMainWindowGridPreviewDrop(object sender, DragEventArgs e)
        {
            if (IsDraggable(e.Data)) e.Handled = true;
        }

        /// <summary>
        /// Sets the time to zero.
        /// Deletes Flash and resends it to the DMX node.
        /// </summary>
        public void ClickForceReset(object sender, RoutedEventArgs e)
        {
        }

        private void DebugWireModelEmpty(object sender, RoutedEventArgs e)
        {
        }

        private void DebugResetWireRenderer(object sender, RoutedEventArgs e)
        {
            WaveCanvasConfiguration.Core.Game.RenderWires = false;
            WaveCanvasConfiguration.Core.Game.RenderWires = true;
        }


        private Point _sourceEffectsDragStart;

        /// <summary>
        /// The source effects tree lists the effect types the factory holds: the 1D, 2D and 3D
        /// variants of an effect under the effect, an effect of one type on its own.
        /// </summary>
        private void FillSourceEffectsTree()
        {
            SourceEffectsTree.DisplayMemberPath = "DisplayName";
            foreach (var effect in kj.Types.GroupBy(t => t.ContentClass.Parents.First()))
            {
                if (effect.Key == Torverex.Content.Model.RenderEffect.Class)
                {
                    foreach (var type in effect) SourceEffectsTree.Items.Add(type);
                }
                else
                {
                    SourceEffectsTree.Items.Add(new TreeViewItem { Header = effect.Key.DisplayName, DisplayMemberPath = "DisplayName", ItemsSource = effect.ToList() });
                }
            }
        }

        /// <summary>
        /// A selected effect type is dragged to the timeline, whose drop makes an effect of it.
        /// </summary>
        private void SourceEffectsTreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            var tree = (System.Windows.Controls.TreeView)sender;
            tree.Focus();
            var distance = e.GetPosition(tree) - _sourceEffectsDragStart;
            if (e.LeftButton == MouseButtonState.Pressed && tree.SelectedItem is Torverex.Content.Model.ContentObjectType effectType &&
                (Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                 Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                DragDrop.DoDragDrop(tree, new DataObject(typeof(Torverex.Content.Model.ContentObjectType), effectType), DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        private void SourceEffectsTreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.TreeView)sender).Focus();
            _sourceEffectsDragStart = e.GetPosition((IInputElement)sender);
        }

        private void SourceEffectsTreePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.TreeView)sender).Focus();
        }

        #region DALI_WINDOW_COMMANDS
        private void DebugGenerate100Toasts(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }
        #endregion DALI_WINDOW_COMMANDS

        #region Commands Patch Context Menu
        public void PatchAutoAddressCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutEditor.CurrentLayout != null && _selectionManager.Control3DSelection.Count > 0;
        }

        private void RemovePatchingSelectionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemovePatching(_selectionManager.Control3DSelection.Select(s => s.Item2.Id));
        }

        private void RemovePatchingSelectionCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selectionManager.Control3DSelection.Count > 0;
            e.Handled = true;
        }

        private void RemovePatchingLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemovePatching(_layoutEditor.CurrentLayout.Elements.Select(element => element.Id));
        }

        private void RemovePatchingLayoutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _layoutEditor.CurrentLayout?.Elements.Count > 0;
            e.Handled = true;
        }

        private void RemovePatchingAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemovePatching(_frontend.Backend.Models.LayoutModel.Layouts.SelectMany(layout => layout.Elements).Select(element => element.Id));
        }

        private void RemovePatchingAllCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _frontend.Backend.Models.LayoutModel.Layouts.Any(layout => layout.Elements.Count > 0);
            e.Handled = true;
        }

        /// <summary>
        /// The devices lose their DMX universe and start address, one undo step.
        /// </summary>
        private void RemovePatching(IEnumerable<Guid> devices)
        {
            _commandManager.RecordCommand(new Sympholight.Commands.Wires.RemoveAddressingCommand(devices, _frontend.Backend.Models.SystemModel, A.RibbonTabSwitcher.FocusSetup));
        }

        #region Copy and paste
        private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _selectionManager.Control3DSelection.Count > 0;
        }

        private void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _wave3DClipboard.Copy(_selectionManager.Control3DSelection);
            e.Handled = true;
        }

        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _wave3DClipboard.HasData;
        }

        private void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _wave3DClipboard.Paste();
            e.Handled = true;
        }
        #endregion
        #endregion Commands Patch Context Menu

        #region Handlers in no other part

        // The window wires these handlers, but no built part holds them: they are written here from
        // their names, as small as they can be (most have nothing in the program they could call).

        /// <summary>
        /// The Setup tab's property grid shows what the selection manager hands it: a single
        /// selection as one subject, zero or several as subjects.
        /// </summary>
        private void HandleSelectionManagerPropertyGridCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_selectionManager.PropertyGridSelection.Count == 1)
            {
                PropertyEditor.Subject = _selectionManager.PropertyGridSelection[0];
            }
            else
            {
                PropertyEditor.Subjects = _selectionManager.PropertyGridSelection;
            }
        }

        /// <summary>
        /// The Content tab's property grid shows the timeline's selection: several objects as subjects,
        /// else the one object (a multi-selection of items comes as one content object selection).
        /// </summary>
        private void HandleTimelineUpdatePropertyInspector(object selected)
        {
            if (selected is System.Collections.IList objects)
            {
                ContentPropertyEditor.Subjects = objects;
            }
            else
            {
                ContentPropertyEditor.Subject = selected;
            }
        }

        /// <summary>
        /// Makes a user template of the timeline's last selected item (the timeline's command hands no item),
        /// as the copy of an item is made, and adds it to the template library.
        /// </summary>
        private void HandleTimelineCreateEffectTemplate(Sympholight.Timeline.ViewModel.IItemContent itemContent)
        {
            var selectedItem = (itemContent ?? Sympholight.Timeline.View.TimelineSelection.Instance.LastSelectedItem) as Sympholight.Timeline.Control.TimelineVM.ItemVM;
            var content = selectedItem?.Content;
            if (content == null || !content.Type.ContentClass.IsKindOf(Torverex.Content.Model.PropertyAnimator.Class))
            {
                return;
            }

            selectedItem.ItemModel.UpdatePropertyValuesFromContent();
            var templateContent = new Torverex.Content.Model.DesignTimeContent("Template");
            var template = Sympholight.EffectTemplateLibrary.DataModel.EffectTemplateFactory.CreateEffectTemplate(templateContent, content.GetNestedRenderEffect(),
                content.GetPropertyValue<Torverex.Content.Model.CollectionPropertyValue<Torverex.Content.Model.DesignTimeContentObject>, IList<Torverex.Content.Model.RuntimeContentObject>>(Torverex.Content.Model.PropertyAnimator.PropertyAnimations),
                selectedItem.ItemModel, null, out _, _frontend.Backend.Models.SceneModel);
            templateContent.Cleanup();
            TemplateTree.EffectTemplates.AddUserTemplate(template);
        }

        /// <summary>
        /// The templates a show archive brought in are read into the template library, on the window's thread.
        /// </summary>
        private void HandleShowFileManagerMediaImported(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                TemplateTree.EffectTemplates.Update();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(TemplateTree.EffectTemplates.Update));
            }
        }

        /// <summary>
        /// A loaded show's information gives the timeline the default fade times of new effects and media
        /// (with none or several show information entries the previous values stay), on the window's thread.
        /// </summary>
        private void HandleShowFileManagerShowLoaded(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var showInformationEntries = _frontend.Backend.Models.DesignTimeContent.GetElementsByClass(Torverex.Content.Model.ShowInformation.Class);
                if (showInformationEntries.Count == 1)
                {
                    TimeLineView.SetDefaultFadeTimesForEffects(showInformationEntries[0].GetPropertyValue((Torverex.Content.Model.ContentObjectPropertyDescriptor<long, long>)Torverex.Content.Model.ShowInformation.PropertyDefaultFadeTime));
                    TimeLineView.SetDefaultFadeTimesForMedia(showInformationEntries[0].GetPropertyValue((Torverex.Content.Model.ContentObjectPropertyDescriptor<long, long>)Torverex.Content.Model.ShowInformation.PropertyDefaultMediaFadeTime));
                }
            }));
        }

        /// <summary>
        /// The Output tab's DMX grid shows the frame the universe merger sent, one page per universe.
        /// </summary>
        private void HandleDmxRendered(object sender, EventArgs e)
        {
            var universes = ((Torverex.OldRenderEngine.Dmx.DmxUniverseMerger)sender).LastFrame.OrderBy(u => u.Key).Select(u => u.Value).ToArray();
            Dispatcher.BeginInvoke(new Action(() => DmxOutputView.Update(universes.Length, ref universes)));
        }

        private WindowState _lastMainWindowState;

        private void HandleWindowStateChanged(object sender, EventArgs e)
        {
            // The last non-minimized state is kept so that restoring from the tray can return to
            // it instead of Normal.
            if (WindowState != WindowState.Minimized)
            {
                // When the window gets restored from the tray, we have to restore the prevous WindowState, since it is changed automatically to 'Normal'.
                _lastMainWindowState = WindowState;
            }
        }

        private void HandleProjectSetupTreeControllersIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The controller tree follows the devices while it is shown.
            var viewModel = _treeController.DataContext as Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel.ControllersInProjectTreeVm;
            if ((bool)e.NewValue)
            {
                viewModel?.Activate();
            }
            else
            {
                viewModel?.Deactivate();
            }
        }

        private void HandleTimelineIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void HandleSceneEditorIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void HandleSmoothenVideoToggleButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        private void HandleAutomationTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void OnAddKeyframingExecute(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void OnAddKeyframingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void ExportShowForReddis(object sender, RoutedEventArgs e)
        {
        }

        private void PrintPropertyDesc(object sender, RoutedEventArgs e)
        {
        }

        private void Debug3DTryAddOnLayoutChange(object sender, RoutedEventArgs e)
        {
        }

        private void DebugCreateDmxUniverse(object sender, RoutedEventArgs e)
        {
            _commandManager.RecordCommand(new Sympholight.Commands.Devices.CreateBusCommand(_frontend.Backend.Models.SystemModel, Torverex.Devices.Interfaces.Dmx.Topology.DmxBus.Type, A.RibbonTabSwitcher.FocusSetup, Guid.Empty));
        }

        private void DebugCreateDaliLine(object sender, RoutedEventArgs e)
        {
            _commandManager.RecordCommand(new Sympholight.Commands.Devices.CreateBusCommand(_frontend.Backend.Models.SystemModel, Torverex.Devices.Interfaces.Dali.Topology.DaliLineBus.Type, A.RibbonTabSwitcher.FocusSetup, Guid.Empty));
        }

        private void DebugPerformUpdate(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The frontend that made the window (part 2's), read by the scripting window and editor.
        /// </summary>
        public SympholightWpfFrontend Frontend
        {
            get { return _frontend; }
        }

        /// <summary>
        /// The 3D views' configuration (part 2's).
        /// </summary>
        public Sympholight.Interfaces.Wave3D.Config.IWaveCanvasConfiguration WaveCanvasConfiguration
        {
            get { return _waveCanvasConfiguration; }
        }

        /// <summary>
        /// Aligns and spaces the layout elements selected in the setup tab (SetupLayoutElementAlignmentEditor makes it).
        /// </summary>
        internal LayoutElementAlignmentEditor LayoutElementAlignmentEditor { get; private set; }

        /// <summary>
        /// The timeline view of the timeline tool window, read by the timeline adapter.
        /// </summary>
        internal Sympholight.Timeline.View.TimeLine TimelineView => TimeLineView._timeline;

        /// <summary>
        /// The timeline's zoom (time units per pixel) and scroll offset, read by the timeline adapter.
        /// </summary>
        internal double Scale => TimelineView.TimeUnitsPerPixel;

        internal long Offset => TimelineView.Offset;

        /// <summary>
        /// The device layout selected in the layout editor (as the selection manager gives it).
        /// </summary>
        internal Torverex.Devices.Arrangement.Layout SelectedLayout => _layoutEditor.CurrentLayout;

        /// <summary>
        /// Called by the frontend before it closes the window: ends the timeline's settings
        /// subscription and stops the 3D views.
        /// </summary>
        public void Cleanup()
        {
            TimeLineView.DeinitTimelineEditor();
            foreach (var canvas in new[] { Wave3DViewport, ContentWave3DViewport, OutputWave3DViewport })
            {
                if (canvas.IsRunning)
                {
                    canvas.Stop();
                }
            }
        }

        #endregion Handlers in no other part
    }
}
