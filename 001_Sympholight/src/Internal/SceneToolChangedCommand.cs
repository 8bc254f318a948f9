using Sympholight.Commands;
using Sympholight.Wave3D;
using Sympholight.Interfaces.Wave3D.Config;

namespace Sympholight.Internal
{
    /// <summary>
    /// Switches the active scene tool of a wave canvas; undo restores the tool that was active
    /// before, either read from the canvas or passed in.
    /// </summary>
    internal sealed class SceneToolChangedCommand : AbstractCommand
    {
        private readonly SceneTools _newTool;
        private readonly SceneTools _oldTool;

        private readonly IWaveCanvasConfiguration _waveCanvas;

        /// <summary>
        /// This constructor keeps the currently set tool in the editor as this previous tool and sets the given tool
        /// as the new active one.
        /// </summary>
        /// <param name="sceneTool">The new tools to act with.</param>
        /// <param name="waveCanvasConfiguration">The actual WaveCanvas instance this command has to act upon.</param>
        public SceneToolChangedCommand(SceneTools sceneTool, IWaveCanvasConfiguration waveCanvasConfiguration,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _waveCanvas = waveCanvasConfiguration;
            _newTool = sceneTool;
            // The previous tool is captured at construction, so the command must be built before
            // the canvas tool changes, otherwise undo restores the new tool.
            _oldTool = _waveCanvas.Settings.SceneTool;
        }

        /// <summary>
        /// This constructor takes a new active tool and allows the definition of a previously active tool.
        /// </summary>
        /// <param name="sceneTool">The new tools to act with.</param>
        /// <param name="oldTool">The old tool to switch back to when this command gets undone</param>
        /// <param name="waveCanvasConfiguration">The actual WaveCanvas instance this command has to act upon.</param>
        public SceneToolChangedCommand(SceneTools sceneTool, SceneTools oldTool, IWaveCanvasConfiguration waveCanvasConfiguration)
            : base(A.RibbonTabSwitcher.FocusSetup)
        {
            _waveCanvas = waveCanvasConfiguration;
            _newTool = sceneTool;
            _oldTool = oldTool;
        }

        /// <summary>
        /// Executing twice is harmless because the new tool is a fixed value, not a toggle.
        /// </summary>
        protected override void ExecuteCore()
        {
            _waveCanvas.Settings.SceneTool = _newTool;
        }

        protected override void UnExecuteCore()
        {
            _waveCanvas.Settings.SceneTool = _oldTool;
        }
    }
}
