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
using Torverex.Devices.Dmx;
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
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using ActiproSoftware.Windows.Input;
using Torverex.Devices;
using Torverex.DistributedData;
using Torverex.Model.Dmx;
using log4net;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Label = System.Windows.Controls.Label;
using Microsoft.Win32;
using Sympholight.ActionPad;
using Sympholight.Button;
using Sympholight.Common;
using Sympholight.Common.ActiproEnhancements;
using Sympholight.ContentTab.EffectTemplateTree;
using Sympholight.ContentTab.Scenes;
using Sympholight.ContentTab.Scenes.SceneTree;
using Sympholight.Dali;
using Sympholight.Dali.View;
using Sympholight.DmxOutput.Rdm;
using Sympholight.Logging;
using Sympholight.MediaLibrary;
using Sympholight.OutputTab;
using Sympholight.OutputTab.Sequencer;
using Sympholight.OutputTab.VideoMapping;
using Sympholight.Patch;
using Sympholight.PropertyEditor;
using Sympholight.Rdm.View;
using Sympholight.Scene;
using Sympholight.ScenePreview;
using MelleVio;
using MelleVio.OtherScripting.Extensions;
using Sympholight.SetupTab.ProjectSetupTree;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.View;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using Sympholight.Timeline;
using Sympholight.Toasting;
using Sympholight.Welcome.VideoReference;
using Sympholight.Wave3D;
using Sympholight.Workflow.View;
using Sympholight.Patch.Layout;
using Sympholight.Wave3D.Model;
using Sympholight.ScenePreview.Animated;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Path = System.IO.Path;
using ActiproSoftware.Windows;
using ShapeDeserialization = Sympholight.ScenePreview.ShapeDeserialization;
using System.Windows.Interop;
using Torverex.Base;
using Torverex.Contracts;
using Torverex.DistributedDataShowDeploy;
using Torverex.Sympholight.EDmx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharpDX;
using MediaPlayer = Sympholight.Common.MediaPlayer;
using RibbonButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;

