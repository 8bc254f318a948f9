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

    #region SympholightApiHelpFileName

    /// <summary>
    /// These are relative file names, so they resolve against the current working directory unless
    /// combined with a base path.
    /// </summary>
    private static string SystemManualFileName = @"SysMan.txt";
    private static string FirstStepsDmxManualFileName = @"FirstSteps.txt";
    private static string SympholightApiHelpFileName = @"SympholightApiHelp.txt";

    #endregion SympholightApiHelpFileName

    /// <summary>
    /// Two separate loggers, both static and shared by every window instance; they must be assigned
    /// in a static constructor or initializer because they are readonly.
    /// </summary>
    private static readonly log4net.ILog _notify = log4net.LogManager.GetLogger(Torverex.Base.Logging.LogConfiguration.NotifierRepositoryName, typeof(MainWindow));
    private static readonly log4net.ILog _log = log4net.LogManager.GetLogger("GUI");

    private readonly ContentRenderPipeline _contentRenderPipeline;
    private readonly AddressEditor _addressEditor;
    private readonly RenderManager _renderManager;
    private readonly LayoutLayerManager _layoutLayerManager;
    public WireModel WireModel;
    private WaveCanvasManager _waveCanvasManager;
    private IWaveCanvasConfiguration _waveCanvasConfiguration;
    private readonly SympholightWpfFrontend _frontend;
    private readonly LayoutEditor _layoutEditor;
    private readonly TestingTool _testingTool;
    private readonly SelectionManager _selectionManager;
    private readonly SelectionManager _tablevSelectionManager;
    private TimelineCloneEditor _timelineCloneEditor;
    private Sympholight.ContentTab.Scenes.SceneModelManager _sceneModelManager;
    private ShowTreeData _showTreeData;
    private Wave3DClipboard _wave3DClipboard;
    private EffectFactory kj;

    #region ICommandManager

    private readonly ICommandManager _commandManager;

    #endregion ICommandManager

  }
}
