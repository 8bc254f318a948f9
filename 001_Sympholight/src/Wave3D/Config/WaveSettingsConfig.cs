using System;
using Sympholight.Wave3D.Controls;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using Torverex.Devices.Arrangement;
using System.ComponentModel;
using Sympholight.Interfaces.Wave3D.Config;
using Torverex.Content.Model;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using Sympholight.TestingTools;

namespace Sympholight.Wave3D.Config
{
    /// <summary>
    /// Holds the 3D canvas's editor settings as properties that each raise their own change event,
    /// so listeners can react to a single setting. Each setter compares the new value with the
    /// stored one, stores it and then invokes the event synchronously, so handlers already read the
    /// new value. If a handler throws, the new value stays stored. LayoutGroup also relays one
    /// property change from the assigned group, and SetupMode raises LayoutGroupChanged as well as
    /// its own event.
    /// </summary>
    public class WaveSettingsConfig : WaveBaseSubConfig, IWaveSettingsConfig
    {
        /// <summary>
        /// The constructor sets none of these fields, so they start at their defaults: false, 0,
        /// zero vectors, the zero value of each enum, and null for object references. No event
        /// fires until a setter first changes one.
        /// </summary>
        bool _borderVisible;
        ControlLayout _controlLayout;
        DeviceLibraryTree _deviceLibraryTree;
        Vector3 _gridCellSize;
        Vector3 _gridPosition;
        Vector3 _gridSize;
        bool _gridVisible;
        bool _isSequenceEffectRectangleVisible;
        GroupEffectRectangleState _groupEffectRectangleState;
        bool _matrixOffsetBorder;
        float _matrixOffsetX;
        float _matrixOffsetY;
        SceneTab _sceneTab;
        SceneTools _sceneTool;
        DesignTimeContentObject _sequenceItem;
        LayoutGroup _layoutGroup;
        SetupMode _setupMode;
        bool _smoothLed;
        bool _snapToGrid;
        TestingTool _testingTool;

        /// <summary>
        /// The root configuration is only passed to the base class; no setting is initialised and
        /// no event is raised here.
        /// </summary>
        public WaveSettingsConfig(IWaveCanvasConfiguration rootConfiguration) : base(rootConfiguration) { }

        public bool BorderVisible
        {
            get { return _borderVisible; }
            set
            {
                // For bool, enum and number settings, assigning the stored value returns early.
                // Assigning true twice, for example, raises BorderVisibleChanged once.
                if (_borderVisible.Equals(value)) return;
                _borderVisible = value;
                BorderVisibleChanged?.Invoke(this, new EventArgs());
            }
        }

        public ControlLayout ControlLayout
        {
            get { return _controlLayout; }
            set
            {
                // For reference-typed settings the early return needs a value already stored.
                // While the field is null, every assignment, null included, stores the value and
                // raises ControlLayoutChanged. Once a value is set, an Equals-equal value returns
                // silently, and assigning null raises the event.
                if (_controlLayout != null && _controlLayout.Equals(value)) return;
                _controlLayout = value;
                ControlLayoutChanged?.Invoke(this, new EventArgs());
            }
        }

        public DeviceLibraryTree DeviceLibraryTree
        {
            get { return _deviceLibraryTree; }
            set
            {
                if (_deviceLibraryTree != null && _deviceLibraryTree.Equals(value)) return;
                _deviceLibraryTree = value;
                DeviceLibraryTreeChanged?.Invoke(this, new EventArgs());
            }
        }

        public Vector3 GridCellSize
        {
            get { return _gridCellSize; }
            set
            {
                // Vectors are compared with Vector3.Equals, so only a vector that Equals reports
                // as different is stored and announced.
                if (_gridCellSize.Equals(value)) return;
                _gridCellSize = value;
                GridCellSizeChanged?.Invoke(this, new EventArgs());
            }
        }

        public Vector3 GridPosition
        {
            get { return _gridPosition; }
            set
            {
                if (_gridPosition.Equals(value)) return;
                _gridPosition = value;
                GridPositionChanged?.Invoke(this, new EventArgs());
            }
        }