namespace Sympholight
{
    public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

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
        /// Creates the window's routed commands and status objects; called by the constructor
        /// (MainWindow.2) before the window's content is built.
        /// </summary>
        private void InitializeWindowCommandsAndStatus()
        {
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
            var projectSetupToolWindow = new ToolWindow();
            projectSetupToolWindow.IsVisibleChanged += HandleProjectSetupTreeControllersIsVisibleChanged;
            var projectSetupPanel = new System.Windows.Controls.StackPanel();
            _treeController = new ProjectSetupControllers();
            InstanceControl = new SympholightInstanceControl();
            projectSetupPanel.Children.Add(_treeController);
            projectSetupPanel.Children.Add(InstanceControl);
            projectSetupToolWindow.Content = projectSetupPanel;
            ProjectSetupContainer.Items.Add(projectSetupToolWindow);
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
            WorkflowTabItem.Content = WorkflowEditor;
            AutomationTabs.Items.Add(WorkflowTabItem);

            ScriptingTabItem = new TabItem();
            ScriptingEditor = new ScriptingWindow();
            ScriptingTabItem.Content = ScriptingEditor;
            AutomationTabs.Items.Add(ScriptingTabItem);

            ActionPadTabItem = new TabItem();
            ActionPadEditor = new GuiEditorWindow();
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

            bg = new CommandBinding(Torverex.Devices.UndoCmd, this.UndoCmdExecuted, this.UndoCmdCanExecute);
            this.CommandBindings.Add(bg);
            bg = new CommandBinding(Torverex.Devices.RedoCmd, this.RedoCmdExecuted, this.RedoCmdCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(ApplicationCommands.Help);
            this.CommandBindings.Add(bg);
            bg.Executed += HelpCmdExecuted;

            bg = new CommandBinding(_resetViewCommand, this.ResetViewCmdExecuted, this.ResetViewCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.ImportPatchCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportPatchCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportProjectCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureBackupCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BackupReuploadShowCmd, this.BackupReuploadShowExecuted, this.BackupReuploadShowCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.BackupGiveControlBackCmd, this.BackupGiveControlBackExecuted, this.BackupGiveControlBackCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.BackupResetCmd, this.BackupResetExecuted, this.BackupResetCanExecute);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.SettingsCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BulkChangeCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureKeyboardShortcutsCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(Sympholight.ToScripting.ScriptHelpCommand);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowScriptingHelpCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.AboutCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(Sympholight.Common.CommandLibrary.ShowWhatsNewDialogCmd, this.ShowWhatsNewDialogCmdExecuted);
            this.CommandBindings.Add(bg);

            bg = new CommandBinding(Torverex.Devices.LicensesCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            bg = new CommandBinding(ToDmxOutput.ShowFirstStepsDmxDialogCmd);
            this.CommandBindings.Add(bg);
            bg.Executed += ShowFirstStepsDmxDialogCmdExecuted;

            bg = new CommandBinding(_addGroupCommand, this.AddGroupCmdExecute, this.AddGroupCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddImageCommand, this.LayoutAddImageCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutAddLabelCommand, this.LayoutAddLabelCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_createGroupCommand, this.CreateGroupCmdExecuted, this.CreateGroupCmdCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_onCancelEditGroupCommand, this.OnCancelEditGroupCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_onExitEditGroupCommand, this.OnExitEditGroupCmdExecuted);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_togglePlayPauseCommand, this.TogglePlayPauseCommandExecuted, this.TogglePlayPauseCommandCanExecute);
            this.HotKeyCommandBindings.Add(bg);

            bg = new CommandBinding(_stopCommand, this.StopCommandExecuted, this.StopCommandCanExecute);
            this.HotKeyCommandBindings.Add(bg);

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

            bg = new CommandBinding(Torverex.Devices.ImportPatchCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ImportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportPatchCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportPatchCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ExportProjectCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ExportProjectCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureBackupCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureBackupCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.SettingsCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenSettingsDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.BulkChangeCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += OpenBulkChangeDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.ConfigureKeyboardShortcutsCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ConfigureKeyboardShortcutsCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.AboutCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowAboutDialogCmdExecuted;

            bg = new CommandBinding(Sympholight.Common.CommandLibrary.ShowWhatsNewDialogCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowWhatsNewDialogCmdExecuted;

            bg = new CommandBinding(Torverex.Devices.LicensesCmd);
            this.LayoutSlot.CommandBindings.Add(bg);
            bg.Executed += ShowLicenseOverviewWindowCmdExecuted;

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.LayoutRemoveElementCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_layoutRemoveElementCommand, this.LayoutRemoveElementCmdExecuted, this.LayoutRemoveElementCmdCanExecute));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignLeftCommand, this.LayoutAlignLeftCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignRightCommand, this.LayoutAlignRightCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignTopCommand, this.LayoutAlignTopCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignBottomCommand, this.LayoutAlignBottomCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignHorizontalCenterCommand, this.LayoutAlignHorizontalCenterCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.AlignVerticalCenterCommand, this.LayoutAlignVerticalCenterCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.SpaceHorizontallyCommand, this.LayoutSpaceHorizontallyCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.SpaceVerticallyCommand, this.LayoutSpaceVerticallyCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeLeftCommand, this.LayoutDistributeLeftCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeRightCommand, this.LayoutDistributeRightCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeTopCommand, this.LayoutDistributeTopCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeBottomCommand, this.LayoutDistributeBottomCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeHorizontalCenterCommand, this.LayoutDistributeHorizontalCenterCmdExecuted));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(LayoutControlCommands.DistributeVerticalCenterCommand, this.LayoutDistributeVerticalCenterCmdExecuted));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopLeftRowFirstCommand, this.PatchAddressRowwiseTopLeftExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopRightRowFirstCommand, this.PatchAddressRowwiseTopRightExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomLeftRowFirstCommand, this.PatchAddressRowwiseBottomLeftExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomRightRowFirstCommand, this.PatchAddressRowwiseBottomRightExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopLeftColumnFirstCommand, this.PatchAddressColumnwiseTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressTopRightColumnFirstCommand, this.PatchAddressColumnwiseTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomLeftColumnFirstCommand, this.PatchAddressColumnwiseBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignAddressBottomRightColumnFirstCommand, this.PatchAddressColumnwiseBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopLeftRowFirstCommand, this.PatchAddressRowwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopRightRowFirstCommand, this.PatchAddressRowwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomLeftRowFirstCommand, this.PatchAddressRowwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomRightRowFirstCommand, this.PatchAddressRowwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopLeftColumnFirstCommand, this.PatchAddressColumnwiseSnakeTopLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressTopRightColumnFirstCommand, this.PatchAddressColumnwiseSnakeTopRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomLeftColumnFirstCommand, this.PatchAddressColumnwiseSnakeBottomLeftCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.AutoAssignSnakeAddressBottomRightColumnFirstCommand, this.PatchAddressColumnwiseSnakeBottomRightCmdExecuted, this.PatchAutoAddressCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemovePatchingSelectionCommand, this.RemovePatchingSelectionCmdExecuted, this.RemovePatchingSelectionCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemovePatchingLayoutCommand, this.RemovePatchingLayoutCmdExecuted, this.RemovePatchingLayoutCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(PatchControlCommands.RemoveAllPatchingCommand, this.RemovePatchingAllCmdExecuted, this.RemovePatchingAllCmdCanExecute));

            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_copyCommand, this.CopyCmdExecuted, this.CopyCmdCanExecute));
            this._previewGridMenu.ContextCommandBindings.Add(new CommandBinding(_pasteCommand, this.PasteCmdExecuted, this.PasteCmdCanExecute));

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
            foreach (var extension in Enum.GetNames(typeof(DragDropExtensions)))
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
            {
                string[] filePath = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (var path in filePath)
                {
                    string pathWithoutSpaces = string.IsNullOrEmpty(path) ? "" : path.Trim();
                    if (VerifyFile(pathWithoutSpaces))
                    {
                        Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
                        if (LoadStorage.LoadFloorPlan(pathWithoutSpaces) && Global.Instance.IsPatchMode && Global.Instance.Options.AutoPlaceDroppedDevices && Global.Instance.FloorPlan.Layouts.LastOrDefault() is PatchLayout patchLayout)
                        {
                            var order = Global.Instance.Options.ProjectPlacementArrangement;
                            PatchLayout.ExtendInOrder(patchLayout.Patches, PatchLayout.GetSizesOfPatches(patchLayout.Patches), order);
                            ToastManager.ShowPlacementArrangementToast(order);
                        }
                    }
                }
            }
            base.OnDrop(e);
        }

        #endregion Drag & Drop

        #region Play/Pause/Stop command

        private void TogglePlayPauseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Global.Instance.PlayerIsPlaying)
                GlobalControl.Instance.Pause();
            else
            {
                while (GlobalControl.Instance.HasConflicts())
                {
                    if (ConflictDialog.ShowConflictWarningDialog(this) == WarningDialogResult.Cancel)
                        return;
                    if (Global.Instance.ResolutionResult.Dismantle)
                    {
                        GlobalControl.Instance.DismantleConflicts();
                        break;
                    }
                    GlobalControl.Instance.ResolveConflicts(Global.Instance.ResolutionResult.BringToFront);
                }

                GlobalControl.Instance.ActualLoop = Global.Instance.Options.Loop;
                GlobalControl.Instance.Play();
            }
        }

        private void TogglePlayPauseCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            if (DeviceLib.AnyCommand(DeviceNetCommand.BothPrepareStop, DeviceNetCommand.BothStop) || !string.IsNullOrWhiteSpace(DeviceLib.StorageUri))
            {
                e.CanExecute = GlobalControl.Instance.CanPlayPause();
            }
            else e.CanExecute = false;
        }

        private void StopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            double currentSeconds = Global.Instance.Player.CurrentSeconds;
            if (currentSeconds < 1 || (Global.Instance.PlayerIsPlaying && Global.Instance.Options.FirstStopSetTimeToZero))
            {
                GlobalControl.Instance.SetTimeSkip(false, true);
                Global.Instance.Player.CurrentSeconds = 0;
                if (!Global.Instance.PlayerIsPlaying)
                {
                    Global.TimelineCarrier.SceneService.LightPreview.AnimationEngine.PreviewEndOrRewind();
                }
            } 
            else Global.Instance.DeviceController.Stop();
        }

        private void StopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = Global.Instance.Player.CurrentSeconds > 0 || Global.Instance.PlayerIsPlaying;
        }

        #endregion Play/Pause/Stop command

        #region General commands
        
        public void CloseApplication(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        public void NewShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.ResetFloorPlanWithConfirm();
        }

        public void OpenShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.LoadFloorPlanWithConfirm();
            if (LoadStorage.FloorPlanLoadable) Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }
        
        public void SaveShowCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.SaveFloorPlanWithConfirm();
            e.Handled = true;
        }

        public void SaveShowAsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.SaveFloorPlanAs();
            e.Handled = true;
        }
      
        private void HelpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            VideoTutorialOverview VT = new VideoTutorialOverview();
            VT.Show();
            e.Handled = true;
        }

        private void UndoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.CommandStack.Undo();
            e.Handled = true;
        }

        private void UndoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.CommandStack.CanUndo;
            e.Handled = true;
        }

        private void RedoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.CommandStack.Redo();
            e.Handled = true;
        }

        private void RedoCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.CommandStack.CanRedo;
            e.Handled = true;
        }

        #endregion
        #region Setup Commands

        private void ImportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LoadStorage.ImportStorages(Global.CurrentDirectory);
            e.Handled = true;
        }

        private void ExportPatchCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (LoadStorage.ExportPatch())
                Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }

        private static void ExportProjectCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (LoadStorage.ExportProject())
                Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
            e.Handled = true;
        }
        #endregion

        #region Options Commands
        /// <summary>
        /// Switches to the setup tab and focuses on the project setup.
        /// </summary>
        private void ConfigureBackupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Tabs.SelectedItem = SetupTab;
            _projectSetupToolWindow.Select();
            _projectSetupToolWindow.Restore();
            _treeController.ControllersListViewInstance.SelectedControllerToCustomization();
            e.Handled = true;
        }

        private void BackupReuploadShowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            this._backupReuploadShowButton.IsEnabled = !DeviceLib.IsWaveOnlyMode;
            e.Handled = true;
        }

        private void BackupReuploadShowExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalControl.Instance.TransferCurrentStateToDevicesAndWaitForEventProcessing();
            e.Handled = true;
        }

        private void BackupGiveControlBackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            this._backupGiveControlBack.IsEnabled = !DeviceLib.IsWaveOnlyMode && DeviceLib.IsAnyPhysicalDeviceUsed;
            e.Handled = true;
        }

        private void BackupGiveControlBackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceLib.GiveControlBack();
            e.Handled = true;
        }

        private void BackupResetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            this._backupResetButton.IsEnabled = !DeviceLib.IsWaveOnlyMode && DeviceLib.IsAnyPhysicalDeviceUsed;
            e.Handled = true;
        }

        private void BackupResetExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeviceLib.ResetDevices();
            e.Handled = true;
        }

        #endregion

        #region Dialogs
        /// <summary>
        /// Shows the settings dialog, dismantles all timeline entries and stops any video playing.
        /// </summary>
        private void OpenSettingsDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var settingsDialog = new CommonSettings(false);
            settingsDialog.Owner = Application.Current.MainWindow;
            settingsDialog.ShowDialog();
            GlobalControl.Instance.DismantleConflicts();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the dialog for bulk editing.
        /// </summary>
        private void OpenBulkChangeDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var bulkChangeDialog = new BulkChangeDialog();
            bulkChangeDialog.Owner = Application.Current.MainWindow;
            bulkChangeDialog.ShowDialog();
            e.Handled = true;
        }

        /// <summary>
        /// Shows the keyboard shortcuts dialog in case the user wants to remap our keyboard commands.
        /// </summary>
        private void ConfigureKeyboardShortcutsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var commandWindow = new CommandProvider(this.CommandBindings);
            commandWindow.Owner = Application.Current.MainWindow;
            commandWindow.ShowDialog();
            e.Handled = true;
        }

        private void ShowScriptingHelpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WatchOnlineTutorial();
        }

        public static void WatchOnlineTutorial()
        {
            string defaultPath = Lang["Help_Link_Scripting_Url"];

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
            var aboutWindow = new AboutWindow();
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Displays the what's new window.
        /// </summary>
        private void ShowWhatsNewDialogCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var aboutWindow = new WhatsNewWindow();
            aboutWindow.Owner = Application.Current.MainWindow;
            aboutWindow.ShowDialog();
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
                string sourceFile = System.IO.Path.Combine(DiskAccess.BaseDirectory, "Documentation", "Sympholight_TORVEREX-eDMX514_GettingStarted_002_EN.pdf");
                // To make a copy of the file.
                // It is convenient to make a copy of file in case we stumble upon any problem of access permission,
                // since for example, the pdf file could be marked only read-only,
                // and in such case, if the manual is updated, such a file could be replace in the destination directory

                string destinationFileName = LicenseOverviewWindow.ReplaceInvalidChars(Lang["LicenseOverview_GettingStartedEDmx_Name"]);
                string destinationFile = System.IO.Path.Combine(DiskAccess.DocumentationDir, destinationFileName + ".pdf");

                System.IO.File.Copy(sourceFile, destinationFile, true);
                Process.Start(destinationFile);
            }
            catch (Exception ex)
            {
                Global.LogHelper.Information("Cannot open pdf file " + ex + " - " + ex.Message + " - " + ex.StackTrace);
            }
        }

        #endregion
        #region Project Preview

        /// <summary>
        /// Sets the PropertyGrid's preconditions and reselects groups.
        /// </summary>
        private void ResetPropertyGrid(FloorPlan floorPlan)
        {
            if(floorPlan != null)
                Global.Instance.PropertyEditor.PopulateWithPreconditions(floorPlan.PatchLayout);

            Global.GetService<ISelectService>().ClearSelectedGroups();
            ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeSelectedFromElement(null);
        }

        #endregion Project Preview

        #region Layout Commands

        /// <summary>
        /// Groups selected elements.
        /// </summary>
        private void MakeGroup()
        {
            var elements = Global.GetService<ISelectService>().GetSelectedElements();

            if (elements.Count > 1)
            {
                elements.MakeGroup();
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeGroupedFromElement();
                Global.GetService<IToastingService>().PopupCreatedGroup();
            }
        }

        /// <summary>
        /// Command in which we add a new group.
        /// If we are editing a group and press create selection we go back to the layout and create a new group.
        /// </summary>
        private void AddGroupCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            if (Global.Instance.FloorPlan.Layouts.Count > 0 && Global.Instance.FloorPlan.Layouts.Last() is PatchLayout)
            {
                var patchLayout = ((PatchLayout)Global.Instance.FloorPlan.Layouts.Last());
                var selectService = Global.GetService<ISelectService>();

                var command = new CmdCreatePatch(patchLayout.Id);
                var added = Global.GetService<ICommandService>().Execute(command);
                patchLayout.InsertPreviewElement(added);
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeNewElement(added);
                ((PatchLayout)Global.Instance.FloorPlan.PatchLayout).SynchronizeSelectedFromElement(added);
                if (added is Patch.Patch) Global.GetService<IToastingService>().PopupPatchAdded(added.Label);
                else Global.GetService<IToastingService>().PopupGroupAdded(added.Label);
            }
            else
            {
                ViewToLayout(Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements, true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Verifies whether a patch is active or not.
        /// </summary>
        private void AddGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {          
            if (Global.GetService<BulkChangeService>() == null)
            {
                e.CanExecute = Visibility.Visible == LayoutPatchVisibility;
                e.Handled = true;
            }
        }

        public void LayoutAddImageCmdExecuted(object sender, RoutedEventArgs e)
        {
            if (Global.Instance.IsPatchMode || Global.GetService<BulkChangeService>() != null) return;
            Global.Instance.IsAnythingChanged = true;
            try
            {
                BitmapFrame bitmapFrame = ImageLibrary.ImportImage();
                if (bitmapFrame != null)
                {
                    Global.GetService<IBaseCommandService>().Execute(new CmdMarkHelp() { HelpUsed = true });
                    CommandParams commandParam = new CommandParams();

                    commandParam.Preset(bitmapFrame.UriSource.LocalPath);

                    var command = new CmdCreateIlluminator(Global.Instance.FloorPlan.LayoutLayout.Id, commandParam);
                    var added = Global.GetService<ICommandService>().Execute(command);
                    if (added != null) Global.Instance.FloorPlan.LayoutLayout.InsertPreviewElement((ILayoutElement)added);

                    if (Global.Instance.FloorPlan.LayoutLayout.Scale != Global.DefaultScale) ReverseScaleOfNewElement((ILayoutElement)added, Global.Instance.FloorPlan.LayoutLayout.Scale);
                }
            }
            catch (Exception ex)
            {
                Global.LogHelper.Error("MainWindow::LayoutAddImageCmdExecuted(int)::Exception: " + ex.Message + "|" + ex.StackTrace);
                Global.GetService<IOutputService>().ShowMsg(Lang["ImageLibrary_Message_Error_ImportImageFailed"], Lang["ImageLibrary_Message_Error_ImportImageFailed_Title"], OutputIcon.Alert);
            }
            e.Handled = true;
        }

        public void LayoutAddLabelCmdExecuted(object sender, RoutedEventArgs e)
        {
            if (Global.Instance.IsPatchMode || Global.GetService<BulkChangeService>() != null) return;
            Global.Instance.IsAnythingChanged = true;

            CommandParams commandParam = new CommandParams();
            commandParam.Preset(Lang["MainWindow_DefaultLabel"]);
            commandParam["TextColor"] = System.Drawing.Color.Black;
            commandParam["BackgroundColor"] = System.Drawing.Color.White.WithAlpha(0);
            
            var command = new CmdCreateLabel(Global.Instance.FloorPlan.LayoutLayout.Id, commandParam);
            var added = Global.GetService<ICommandService>().Execute(command);
            if (added != null) Global.Instance.FloorPlan.LayoutLayout.InsertPreviewElement((ILayoutElement)added);

            if (Global.Instance.FloorPlan.LayoutLayout.Scale != Global.DefaultScale) ReverseScaleOfNewElement((ILayoutElement)added, Global.Instance.FloorPlan.LayoutLayout.Scale);
            e.Handled = true;
        }
        #endregion Layout Commands

        #region Commands Patch Context Menu

       /// <summary>
        /// Handles the click event for the layout remover button.
        /// </summary>
        private void DeleteElementsOnActiveLayout()
        {
            var removingShapes = new List<Torverex.Scene.ILayoutElement>(Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements);

            if (removingShapes.Count == 0) return;

            var selectService = Global.GetService<ISelectService>();
            selectService.ClearSelectedElements();

            this.RemoveElementsFromStorage(removingShapes);

            if (Global.Instance.FloorPlan.Layouts.LastOrDefault() is PatchLayout)
            {
                if (removingShapes.Count > 1) Global.GetService<IToastingService>().PopupMultiRemoved();
                else Global.GetService<IToastingService>().PopupRemoved(removingShapes.First().Label);
            }
            GlobalControl.Instance.DismantleConflicts();
        }

        /// <summary>
        /// Deletes all selected elements.
        /// </summary>
        public void LayoutRemoveElementCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            DeleteElementsOnActiveLayout();
            e.Handled = true;
        }
        /// <summary>
        /// Sets the CanExecute state of the layout remover button.
        /// </summary>
        public void LayoutRemoveElementCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements.Count > 0;
            e.Handled = true;
        }

        public void CreateGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            MakeGroup();
            e.Handled = true;
        }

        public void CreateGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.GetService<ICarrier<ISelectionState>>().Value.SelectedElements.OfType<Patch.Patch>().Any();
            e.Handled = true;
        }

        private void OnCancelEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Global.Instance.IsEditingGroup)
            {
                Global.Instance.EditGroup.CancelEdit();
            }
            e.Handled = true;
        }

        private void OnExitEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Global.Instance.IsEditingGroup)
            {
                Global.Instance.EditGroup.ExitEdit();
            }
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
        /// <summary>
        /// Copies the light form back to the original devices.
        /// </summary>
        private void ViewToLayout(List<Torverex.Scene.ILayoutElement> selectedElements, bool externalInvocation = false)
        {
            if (Global.GetService<BulkChangeService>() == null && (externalInvocation || !Global.Instance.PlayerHasControl))
            {
                var lightForm = Global.GetService<ILightForm>();
                foreach (var element in selectedElements)
                {
                    if (element.DmxDevice is EDmxPhysicalDevice || element.DmxDevice is NetworkDmxPhysicalDevice || element.DmxDevice is VirtualChannelDevice)
                    {
                        if (Global.Instance.IsPatchMode) Global.GetService<IToastingService>().PopupLightFormInEditMode();
                        else element.LightForm.CopyInto(lightForm, false);
                    }
                    Patch.Patch patch;
                    if ((patch = element as Patch.Patch) != null && patch.PixelValues != null) patch.PixelValues.CopyInto(lightForm, false);
                }
                GlobalControl.Instance.TransferCurrentStateToDevices();
            }
        }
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

        /// <summary>
        /// Sets both the zoom values of our preview and updates the slider value and its scale.
        /// </summary>
        /// <param name="newVal">The new value that should be set.</param>
        private void SetZoom(double newVal)
        {
            ActiproScale.MaximumValue = Global.MaximumScale * 100;
            ActiproScale.MinimumValue = Global.MinimumScale * 100;

            newVal = Math.Max(ActiproScale.MinimumValue, newVal);
            newVal = Math.Min(ActiproScale.MaximumValue, newVal);

            ActiproScale.Opacity = Global.HalfOpaque;
            decimal factor = CalcFactor(ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);
            ActiproZoomSlider.Value = newVal;
            Global.Instance.FloorPlan.ZoomAll(factor * (decimal)newVal / 100);
            
            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));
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
            if (OS.IsAppleMac)
            {
                HandleWindowMouseWheelZoomForMac(sender, e);
                return;
            }

            if (Global.Instance.AreModifiersPressed())
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
                return;
            }

            int delta = e.Delta;
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                delta = -delta;
            }

            ActiproScale.Opacity = Global.HalfOpaque;

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 && !OS.IsAppleMac)
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
                return;
            }

            if (ActiproZoomSlider.Minimum <= ActiproZoomSlider.Value + ActiproZoomSlider.SmallChange * Math.Sign(delta)
                    && ActiproZoomSlider.Value + ActiproZoomSlider.SmallChange * Math.Sign(delta) <= ActiproZoomSlider.Maximum
                ) 
            {
                decimal factor = CalcFactor(ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);

                ActiproZoomSlider.Value += ActiproZoomSlider.SmallChange * Math.Sign(delta);
                Global.Instance.FloorPlan.ZoomAll(factor * (decimal)ActiproZoomSlider.Value / 100);
                
                this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));   
            }
            
            e.Handled = true;
        }

        /// <summary>
        /// Changes the Zoom factor when pressing a specific key.
        /// </summary>
        private void HandleMainWindowPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {                
                case Key.OemPlus:
                    if (e.Handled) break;
                    ActiproScale.Opacity = Global.HalfOpaque;
                    SetZoom(ActiproZoomSlider.Value * Global.ZoomAccelerationFactor);
                    e.Handled = true;
                    break;
                case Key.OemMinus:
                    if (e.Handled) break;
                    ActiproScale.Opacity = Global.HalfOpaque;
                    SetZoom(ActiproZoomSlider.Value / Global.ZoomAccelerationFactor);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Resets the preview view onto the whole layout (zoom, position).
        /// Triggered by hotkeys.
        /// </summary>
        private void ResetViewCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ResetView();
            e.Handled = true;
        }

        /// <summary>
        /// Changes the home position.
        /// </summary>
        private void HandleBtnChangeResetViewPosition(object sender, ExecuteRoutedEventArgs e)
        {
            Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
        }

        /// <summary>
        /// Handles the click event of the btnResetView which lies within the zoom area of the menu.
        /// It resets our Zoom and position to the default settings.
        /// </summary>
        private void HandleBtnResetView(object sender, ExecuteRoutedEventArgs e)
        {
            ResetView();
            e.Handled = true;
        }

        /// <summary>
        /// Vetoes the resetViewOnLayout if no carrier is ready yet.
        /// </summary>
        private void ResetViewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Global.GetService<IActualviewService>().Carrier == null)
            {
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Zooms by using the mouse wheel on mac systems.
        /// </summary>
        private void HandleWindowMouseWheelZoomForMac(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                ShapeTransformControl.HandleMouseWheelPositionChange(sender, e);
            }
            else
            {
                this.HandleMouseWheelZoomForMac(sender, e);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Handles the zooming with the moused wheel when on Mac.
        /// </summary>
        internal void HandleMouseWheelZoomForMac(object sender, MouseWheelEventArgs e)
        {
            ActiproScale.Opacity = Global.HalfOpaque;

            decimal factor = CalcFactor(this.ActiproZoomSlider.Value, Global.Instance.FloorPlan.LayoutLayout.Scale);
            double zoomLevel = this.ActiproZoomSlider.Value + (int) Math.Sign(e.Delta);
            if (this.ActiproScale.MinimumValue >= zoomLevel || zoomLevel >= this.ActiproScale.MaximumValue) return;

            this.ActiproZoomSlider.Value = zoomLevel;

            Global.Instance.FloorPlan.ZoomAll(factor * (decimal)this.ActiproZoomSlider.Value / 100);

            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(this.ActiproZoomSlider.Value));

            e.Handled = true;
        }

        #endregion Previewzoom Handling

        #region Rotation Commands

        /// <summary>
        /// Changes the angle to the transformed angle.
        /// </summary>
        internal void ReverseLayoutFormTransform()
        {
            Global.Instance.FloorPlan.LayoutLayout.LayoutTransformRotateAngle -= 180;
            Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle = (Global.Instance.FloorPlan.LayoutLayout.LayoutTransformRotateAngle + 180) % 360;
        }

        /// <summary>
        /// In case we're zooming an element that was added, we want to make it relative to the layout's scale.
        /// </summary>
        private void ReverseScaleOfNewElement(ILayoutElement element, decimal scale)
        {
            if ((element.DmxDevice is IPhysicalDevice))
            {
                var lightForm = Global.GetService<ILightForm>();
                element.LightForm.CopyInto(lightForm);
                lightForm.Rotation = 360 - Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle;
                lightForm.Scale = Global.DefaultScale / scale;

                lightForm = Global.GetService<ILightForm>();
                element.HighlightForm.CopyInto(lightForm);
                lightForm.Rotation = 360 - Global.Instance.FloorPlan.LayoutLayout.GroupTransformRotateAngle;
                lightForm.Scale = Global.DefaultScale / scale;
            }
        }

        #endregion Rotation Commands

        #region Shape and Image Modes

        /// <summary>
        /// Reverses layoutTransformation rotation angle.
        /// </summary>
        internal void HandleCanvasPreviewMouseRightButtonDown()
        {
            if (!Global.Instance.FloorPlan.LayoutLayout.IsModified && (Global.Instance.RotationMode == Rotation.Shape || Global.Instance.RotationMode == Rotation.Image))
            {
                ReverseLayoutFormTransform();
            }
        }
        #endregion Shape and Image Modes

        #region IndicatorRefreshers

        /// <summary>
        /// Checks if a selected shape exists and then sets its indicator accordingly.
        /// </summary>
        internal void HandleMouseStop(object sender, MouseEventArgs e)
        {
            if (mouse3DState == MouseWaveState.Down && Global.Instance.FloorPlan.LayoutLayout is LayoutLayout && ((LayoutLayout)Global.Instance.FloorPlan.LayoutLayout).DraggedElement)
            {
                PropertyEditor.RefreshProperty("Location");
                PropertyEditor.RefreshProperty("Scale");
                PropertyEditor.RefreshProperty("Rotation");
                ((LayoutLayout)Global.Instance.FloorPlan.LayoutLayout).DraggedElement = false;
            }
            mouse3DState = MouseWaveState.Up;
        }

        /// <summary>
        /// Checks if we are in image mode and if there was a positive size check happening, then
        /// we use the actual size defined on the brush.
        /// </summary>
        private void HandleImageSizeIndicatorRefresh(ScenePreview.ImageBrush imageBrush)
        {
            var actualView = Global.GetService<IActualviewService>();

            if (Global.Instance.EditGroup.IsVisible && Global.Instance.EditGroup.ToEdit != null)
            {
                SetIndicatorSize(Global.Instance.EditGroup.ToEdit.Size);
                SetIndicatorPosition(Global.Instance.EditGroup.ToEdit.Location);
            }
            else if (Global.Instance.RotationMode == Rotation.Image
                && actualView != null
                && actualView.Carrier != null
                && actualView.Carrier.IsGreaterThanZero)
            {
                SetIndicatorSize(actualView.Carrier, imageBrush);
            }
            else if (imageBrush != null)
            {
                this._imageSizeIndicatorLb.Content = string.Format(
                    "{0} {1}    {2} {3}",
                    Lang["MainWindow_SizeIndicator_W"],
                    Math.Round(imageBrush.ActualImageWidth, 2),
                    Lang["MainWindow_SizeIndicator_H"],
                    Math.Round(imageBrush.ActualImageHeight, 2));
            }
        }

        /// <summary>
        /// Updates the size and position indicator for when an ILayoutElement is moved.
        /// </summary>
        internal void HandleMovedIndicatorRefresh(object sender, ValueChangedEventArgs e)
        {
            if (e.Obj is ILayoutElement)
            {
                if (e.Name.Equals(Torverex.Scene.LayoutElement.AttrSize))
                {
                    SetIndicatorSize((Size)e.Val);
                }
                if (e.Name.Equals(Torverex.Scene.LayoutElement.AttrLocation))
                {
                    SetIndicatorPosition((Location)e.Val);
                }
                HandleImageSizeIndicatorRefresh(Global.GetService<IImagebrushService>().Brush);
            }
        }

        /// <summary>
        /// Sets the width and height within our UI control.
        /// </summary>
        /// <param name="w">Width.</param>
        /// <param name="h">Height.</param>
        internal void SetIndicatorSize(decimal w, decimal h)
        {
            this._sizeIndicatorLb.Content = string.Format(
                "{0} {1}    {2} {3}",
                Lang["MainWindow_SizeIndicator_W"],
                Math.Round(w, 2),
                Lang["MainWindow_SizeIndicator_H"],
                Math.Round(h, 2));
        }

        internal void SetIndicatorSize(Size size)
        {
            SetIndicatorSize(size.W, size.H);
        }

        /// <summary>
        /// Sets the width and height within our UI control for a merge of two sizes.
        /// </summary>
        private void SetIndicatorSize(Torverex.Scene.LayoutElement torverexCarrier, ScenePreview.ImageBrush scpreImageBrush)
        {
            var size = new Size(
                torverexCarrier.Width * scpreImageBrush.ActualImageWidth,
                torverexCarrier.Height * scpreImageBrush.ActualImageHeight);
            SetIndicatorSize(size);
        }

        /// <summary>
        /// Sets the x and y value within our UI control.
        /// </summary>
        /// <param name="x">X - position.</param>
        /// <param name="y">Y - position.</param>
        internal void SetIndicatorPosition(decimal x, decimal y)
        {
            this._positionIndicatorLb.Content = string.Format(
                "{0} {1}    {2} {3}",
                Lang["MainWindow_PositionIndicator_X"],
                Math.Round(x, 2),
                Lang["MainWindow_PositionIndicator_Y"],
                Math.Round(y, 2));
        }

        internal void SetIndicatorPosition(Location location)
        {
            SetIndicatorPosition(location.X, location.Y);
        }
        #endregion IndicatorRefreshers

        /// <summary>
        /// Switches to the first tab whenever the closed tab is opened again.
        /// </summary>
        private void TabsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Tabs.SelectedItem.Equals(this.SetupTab))
            {
                this._projectSetupToolWindow.Select();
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

        private void RemoveElementsFromStorage(List<ILayoutElement> shapes)
        {
            var floorPlan = Global.Instance.FloorPlan;
            foreach (var shape in shapes)
            {
                bool foundPatch = false;
                foreach (var layout in floorPlan.Layouts.Reverse().ToList())
                {
                    if (!foundPatch)
                    {
                        if (layout is PatchLayout)
                        {
                            this.DeleteElementFromCollection(shape, new ILayoutNotifier[] { (PatchLayout)layout, (PatchLayout)floorPlan.PatchLayout }, floorPlan);
                            foundPatch = true;
                        }
                    }
                    else
                    {
                        if (layout is LayoutLayout)
                        {
                            this.DeleteElementFromCollection(shape, new ILayoutNotifier[] { (LayoutLayout)layout }, floorPlan);
                        }
                    }
                }
            }
        }

        private void DeleteElementFromCollection(ILayoutElement element, ILayoutNotifier[] layoutNotifiers, FloorPlan floorPlan)
        {
            if (element is Patch.Patch && !(element is PixelLine) && !(element is PixelMap)) return;

            // It doesn't hurt to repaint the layout when we remove an element, so when we have ILayoutElement
            // at all, we simply make the parent layout repaint.
            if (layoutNotifiers != null)
            {
                // Patch.PixelMap has a reference to the PatchLayout
                if (layoutNotifiers.Length == 2)
                {
                    ((PatchLayout)layoutNotifiers[layoutNotifiers.Length - 2]).RemovePreviewElement(element);
                }
                // Torverex.Scene.Illuminator has a reference to a LayoutLayout
                if (layoutNotifiers.Length == 1)
                {
                    ((LayoutLayout)layoutNotifiers[layoutNotifiers.Length - 1]).RemovePreviewElement(element);
                }
            }            
        }

        #endregion Delete-On-Layout

        #region StatusBar

        private void HomepageLinkClicked(object sender, RoutedEventArgs e)
        {
            Process.Start(Lang["MainWindow_Statusbar_Homepage_Link_Url"]);
            e.Handled = true;
        }

        #endregion StatusBar

        #region Closing

        /// <summary>
        /// Stops all background threads and saves the last used user configuration.
        /// </summary>
        private void HandleEventWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!LoadStorage.ResetFloorPlanWithConfirm())
            {
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
                Global.IsClosing = true;
                // destract WaveEngine 3D, because by closing the application DMX512 sometimes plays back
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
                    if(ex.ToString() != "System.NullReferenceException: Object reference not set to an instance of an object.\n   at WaveEngine.Framework.ManagedApplicationInstance.Destroy()\n   at WaveEngine.Framework.Application.Destroy()\n   at WaveEngine.Forms.WaveControl.Destroy()\n   at Sympholight.MainWindow.HandleEventWindowClosing(Object sender, CancelEventArgs e)")
                        Global.LogHelper.Error("MainWindow::HandleEventWindowClosing:" + ex.Message + "|" + ex.StackTrace);
                }
                finally
                {
                    Global.IsClosing = false;
                }
                
                GlobalControl.Instance.Stop();
                DeviceLib.TransferFlash(null, null);
                try
                {
                    var loadStrategy = new OptionsLoadAndSaveStrategy();
                    loadStrategy.TrySaveCachedOptions(Global.Instance.Options);
                }
                catch (Exception ex)
                {
                    Global.LogHelper.Error("MainWindow::ExceptionTrySaveCachedOptions:" + ex.Message + "|" + ex.StackTrace);
                }
            }
        }

        #endregion Closing

        #region Window Loaded

        /// <summary>
        /// Embeds the tabs within our main tabs.
        /// </summary>
        private void HandleWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                #region Fix Focus cannot enter Context Menu with winkeys on certain Windows systems
                HwndSource source = (HwndSource)HwndSource.FromVisual(_previewGridMenu);
                source.AddHook(this._previewGridMenu.WndProc);
                #endregion

                Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
                // Logging
                this.LogTabItem.Content = new LogView(DayLog);

                // Automation
                ScriptingTabItem.Content = new ScriptingWindow();
                ActionPadTabItem.Content = new GuiEditorWindow();
                WorkflowTabItem.Content = new WorkFlowEditorView(Global.Instance.Timeline);

                // DMX
                DmxOutputGrid outputGrid = null;
                try
                {
                    outputGrid = new DmxOutputGrid();
                }
                catch (Exception)
                {
                    outputGrid = new DmxOutputGrid();
                }

                OutputTabItem.Content = outputGrid;

                var outputProvider = new ServiceToOutputConverter(outputGrid);
                outputProvider.Attach();

                // RDM
                DmxOutput.Rdm.RdmArea rdm_area = new DmxOutput.Rdm.RdmArea();
                Global.Instance.RdmController = new DmxOutput.Rdm.Controller();
                Global.Instance.RdmModel = new DmxOutput.Rdm.Model(rdm_area);
                RdmToolWindow.Content = rdm_area;

                // DALI  
                DaliVirtualDevicesView.SetupDaliViewLabels();
                DaliVirtualDevicesView.SetupConvertedLabels();
                Global.GetService<IActualviewService>().UpdateCarrier();
