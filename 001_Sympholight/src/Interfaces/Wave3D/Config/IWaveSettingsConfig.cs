using System;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Sympholight.ShowDeviceTree;
using Sympholight.ShowDeviceTree.DmxLibrary;
using Sympholight.TestingTools;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Controls;
using WaveEngine.Common.Math;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas settings configurations.
    /// </summary>
    public interface IWaveSettingsConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas canvas border visibility setting.
        /// </summary>
        bool BorderVisible { get; set; }

        /// <summary>
        /// Wave3d Canvas user interface control layout.
        /// </summary>
        Sympholight.Wave3D.Controls.ControlLayout ControlLayout { get; set; }

        /// <summary>
        /// Wave3d Canvas device library tree instance.
        /// </summary>
        DeviceLibraryTree DeviceLibraryTree { get; set; }

        /// <summary>
        /// Wave3d Canvas grid cell size setting (millimeters).
        /// </summary>
        Vector3 GridCellSize { get; set; }

        /// <summary>
        /// Wave3d Canvas grid position setting.
        /// </summary>
        Vector3 GridPosition { get; set; }

        /// <summary>
        /// Wave3d Canvas grid size setting.
        /// </summary>
        Vector3 GridSize { get; set; }

        /// <summary>
        /// Wave3d Canvas grid visibility setting.
        /// </summary>
        bool GridVisible { get; set; }

        /// <summary>
        /// Wave3d Camvas is sequence render rectangle visible.
        /// </summary>
        bool IsSequenceEffectRectangleVisible { get; set; }

        /// <summary>
        /// Wave3d Camvas group effect rectangle state.
        /// </summary>
        GroupEffectRectangleState GroupEffectRectangleState { get; set; }

        /// <summary>
        /// Wave3d Canvas matrix offset border visibility.
        /// </summary>
        bool MatrixOffsetBorder { get; set; }

        /// <summary>
        /// Wave3d Canvas matrix X offset.
        /// </summary>
        float MatrixOffsetX { get; set; }

        /// <summary>
        /// Wave3d Canvas matrix Y offset.
        /// </summary>
        float MatrixOffsetY { get; set; }

        /// <summary>
        /// Wave3d Canvas current scene tab.
        /// </summary>
        SceneTab SceneTab { get; set; }

        /// <summary>
        /// Wave3d Canvas current scene tool.
        /// </summary>
        SceneTools SceneTool { get; set; }

        /// <summary>
        /// Wave3d Canvas current content item.
        /// </summary>
        DesignTimeContentObject SequenceItem { get; set; }

        /// <summary>
        /// Wave3d Canvas current layout group.
        /// </summary>
        LayoutGroup LayoutGroup { get; set; }

        /// <summary>
        /// Wave3d Canvas current setup mode.
        /// </summary>
        SetupMode SetupMode { get; set; }

        /// <summary>
        /// Wave3d Canvas smooth led enabled.
        /// </summary>
        bool SmoothLed { get; set; }

        /// <summary>
        /// Wave3d Canvas snap to grid enabled.
        /// </summary>
        bool SnapToGrid { get; set; }

        /// <summary>
        /// Wave3d Canvas current testing tool.
        /// </summary>
        TestingTool TestingTool { get; set; }

        /// <summary>
        /// Wave3d Canvas border visible change event handler.
        /// </summary>
        event EventHandler BorderVisibleChanged;

        /// <summary>
        /// Wave3d Canvas control layout change event handler.
        /// </summary>
        event EventHandler ControlLayoutChanged;

        /// <summary>
        /// Wave3d Canvas device library tree instance change event handler.
        /// </summary>
        event EventHandler DeviceLibraryTreeChanged;

        /// <summary>
        /// Wave3d Canvas grid cell size change event handler.
        /// </summary>
        event EventHandler GridCellSizeChanged;

        /// <summary>
        /// Wave3d Canvas grid position change event handler.
        /// </summary>
        event EventHandler GridPositionChanged;

        /// <summary>
        /// Wave3d Canvas grid size change event handler.
        /// </summary>
        event EventHandler GridSizeChanged;

        /// <summary>
        /// Wave3d Canvas grid visible change event handler.
        /// </summary>
        event EventHandler GridVisibleChanged;

        /// <summary>
        /// Wave3d Canvas sequence effect rectangle state visible change event handler.
        /// </summary>
        event EventHandler IsSequenceEffectRectangleVisibleChanged;
        
        /// <summary>
        /// Wave3d Canvas group effect rectangle state change event handler.
        /// </summary>
        event EventHandler GroupEffectRectangleStateChanged;

        /// <summary>
        /// Wave3d Canvas matrix offset border visible change event handler.
        /// </summary>
        event EventHandler MatrixOffsetBorderChanged;

        /// <summary>
        /// Wave3d Canvas matrix offset X change event handler.
        /// </summary>
        event EventHandler MatrixOffsetXChanged;

        /// <summary>
        /// Wave3d Canvas matrix offset Y change event handler.
        /// </summary>
        event EventHandler MatrixOffsetYChanged;

        /// <summary>
        /// Wave3d Canvas scene tab change event handler.
        /// </summary>
        event EventHandler SceneTabChanged;

        /// <summary>
        /// Wave3d Canvas scene tool change event handler.
        /// </summary>
        event EventHandler SceneToolChanged;

        /// <summary>
        /// Wave3d Canvas content item change event handler.
        /// </summary>
        event EventHandler SequenceItemChanged;

        /// <summary>
        /// Wave3d Canvas layout group change event handler.
        /// </summary>
        event EventHandler LayoutGroupChanged;

        /// <summary>
        /// Wave3d Canvas layout group rect aputo size change event handler.
        /// </summary>
        event EventHandler LayoutGroupIsEffectFrameAutoSizeChanged;

        /// <summary>
        /// Wave3d Canvas setup mode change event handler.
        /// </summary>
        event EventHandler SetupModeChanged;

        /// <summary>
        /// Wave3d Canvas smooth led change event handler.
        /// </summary>
        event EventHandler SmoothLedChanged;

        /// <summary>
        /// Wave3d Canvas snap to grid change event handler.
        /// </summary>
        event EventHandler SnapToGridChanged;

        /// <summary>
        /// Wave3d Canvas testing tool change event handler.
        /// </summary>
        event EventHandler TestingToolChanged;
    }
}