        public Vector3 GridSize
        {
            get { return _gridSize; }
            set
            {
                if (_gridSize.Equals(value)) return;
                _gridSize = value;
                GridSizeChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool GridVisible
        {
            get { return _gridVisible; }
            set
            {
                if (_gridVisible.Equals(value)) return;
                _gridVisible = value;
                GridVisibleChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool IsSequenceEffectRectangleVisible
        {
            get { return _isSequenceEffectRectangleVisible; }
            set
            {
                if (_isSequenceEffectRectangleVisible.Equals(value)) return;
                _isSequenceEffectRectangleVisible = value;
                IsSequenceEffectRectangleVisibleChanged?.Invoke(this, new EventArgs());
            }
        }

        public GroupEffectRectangleState GroupEffectRectangleState
        {
            get { return _groupEffectRectangleState; }
            set
            {
                if (_groupEffectRectangleState.Equals(value)) return;
                _groupEffectRectangleState = value;
                GroupEffectRectangleStateChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool MatrixOffsetBorder
        {
            get { return _matrixOffsetBorder; }
            set
            {
                if (_matrixOffsetBorder.Equals(value)) return;
                _matrixOffsetBorder = value;
                MatrixOffsetBorderChanged?.Invoke(this, new EventArgs());
            }
        }

        public float MatrixOffsetX
        {
            get { return _matrixOffsetX; }
            set
            {
                // float.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN twice
                // raises MatrixOffsetXChanged once. 0f and -0f compare equal, so switching between
                // them neither stores the new value nor raises the event.
                if (_matrixOffsetX.Equals(value)) return;
                _matrixOffsetX = value;
                MatrixOffsetXChanged?.Invoke(this, new EventArgs());
            }
        }

        public float MatrixOffsetY
        {
            get { return _matrixOffsetY; }
            set
            {
                if (_matrixOffsetY.Equals(value)) return;
                _matrixOffsetY = value;
                MatrixOffsetYChanged?.Invoke(this, new EventArgs());
            }
        }

        public SceneTab SceneTab
        {
            get { return _sceneTab; }
            set
            {
                if (_sceneTab.Equals(value)) return;
                _sceneTab = value;
                SceneTabChanged?.Invoke(this, new EventArgs());
            }
        }

        public SceneTools SceneTool
        {
            get { return _sceneTool; }
            set
            {
                if (_sceneTool.Equals(value)) return;
                _sceneTool = value;
                SceneToolChanged?.Invoke(this, new EventArgs());
            }
        }

        public DesignTimeContentObject SequenceItem
        {
            get { return _sequenceItem; }
            set
            {
                // Follows the same null-guarded rule as ControlLayout, so a first assignment of
                // null still raises SequenceItemChanged.
                if (_sequenceItem != null && _sequenceItem.Equals(value)) return;
                _sequenceItem = value;
                SequenceItemChanged?.Invoke(this, new EventArgs());
            }
        }

        public LayoutGroup LayoutGroup
        {
            get { return _layoutGroup; }
            set
            {
                // The old group is unsubscribed before the swap so its later property changes stop
                // reaching this object. An Equals-equal group returns before this step, so the
                // existing subscription stays in place.
                if (_layoutGroup != null)
                {
                    if (_layoutGroup.Equals(value)) return;
                    _layoutGroup.PropertyChanged -= LayoutGroupPropertyChanged;
                }

                _layoutGroup = value;

                // Null is accepted and leaves no group subscribed; LayoutGroupChanged is still
                // raised.
                if (_layoutGroup != null)
                {
                    _layoutGroup.PropertyChanged += LayoutGroupPropertyChanged;
                }
                // The event fires after the new group is subscribed, so a handler that changes
                // IsEffectFrameAutoSize on the group already triggers the relay.
                LayoutGroupChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Forwards a property change from the current group as this object's own event. The sender
        /// becomes this settings object, not the group.
        /// </summary>
        private void LayoutGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsEffectFrameAutoSize is forwarded; nameof yields the bare name
            // "IsEffectFrameAutoSize", which is what the group reports. Other names, and a null
            // PropertyName, are ignored.
            if (e.PropertyName == nameof(LayoutGroup.IsEffectFrameAutoSize))
            {
                LayoutGroupIsEffectFrameAutoSizeChanged?.Invoke(this, new EventArgs());
            }
        }

        public SetupMode SetupMode
        {
            get { return _setupMode; }
            set
            {
                if (_setupMode.Equals(value)) return;

                _setupMode = value;

                // SetupModeChanged fires first, then LayoutGroupChanged. LayoutGroupChanged
                // listeners therefore rerun on every setup mode change even though _layoutGroup
                // itself is unchanged. EventArgs.Empty and a new EventArgs carry no data either
                // way.
                SetupModeChanged?.Invoke(this, EventArgs.Empty);

                LayoutGroupChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool SmoothLed
        {
            get { return _smoothLed; }
            set
            {
                if (_smoothLed.Equals(value)) return;
                _smoothLed = value;
                SmoothLedChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool SnapToGrid
        {
            get { return _snapToGrid; }
            set
            {
                if (_snapToGrid.Equals(value)) return;
                _snapToGrid = value;
                SnapToGridChanged?.Invoke(this, new EventArgs());
            }
        }

        public TestingTool TestingTool
        {
            get { return _testingTool; }
            set
            {
                // Follows the same null-guarded comparison as the other object-typed settings, so
                // TestingToolChanged fires on any assignment while no tool is stored.
                if (_testingTool != null && _testingTool.Equals(value)) return;
                _testingTool = value;
                TestingToolChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Each event matches one property, except LayoutGroupIsEffectFrameAutoSizeChanged, which
        /// matches the relayed group property. All carry empty arguments, so handlers must read the
        /// property to get the value. Raising goes through ?., so an event with no subscribers is
        /// skipped without error.
        /// </summary>
        public event EventHandler BorderVisibleChanged;
        public event EventHandler ControlLayoutChanged;
        public event EventHandler DeviceLibraryTreeChanged;
        public event EventHandler GridCellSizeChanged;
        public event EventHandler GridPositionChanged;
        public event EventHandler GridSizeChanged;
        public event EventHandler GridVisibleChanged;
        public event EventHandler IsSequenceEffectRectangleVisibleChanged;
        public event EventHandler GroupEffectRectangleStateChanged;
        public event EventHandler MatrixOffsetBorderChanged;
        public event EventHandler MatrixOffsetXChanged;
        public event EventHandler MatrixOffsetYChanged;
        public event EventHandler SceneTabChanged;
        public event EventHandler SceneToolChanged;
        public event EventHandler SequenceItemChanged;
        public event EventHandler LayoutGroupChanged;
        public event EventHandler LayoutGroupIsEffectFrameAutoSizeChanged;
        public event EventHandler SetupModeChanged;
        public event EventHandler SmoothLedChanged;
        public event EventHandler SnapToGridChanged;
        public event EventHandler TestingToolChanged;
    }
}
