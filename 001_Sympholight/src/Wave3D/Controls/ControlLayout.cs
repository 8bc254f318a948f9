using System.Collections.Generic;

namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// A layout of the 3D view's controls: the key, mouse and game-pad bindings of the actions of
    /// its tools, one list of <see cref="ControlSetting"/> per action. The program's control layouts
    /// are not in this tree, so a layout binds nothing and no such action comes from input.
    /// </summary>
    public class ControlLayout
    {
        /// <summary>
        /// Held down while a resize handle is dragged: the handle resizes in its other (non-classic) mode.
        /// </summary>
        public List<ControlSetting> AlternateToolModify { get; } = new List<ControlSetting>();

        /// <summary>
        /// Deletes the fixtures selected in the 3D view.
        /// </summary>
        public List<ControlSetting> Delete { get; } = new List<ControlSetting>();

        /// <summary>
        /// Copies the 3D view's selection to its clipboard.
        /// </summary>
        public List<ControlSetting> Copy { get; } = new List<ControlSetting>();

        /// <summary>
        /// Pastes the 3D view's clipboard.
        /// </summary>
        public List<ControlSetting> Paste { get; } = new List<ControlSetting>();
    }
}
