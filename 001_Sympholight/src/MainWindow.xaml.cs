/*
 * Declares the main ribbon window's bindable status-bar values and the state it keeps: five
 * dependency properties with property wrappers, three help-file names, two log4net loggers, and
 * fields for selection managers, editors, timers, rendering, remote-control clients and view
 * flags. Because the window also implements INotifyPropertyChanged, it can raise change
 * notifications for ordinary properties as well as for these dependency properties.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes.SceneTree;
using Sympholight.ContentTab.Thumbnails;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.EffectTemplateLibrary.ViewModel;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.ShowDeviceTree;
using Sympholight.TestingTools;
using Sympholight.Timeline.Control;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Controls;
using Sympholight.Wave3D.LayoutLayers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Torverex.Base.Utils;
using Torverex.DistributedData.NetFramework;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
using Torverex.OldRenderEngine.Engine;

namespace Sympholight
{
  public partial class MainWindow : RibbonWindow, INotifyPropertyChanged
  {
    #region DependencyProperties

    /// <summary>
    /// Registered as an int with a default of 0, so a binding shows 0 until a value is set.
    /// SetValue on this key notifies every binding to it.
    /// </summary>
    public static readonly DependencyProperty StatusBarControllersContentProperty =
      DependencyProperty.Register(
        nameof(StatusBarControllersContent),
        typeof(int),
        typeof(MainWindow),
        new PropertyMetadata(0));

    public static readonly DependencyProperty StatusBarFixturesContentProperty =
      DependencyProperty.Register(
        nameof(StatusBarFixturesContent),
        typeof(int),
        typeof(MainWindow),
        new PropertyMetadata(0));

    public static readonly DependencyProperty StatusBarSelectedFixturesContentProperty =
      DependencyProperty.Register(
        nameof(StatusBarSelectedFixturesContent),
        typeof(int),
        typeof(MainWindow),
        new PropertyMetadata(0));

    /// <summary>
    /// This count is an int like the others, so any fractional frame rate is lost before it is
    /// stored.
    /// </summary>
    public static readonly DependencyProperty StatusBarFpsContentProperty =
      DependencyProperty.Register(
        nameof(StatusBarFpsContent),
        typeof(int),
        typeof(MainWindow),
        new PropertyMetadata(0));

    /// <summary>
    /// The only string entry; it starts as "READY" without any code assigning it, and a later
    /// SetValue replaces that default.
    /// </summary>
    public static readonly DependencyProperty StatusBarMainContentProperty =
      DependencyProperty.Register(
        nameof(StatusBarMainContent),
        typeof(string),
        typeof(MainWindow),
        new PropertyMetadata("READY"));

    /// <summary>
    /// WPF bindings call GetValue and SetValue directly and skip this wrapper, so logic added to
    /// the getter or setter would not run for bound updates. The (int) cast only works because the
    /// property was registered with typeof(int).
    /// </summary>
    public int StatusBarControllersContent { get => (int)GetValue(StatusBarControllersContentProperty); set => SetValue(StatusBarControllersContentProperty, value); }

    public int StatusBarFixturesContent { get => (int)GetValue(StatusBarFixturesContentProperty); set => SetValue(StatusBarFixturesContentProperty, value); }

    public int StatusBarSelectedFixturesContent { get => (int)GetValue(StatusBarSelectedFixturesContentProperty); set => SetValue(StatusBarSelectedFixturesContentProperty, value); }

    public int StatusBarFpsContent { get => (int)GetValue(StatusBarFpsContentProperty); set => SetValue(StatusBarFpsContentProperty, value); }

    public string StatusBarMainContent { get => (string)GetValue(StatusBarMainContentProperty); set => SetValue(StatusBarMainContentProperty, value); }

    #endregion DependencyProperties

    #region SympholightApiHelpFileName

    /// <summary>
    /// Bare file names with no directory part. These fields are static but not readonly, so any
    /// code in the class can reassign them for every window.
    /// </summary>
    private static string SystemManualFileName = @"SysMan.txt";
    private static string FirstStepsDmxManualFileName = @"FirstSteps.txt";
    private static string SympholightApiHelpFileName = @"SympholightApiHelp.txt";

    #endregion SympholightApiHelpFileName

    /// <summary>
    /// Uses the repository named by LogConfiguration.NotifierRepositoryName, so messages logged
    /// here go to that repository's appenders and not to the default one used by _log.
    /// </summary>
    private static readonly log4net.ILog _notify = log4net.LogManager.GetLogger(Torverex.Base.Logging.LogConfiguration.NotifierRepositoryName, typeof(MainWindow));
    /// <summary>
    /// Logger named "GUI" in the default log4net repository, shared with any other code that asks
    /// for that name.
    /// </summary>
    private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("GUI");

    /// <summary>
    /// Readonly so the object used for locking can never be swapped; two threads locking different
    /// instances would not exclude each other.
    /// </summary>
    private readonly object _syncRoot;
    private readonly string _clientName;
    private readonly SelectionManager _deviceSelectionManager;
    private readonly SelectionManager _sceneSelectionManager;
    private readonly ControlLayoutLibrary _controlLayoutLibrary;
    /// <summary>
    /// DispatcherTimer raises Tick on the dispatcher thread, so its handlers can set the status-bar
    /// dependency properties directly.
    /// </summary>
    private readonly DispatcherTimer _statusBarUpdateTimer;
    private readonly DispatcherTimer _fpsUpdateTimer;
    private readonly DispatcherTimer _selectionUpdateTimer;
    private readonly ContentRenderPipeline _contentRenderPipeline;
    private readonly AddressEditor _addressEditor;
    private TimeLineEditor timeLineEditor;
    private TimelineCloneEditor cloneEditor;
    private readonly RenderManager _renderManager;
    private readonly LayoutLayerManager _layoutLayerManager;
    public WireModel WireModel;
    private DataHubClient Client;
    /// <summary>
    /// Jagged array: each inner byte array is allocated on its own and can have its own length.
    /// </summary>
    private byte[][] _frameBuffers;
    private WaveCanvasManager _waveCanvasManager;
    private bool _isInitialized;
    private bool _isClosing;
    private string _lastProjectPath;
    private string _lastLayoutName;
    private string _statusText;
    private Visibility _toolbarVisibility;
    private bool _isFullScreen;
    private bool _isDeviceTreeVisible;
    private bool _isSceneTreeVisible;
    private bool _isLogVisible;
    private bool _isSimulationRunning;
    private ShowTreeData _showTreeData;
    private SceneTreeData _sceneTreeData;
    private string _draggedItemName;
    private Point _dragStartPoint;
    private bool _isDragging;
    private bool _isMouseDown;
    /// <summary>
    /// Unlike the DispatcherTimer fields, a System.Timers.Timer raises Elapsed on a thread-pool
    /// thread, so its handler must marshal any UI access through the Dispatcher.
    /// </summary>
    private System.Timers.Timer _idleTimer;
    private int _frameCounter;
    private GroupEffectRectangleState _groupEffectRectangleState;
    private Wave3DClipboard _wave3DClipboard;
    private WindowState _previousWindowState;
    private bool _wasMaximizedBeforeFullScreen;
    private string _currentLayoutFile;
    private bool _isProjectLoading;
    private bool _isExporting;
    private long _lastRenderTicks;
    private readonly DispatcherTimer _remoteControlTimer;
    private readonly DispatcherTimer _connectionCheckTimer;
    private readonly List<IRemoteControlClient> _remoteControlClients;
    /// <summary>
    /// A HashSet, so adding the same Guid twice keeps one entry and checking membership does not
    /// require scanning the whole set.
    /// </summary>
    private readonly HashSet<Guid> _selectedDeviceIds;
    private IWaveCanvasConfiguration _waveCanvasConfiguration;
    private readonly SympholightWpfFrontend _frontend;
    private readonly LayoutEditor _layoutEditor;
    private readonly TestingTool _testingTool;
    private readonly SelectionManager _selectionManager;
    private readonly SelectionManager _tablevSelectionManager;
    private TimelineCloneEditor _timelineCloneEditor;
    private Sympholight.ContentTab.Scenes.SceneModelManager _sceneModelManager;
    private EffectFactory kj;

    #region ICommandManager

    /// <summary>
    /// Readonly, so the command manager reference cannot be replaced after construction.
    /// </summary>
    private readonly ICommandManager _commandManager;

    #endregion ICommandManager

    private readonly LruHandling _lruHandling;
    private DelayedActionCall _delayedStatusUpdate;
  }
}
