/*
 * Holds the editor-side services of a Wave3D canvas configuration as settable properties, each
 * paired with its own change event. These services are the address and layout editors, the command
 * and selection managers, layout layers, scene tools, show files, the timeline editor and the
 * clipboard. Every setter follows one pattern: it skips the write when the stored value is
 * non-null and equal to the incoming one, otherwise it stores the value and then raises the
 * matching event. A subscriber attached before an assignment therefore learns of every swap of
 * that service, and no other call order is required.
 */
using Autofac;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices;
using Torverex.OldRenderEngine;
using Torverex.Sympholight.EDmx;
using Sympholight.Commands;
using Sympholight.Editor;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using Sympholight.Wave3D.Camera;
using Sympholight.Wave3D.LayoutLayers;
using Sympholight.Wave3D.Tools;
using System;
using Xceed.Wpf.Toolkit;

namespace Sympholight.Wave3D.Config
{
  public class WaveEditorsConfig : WaveBaseSubConfig, IWaveEditorsConfig
  {
    #region Private Member Objects

    /// <summary>
    /// Backing fields start null and are written only through their property setters, so every
    /// change goes through the guard and raises its event.
    /// </summary>
    private AddressEditor _addressEditor;
    private ICommandManager _commandManager;
    private ISelectionManager _contentSelectionManager;
    private LayoutEditor _layoutEditor;
    private ILayoutLayerManager _layoutLayerManager;
    private Torverex.OldRenderEngine.LayoutManager _layoutManager;
    private ISceneToolManager _sceneToolManager;
    private ISelection3DManager _selection3DManager;
    private ISelection3DMerger _selection3DMerger;
    private ISelectionManager _selectionManager;
    private IShowFileManager _showFileManager;
    private Timeline.Control.TimelineCloneEditor _timeLineEditor;
    private Wave3DClipboard _wave3DClipboard;

    #endregion

    #region Constructors

    /// <summary>
    /// The root configuration is handed to WaveBaseSubConfig and nothing else is initialised here,
    /// so every service property reads null until something assigns it.
    /// </summary>
    public WaveEditorsConfig(IWaveCanvasConfiguration rootConfiguration)
      : base(rootConfiguration)
    {
    }

    #endregion

    #region IWaveEditorsConfig Implementation

    #region Events

    /// <summary>
    /// The AddressEditorChanged event.
    /// </summary>
    public event EventHandler AddressEditorChanged;
    
    /// <summary>
    /// The CommandManagerChanged event.
    /// </summary>
    public event EventHandler CommandManagerChanged;
    
    /// <summary>
    /// The ContentSelectionManagerChanged event.
    /// </summary>
    public event EventHandler ContentSelectionManagerChanged;
    
    /// <summary>
    /// The LayoutEditorChanged event.
    /// </summary>
    public event EventHandler LayoutEditorChanged;
    
    /// <summary>
    /// The LayoutLayerManagerChanged event.
    /// </summary>
    public event EventHandler LayoutLayerManagerChanged;
    
    /// <summary>
    /// The LayoutManagerChanged event.
    /// </summary>
    public event EventHandler LayoutManagerChanged;

    /// <summary>
    /// The SceneToolManagerChanged event.
    /// </summary>
    public event EventHandler SceneToolManagerChanged;

    /// <summary>
    /// The Selection3DManagerChanged event.
    /// </summary>
    public event EventHandler Selection3DManagerChanged;

    /// <summary>
    /// The Selection3DMergerChanged event.
    /// </summary>
    public event EventHandler Selection3DMergerChanged;

    /// <summary>
    /// The SelectionManagerChanged event.
    /// </summary>
    public event EventHandler SelectionManagerChanged;

    /// <summary>
    /// The ShowFileManagerChanged event.
    /// </summary>
    public event EventHandler ShowFileManagerChanged;
    
    /// <summary>
    /// The TimeLineEditorChanged event.
    /// </summary>
    public event EventHandler TimeLineEditorChanged;

    /// <summary>
    /// The Wave3DClipboardChanged event.
    /// </summary>
    public event EventHandler Wave3DClipboardChanged;

    #endregion

    #region Properties

