using System;
using ActiproSoftware.Windows.Controls.Docking;
using Torverex.Content.Model;
using Torverex.Devices;
using Sympholight.ShowDeviceTree;
using Sympholight.TestingTools;
using Sympholight.Wave3D.Controls;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Config
{
    /// <summary>
    /// Interface for the 'general' properties of wave 3D.
    /// </summary>
    public interface IWaveSettingsConfig
    {
        /// <summary>
        /// Gets a value indicating whether the border is visible or not.
        /// </summary>
        bool BorderVisible { get; set; }

        /// <summary>
        /// Gets the ControlLayout.
        /// </summary>
        ControlLayout ControlLayout { get; set; }

        /// <summary>
        /// Gets the DeviceLibraryTree.
        /// </summary>
        /// <returns>
        /// The tree view.
        /// </returns>
        DeviceLibraryTree DeviceLibraryTree { get; set; }

        /// <summary>
        /// Gets the size of the grid cell from the current <see cref="ShowConfigurationFile"/>.
        /// </summary>
        /// <returns>
        /// The size.
        /// </returns>
        Vector3 GridCellSize { get; set; }

        /// <summary>
        /// Gets the grid position from the current <see cref="ShowConfigurationFile"/>.
        /// </summary>
        /// <returns>
        /// The position.
        /// </returns>
        Vector3 GridPosition { get; set; }

        /// <summary>
        /// Gets the grid size from the current <see cref="ShowConfigurationFile"/>.
        /// </summary>
        /// <returns>
        /// The size.
        /// </returns>
        Vector3 GridSize { get; set; }

        /// <summary>
        /// Gets a value indicating whether the grid is visible or not.
        /// </summary>
        bool GridVisible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the effects rectangle is visible or not.
        /// </summary>
        bool IsEffectRectangleVisible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the matrix offset border is activated or not.
        /// </summary>
        bool MatrixOffsetBorder { get; set; }

        /// <summary>
        /// Gets the horizontal matrix offset.
        /// </summary>
        float MatrixOffsetX { get; set; }

        /// <summary>
        /// Gets the vertical matrix offset.
        /// </summary>
        float MatrixOffsetY { get; set; }

        /// <summary>
        /// Gets the selected layer root.
        /// </summary>
        SceneTap SceneTap { get; set; }

        /// <summary>
        /// Gets the selected scene tool.
        /// </summary>
        SceneTools SceneTool { get; set; }

        /// <summary>
        /// Gets the selected timeline item.
        /// </summary>
        DesignTimeContentObject SequenceItem { get; set; }

        /// <summary>
        /// Gets the setup mode.
        /// </summary>
        SetupMode SetupMode { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is smooth LED.
        /// </summary>
        bool SmoothLed { get; set; }

        /// <summary>
        /// Gets a value indicating whether the snap to grid in editor is active or not.
        /// </summary>
        bool SnapToGrid { get; set; }

        /// <summary>
        /// Gets the testing tool.
        /// </summary>
        TestingTool TestingTool { get; set; }

        /// <summary>
        /// Events raised when <see cref="BorderVisible"/> changes.
        /// </summary>
        event EventHandler BorderVisibleChanged;

        /// <summary>
        /// Events raised when <see cref="ControlLayout"/> changes.
        /// </summary>
        event EventHandler ControlLayoutChanged;

        /// <summary>
        /// Events raised when <see cref="DeviceLibraryTree"/> changes.
        /// </summary>
        event EventHandler DeviceLibraryTreeChanged;

        /// <summary>
        /// Events raised when <see cref="GridCellSize"/> changes.
        /// </summary>
        event EventHandler GridCellSizeChanged;

        /// <summary>
        /// Events raised when <see cref="GridPosition"/> changes.
        /// </summary>
        event EventHandler GridPositionChanged;

        /// <summary>
        /// Events raised when <see cref="GridSize"/> changes.
        /// </summary>
        event EventHandler GridSizeChanged;

        /// <summary>
        /// Events raised when <see cref="GridVisible"/> changes.
        /// </summary>
        event EventHandler GridVisibleChanged;

        /// <summary>
        /// Events raised when <see cref="IsEffectRectangleVisible"/> changes.
        /// </summary>
        event EventHandler IsEffectRectangleVisibleChanged;

        /// <summary>
        /// Events raised when <see cref="MatrixOffsetBorder"/> changes.
        /// </summary>
        event EventHandler MatrixOffsetBorderChanged;

        /// <summary>
        /// Events raised when <see cref="MatrixOffsetX"/> changes.
        /// </summary>
        event EventHandler MatrixOffsetXChanged;

        /// <summary>
        /// Events raised when <see cref="MatrixOffsetY"/> changes.
        /// </summary>
        event EventHandler MatrixOffsetYChanged;

        /// <summary>
        /// Events raised when <see cref="SceneTap"/> changes.
        /// </summary>
        event EventHandler SceneTapChanged;

        /// <summary>
        /// Events raised when <see cref="SceneTool"/> changes.
        /// </summary>
        event EventHandler SceneToolChanged;

        /// <summary>
        /// Events raised when <see cref="SequenceItem"/> changes.
        /// </summary>
        event EventHandler SequenceItemChanged;

        /// <summary>
        /// Events raised when <see cref="SetupMode"/> changes.
        /// </summary>
        event EventHandler SetupModeChanged;

        /// <summary>
        /// Events raised when <see cref="SmoothLed"/> changes.
        /// </summary>
        event EventHandler SmoothLedChanged;

        /// <summary>
        /// Events raised when <see cref="SnapToGrid"/> changes.
        /// </summary>
        event EventHandler SnapToGridChanged;

        /// <summary>
        /// Events raised when <see cref="TestingTool"/> changes.
        /// </summary>
        event EventHandler TestingToolChanged;
    }
}