#if DEBUG
                DiagnosticControl.Visibility = Visibility.Visible;
#endif // DEBUG

                #region Make use of newer AppVeyroHelper
                const int headerWidth = 200;
                const int objectHeight = 26;
                const int lightGroupHeightExtrapolated = 213;
                const int patternHeightExtrapolated = 243;
                const int darkLightGroupHeight = 310;
                const int darkPatternHeight = 337;

                if (Global.LuminaireNameAV.Equals("app-veyor-help") && System.IO.Path.GetFileName(Global.CurrentDirectory) != "software")
                {
                    this.Width = headerWidth + (objectHeight * Global.LightListCount);
                    this.Height = this.Width / Global.Ratio16X9;

                    switch (Global.LuminaireListAV.ToLower())
                    {
                        case "light":
                        case "light-dark":
                            var lightSplitter = new GridSplitter() {Width = 10, HorizontalAlignment = HorizontalAlignment.Right};
                            LayoutSlot.Children.Add(lightSplitter);
                            LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                            LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + lightGroupHeightExtrapolated) / 3 * 2;
                            LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + lightGroupHeightExtrapolated) / 3 * 2);
                            this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + lightGroupHeightExtrapolated) / 3);
                            if (Global.LuminaireListAV.ToLower() == "light-dark")
                            {
                                LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                                LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + darkLightGroupHeight) / 2;
                                LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + darkLightGroupHeight) / 2);
                                this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + darkLightGroupHeight) / 2);
                            }
                            break;
                        case "pixelline":
                        case "pixelline-dark":
                            var patternSplitter = new GridSplitter() {Width = 10, HorizontalAlignment = HorizontalAlignment.Right};
                            LayoutSlot.Children.Add(patternSplitter);
                            LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                            LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + patternHeightExtrapolated) / 2;
                            LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + patternHeightExtrapolated) / 2);
                            this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + patternHeightExtrapolated) / 2);
                            if (Global.LuminaireListAV.ToLower() == "pixelline-dark")
                            {
                                LayoutSlot.ColumnDefinitions[3].MinWidth = 150;
                                LayoutSlot.ColumnDefinitions[3].MaxWidth = (headerWidth + darkPatternHeight) / 2;
                                LayoutSlot.ColumnDefinitions[3].Width = new GridLength((headerWidth + darkPatternHeight) / 2);
                                this.Width = headerWidth + (objectHeight * Global.LightListCount) + ((headerWidth + darkPatternHeight) / 2);
                            }
                            break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(Lang["MainWindow_Initialize_Failed"] + ex + " " + ex.StackTrace, Lang["MainWindow_Initialize_Failed_Title"]);
                this.Close();
            }

            HandleMainWindowInitializedPostTabsContent(sender, e);
            this.GetService<IUserLanguageMessageService>().removeEmptyStringKeys();

            if (this.ActiproZoomSlider.Minimum >= this.ActiproZoomSlider.Value || this.ActiproZoomSlider.Value >= this.ActiproZoomSlider.Maximum)
            {
                SetZoom(100);
            }
            this._zoomTextbox.Text = String.Format(Lang["MainWindow_Zoom_ScaleIndicator_Pattern"], Math.Round(ActiproZoomSlider.Value));

            ResetPropertyGrid(null);

            Global.Instance.FloorPlan.LayoutLayout.HandleMouseMiddleButtonPressed();
            Global.Instance.ArtNetPingResolvers.CalculateManualIp = Global.ArtNetPingResolvers.CalculateManualIp;
        }

        #endregion Window Loaded

        #region Image_Editing

        private void HandleImageEditingModeButtonClick(object sender, RoutedEventArgs e)
        {
            SetupImageEditingMode();
        }
        #endregion Image_Editing

        #region Test_Mode

        private void HandleTestModeChecked(object sender, RoutedEventArgs e)
        {
            SetupTestMode();
        }

        private void HandleTestModeUnchecked(object sender, RoutedEventArgs e)
        {
             Global.Instance.FloorPlan.LayoutLayoutTestMode = false;
        }

        private void HandleMoveScaleRotatePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.SeBtn.IsChecked == true)
            {
                HandleSeBtnButtonClick(sender, e);
            }
        }

        #endregion Test_Mode
        
        #region OpenGL_Exception_Handler

        private void DebugThreadAccessViolation(object sender, RoutedEventArgs e)
        {
            IntPtr ptr = (IntPtr)0xdeadbeef;
            this._previewGridMenu.CloseWhenMouseMoves(ptr);
        }

        #endregion OpenGL_Exception_Handler
        
        #region Ribbon_Preview
        
        private void HandleBuildModeButtonClick(object sender, RoutedEventArgs e)
        {
            if (!Global.Instance.IsAnythingChanged)
            {
                return;
            }
            SetupBuildMode();
        }

        private void HandlePatchModeButtonClick(object sender, RoutedEventArgs e)
        {
            if (Global.GetService<ISelectService>().SelectedGroups.Count != 1) CancelEdit();
            SetupDmx512Mode();
        }
        #endregion Ribbon_Preview

        #region Layout_Alignment

        public void LayoutAlignLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignLeft();
            e.Handled = true;
        }

        public void LayoutAlignRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignRight();
            e.Handled = true;
        }

        public void LayoutAlignTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignTop();
            e.Handled = true;
        }

        public void LayoutAlignBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignBottom();
            e.Handled = true;
        }

        public void LayoutAlignHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignHorizontalCenter();
            e.Handled = true;
        }

        public void LayoutAlignVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.AlignVerticalCenter();
            e.Handled = true;
        }

        #endregion Layout_Alignment

        #region Layout_Spacing

        public void LayoutSpaceHorizontallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.SpaceHorizontal();
            e.Handled = true;
        }

        public void LayoutSpaceVerticallyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.SpaceVertical();
            e.Handled = true;
        }

        #endregion Layout_Spacing

        #region Layout_Distribute
       
        public void LayoutDistributeTopCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeTop();
            e.Handled = true;
        }

        public void LayoutDistributeBottomCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeBottom();
            e.Handled = true;
        }

        public void LayoutDistributeHorizontalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeHorizontalCenter();
            e.Handled = true;
        }

        public void LayoutDistributeVerticalCenterCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeVerticalCenter();
            e.Handled = true;
        }

        public void LayoutDistributeLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeLeft();
            e.Handled = true;
        }

        public void LayoutDistributeRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutControls.DistributeRight();
            e.Handled = true;
        }

        #endregion Layout_Distribute


        #region PatchAddressing_RowwiseTopLeft

        public void PatchAddressRowwiseTopLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseTopRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseBottomLeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseBottomRightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_RowwiseTopLeft

        #region PatchAddressing_ColumnwiseTopLeft

        public void PatchAddressColumnwiseTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_ColumnwiseTopLeft
        
        #region PatchAddressing_RowwiseSnakeTopLeft

        public void PatchAddressRowwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeTopLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressRowwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressRowwiseSnakeBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_RowwiseSnakeTopLeft
        
        #region PatchAddressing_ColumnwiseSnakeTopLeft

        public void PatchAddressColumnwiseSnakeTopLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeTopLeft();
                e.Handled = true;
            }

        }

        public void PatchAddressColumnwiseSnakeTopRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeTopRight();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseSnakeBottomLeftCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeBottomLeft();
                e.Handled = true;
            }
        }

        public void PatchAddressColumnwiseSnakeBottomRightCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutControls = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();
            if (layoutControls != null)
            {
                layoutControls.PatchAddressColumnwiseSnakeBottomRight();
                e.Handled = true;
            }
        }

        #endregion PatchAddressing_ColumnwiseSnakeTopLeft

        private void GenerateRandomSensorDataClicked(object sender, EventArgs e)
        {
            CreateForensicData dialog = new CreateForensicData();
            dialog.ShowDialog();
        }

        #region Patches, Layouts

        private void BtnCreateFaderMatrix1(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(1);
        }

        private void BtnCreateFaderMatrix2(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(2);
        }

        private void BtnCreateFaderMatrix3(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(3);
        }

        private void BtnCreateFaderMatrix4(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(4);
        }

        private void BtnCreateFaderMatrix5(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(5);
        }

        private void BtnCreateFaderMatrix6(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(6);
        }

        private void BtnCreateFaderMatrix7(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(7);
        }

        private void BtnCreateFaderMatrix8(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(8);
        }

        private void BtnCreateFaderMatrix9(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(9);
        }

        private void BtnCreateFaderMatrix10(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(10);
        }

        private void BtnCreateFaderMatrix11(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(11);
        }

        private void BtnCreateFaderMatrix12(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(12);
        }

        private void BtnCreateFaderMatrix13(object sender, RoutedEventArgs e)
        {
            this.CreateFaderMatrix(13);
        }
        #endregion Patches, Layouts

        #region Debugging
        private void DebugPrintWires(object sender, RoutedEventArgs e)
        {
            System.Windows.MessageBox.Show("Wires: " + Global.Instance.Wave3DModel.Wires.Count);
            Trace.WriteLine("Wires: " + Global.Instance.Wave3DModel.Wires.Count);
        }

        private void DebugPrintContent(object sender, RoutedEventArgs e)
        {
            foreach (var floorPlanLayout in Global.Instance.FloorPlan.Layouts)
            {
                if (floorPlanLayout is PatchLayout)
                {
                    Trace.WriteLine("PatchLayout: " + this._layoutPropertyGrid.Elements.Count);
                    Trace.WriteLine("PatchLayout ((PatchLayout)floorPlanLayout): " + ((PatchLayout) floorPlanLayout).Elements.Count);
                }
                else
                {
                    if (floorPlanLayout is LayoutLayout)
                    {
                        Trace.WriteLine("LayoutLayout: " + this._layoutPropertyGrid.Elements.Count);
                        Trace.WriteLine("LayoutLayout ((LayoutLayout)floorPlanLayout): " + ((LayoutLayout)floorPlanLayout).Elements.Count);
                    } 
                    else
                    {
                        Trace.WriteLine("You are a freak!");
                    }
                }
            }
        }

        private void DebugPrintCommandStack(object sender, RoutedEventArgs e)
        {
            Global.Instance.CommandStack.DebugCommandStacks();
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
            Global.Instance.Wave3DModel.SetMaterialsEmpty();
        }

        private void Disable3DControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlDispatchingDisabled = true;
        }

        private void Enable3DControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlDispatchingDisabled = false;
        }

        private void DisablePlayerControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlPlayingDisabled = true;
        }

        private void EnablePlayerControl(object sender, RoutedEventArgs e)
        {
            Global.IsControlPlayingDisabled = false;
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
            GlobalControl.Instance.ForceReset();
        }

        private void DebugWireModelEmpty(object sender, RoutedEventArgs e)
        {
            Global.Instance.Wave3DModel.SetMaterialsEmpty();
        }

        private void DebugResetWireRenderer(object sender, RoutedEventArgs e)
        {
                Global.Instance.Wave3DModel.WireRendererEnabled = false;
                Global.Instance.Wave3DModel.WireRendererEnabled = true;
        }


        private void SourceEffectsTreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            ((System.Windows.Controls.TreeView)sender).Focus();
        }

        private void SourceEffectsTreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.TreeView)sender).Focus();
        }

        private void SourceEffectsTreePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.TreeView)sender).Focus();
        }

        #region DALI_WINDOW_COMMANDS
        private void DebugGenerate100Toasts(object sender, RoutedEventArgs e)
        {
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.2");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.3");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.101");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.4");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.100");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.1");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.50");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.51");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.52");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.53");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.54");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.55");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.56");
            Global.GetService<IToastingService>().PopupPing(@"10.0.0.57");
            e.Handled = true;
        }
        #endregion DALI_WINDOW_COMMANDS

        #region Commands Patch Context Menu
        public void PatchAutoAddressCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var layout = Global.GetService<ISelectService>().SelectedLayouts.FirstOrDefault();

            e.CanExecute = layout is PatchLayout && layout.SelectedElements.Count > 0;
        }

        private void RemovePatchingSelectionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;
            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode && Global.Instance.FloorPlan.LayoutLayout is PatchLayout patchLayout && !Global.Instance.FloorPlan.LayoutLayout.Selected)
                {
                    patchLayout.RemoveManualPatching();
                }
            }
        }

        private void RemovePatchingSelectionCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout;
            e.Handled = true;
        }

        private void RemovePatchingLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;

            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode)
                {
                    Global.Instance.FloorPlan.LayoutLayout.RemoveAutomatedPatching();
                }
            }
        }

        private void RemovePatchingLayoutCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout && ((PatchLayout)Global.Instance.FloorPlan.LayoutLayout).Elements.OfType<Patch.Patch>().Any() && Global.GetService<ISelectService>().SelectedLayouts.ToList().Contains(Global.Instance.FloorPlan.LayoutLayout);
            e.Handled = true;
        }

        private void RemovePatchingAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Global.Instance.IsAnythingChanged = true;

            if (Global.GetService<BulkChangeService>() == null)
            {
                if (Global.Instance.IsPatchMode)
                {
                    foreach (var layout in Global.Instance.FloorPlan.Layouts.Where(l => l is PatchLayout).ToList())
                    {
                        ((PatchLayout)layout).RemoveAutomatedPatching();
                    }
                }
            }
        }

        private void RemovePatchingAllCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Global.Instance.FloorPlan.LayoutLayout is PatchLayout;
            e.Handled = true;
        }

        #region Copy and paste
        private void CopyCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Global.Instance.FloorPlan.LayoutLayout is PatchLayout) && Global.GetService<ISelectService>().SelectedElements.Count > 0;
            e.Handled = e.CanExecute;
        }

        private void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CopyManager.MakeCopy(Global.GetService<ISelectService>().SelectedElements);
            e.Handled = true;
        }

        private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (Global.Instance.FloorPlan.LayoutLayout is PatchLayout) &&
                            Clipboard.ContainsText() && Clipboard.GetText().StartsWith("{\"isSympholight");

            e.Handled = e.CanExecute;
        }

        private void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if ((Visibility.Visible == LayoutPatchVisibility) || (Global.Instance.Options.SetLayoutMode == Mode3D.PerspectiveViewCtrlArrows || Global.Instance.Options.SetLayoutMode == Mode3D.IsometricViewCtrlArrows))
            {
                CopyManager.MakeIfPossible();
                e.Handled = true;
            }
        }
        #endregion
        #endregion Commands Patch Context Menu
    }
}