    /// <summary>
    /// The AddressEditor property.
    /// </summary>
    public AddressEditor AddressEditor
    { 
      get { return _addressEditor; }
      set
      {
        // The guard only short-circuits when a value is already stored. With a null field,
        // assigning null again still stores it and raises AddressEditorChanged, so handlers must
        // tolerate null values and repeated notifications. Equality comes from the stored object's
        // Equals, which is reference identity unless that type overrides it.
        if (_addressEditor != null && _addressEditor.Equals(value)) return;
        _addressEditor = value;
        // Raised after the field is written, so a handler reading AddressEditor sees the new
        // instance. Handlers run synchronously inside the setter, and the null-conditional call
        // skips raising when nobody has subscribed.
        AddressEditorChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The CommandManager property.
    /// </summary>
    public ICommandManager CommandManager
    {
      get { return _commandManager; }
      set
      {
        // For a type without a custom Equals, re-assigning the same CommandManager instance is a
        // no-op. Replacing it with another instance, or clearing it to null, raises
        // CommandManagerChanged.
        if (_commandManager != null && _commandManager.Equals(value)) return;
        _commandManager = value;
        CommandManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The ContentSelectionManager property.
    /// </summary>
    public ISelectionManager ContentSelectionManager
    {
      get { return _contentSelectionManager; }
      set
      {
        // ContentSelectionManager and SelectionManager share the ISelectionManager type but have
        // separate fields and events. Setting one never raises the other's event, even when the
        // same instance is assigned to both.
        if (_contentSelectionManager!= null && _contentSelectionManager.Equals(value)) return;
        _contentSelectionManager = value;
        ContentSelectionManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The LayoutEditor property.
    /// </summary>
    public LayoutEditor LayoutEditor
    {
      get { return _layoutEditor; }
      set
      {
        if (_layoutEditor != null && _layoutEditor.Equals(value)) return;
        _layoutEditor = value;
        LayoutEditorChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The LayoutLayerManager property.
    /// </summary>
    public ILayoutLayerManager LayoutLayerManager
    {
      get { return _layoutLayerManager; }
      set
      {
        if (_layoutLayerManager != null && _layoutLayerManager.Equals(value)) return;
        _layoutLayerManager = value;
        LayoutLayerManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The LayoutManager property.
    /// </summary>
    public Torverex.OldRenderEngine.LayoutManager LayoutManager
    {
      get { return _layoutManager; }
      set
      {
        // Example with default reference equality: assigning manager A to an empty property stores
        // A and raises LayoutManagerChanged. Assigning A again returns here without an event, and
        // assigning a different manager B stores B and raises the event again.
        if (_layoutManager != null && _layoutManager.Equals(value)) return;
        _layoutManager = value;
        LayoutManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The SceneToolManager property.
    /// </summary>
    public ISceneToolManager SceneToolManager
    {
      get { return _sceneToolManager; }
      set
      {
        if (_sceneToolManager != null && _sceneToolManager.Equals(value)) return;
        _sceneToolManager = value;
        SceneToolManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The Selection3DManager property.
    /// </summary>
    public ISelection3DManager Selection3DManager
    {
      get { return _selection3DManager; }
      set
      {
        if (_selection3DManager != null && _selection3DManager.Equals(value)) return;
        _selection3DManager = value;
        Selection3DManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The Selection3DMerger property.
    /// </summary>
    public ISelection3DMerger Selection3DMerger
    {
      get { return _selection3DMerger; }
      set
      {
        if (_selection3DMerger != null && _selection3DMerger.Equals(value)) return;
        _selection3DMerger = value;
        Selection3DMergerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The SelectionManager property.
    /// </summary>
    public ISelectionManager SelectionManager
    {
      get { return _selectionManager; }
      set
      {
        if (_selectionManager != null && _selectionManager.Equals(value)) return;
        _selectionManager = value;
        SelectionManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The ShowFileManager property.
    /// </summary>
    public IShowFileManager ShowFileManager
    {
      get { return _showFileManager; }
      set
      {
        if (_showFileManager != null && _showFileManager.Equals(value)) return;
        _showFileManager = value;
        ShowFileManagerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The TimeLineEditor property.
    /// </summary>
    public Timeline.Control.TimelineCloneEditor TimeLineEditor
    {
      get { return _timeLineEditor; }
      set
      {
        // Same guard as the other services. The equality check runs on the currently stored
        // editor, so a null incoming value is compared against it rather than dereferenced.
        if (_timeLineEditor != null && _timeLineEditor.Equals(value)) return;
        _timeLineEditor = value;
        TimeLineEditorChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Holds the active Wave3DClipboard
    /// </summary>
    public Wave3DClipboard Wave3DClipboard
    {
      get { return _wave3DClipboard; }
      set
      {
        // The event carries no payload beyond a fresh EventArgs, so handlers read the property
        // itself to get the new clipboard.
        if (_wave3DClipboard != null && _wave3DClipboard.Equals(value)) return;
        _wave3DClipboard = value;
        Wave3DClipboardChanged?.Invoke(this, new EventArgs());
      }
    }

    #endregion

    #endregion
  }
}
