using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes;
using SympholightCore.Arrangement;
using System;
using System.Collections.Generic;

#pragma warning disable 419

namespace Sympholight.Studio
{

    /// <summary>
    /// A command object of this type is used to 'touch' devices that are either part of the layout group's layout or
    /// of a secondary group of that layout. The 'touch'-operation includes automatically the 'touching' of aliased
    /// devices where applicable.
    /// </summary>
    internal sealed class TouchDevicesCommand : AbstractCommand
    {
        /// <summary>
        /// Copied into an array so later changes to the caller's set do not affect undo.
        /// </summary>
        readonly IDeviceFunction[] _devicesToTouch;
        private SceneModelBase _editor;

        /// <summary>
        /// Creates a new TouchDevicesCommand instance.
        /// </summary>
        /// <param name="editor">Editor of the scene group.</param>
        /// <param name="devicesToTouch">Device functions to touch.</param>
        public TouchDevicesCommand(SceneModelBase editor, HashSet<IDeviceFunction> devicesToTouch)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            // A null editor makes CoreCanExecute false, so the command is never run.
            this._editor = editor;

            // Store the device functions.
            _devicesToTouch = new IDeviceFunction[devicesToTouch.Count];
            devicesToTouch.CopyTo(_devicesToTouch);
        }

        /// <summary>
        /// Undo uses the same condition as execute.
        /// </summary>
        protected override Boolean CoreCanExecute()
        {
            return this._editor != null;
        }

        protected override Boolean CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        protected override void ExecuteCore()
        {
            PrepareCommand();
            if (this._editor != null)
            {
                // Devices that were already touched before are also removed by undo, since only
                // the array is stored and no earlier state.
                this._editor.TouchedDevices.UnionWith(_devicesToTouch);

                this._editor.RefreshDevices();
            }
        }

        protected override void UnExecuteCore()
        {
            PrepareCommand();
            if (this._editor != null)
            {
                this._editor.TouchedDevices.ExceptWith(_devicesToTouch);

                this._editor.RefreshDevices();
            }
        }

        // Ensures that command data is consistent
        private void PrepareCommand()
        {
            SceneModelManager editor = this._editor.Editor;

            // Ensure that command works on the correct group
            if (editor.SceneModel != this._editor)
            {
                // If editor switched to different group, then switch back!
                if (editor.SceneModel?.Scene != this._editor.Scene)
                {
                    // The scene is reactivated when another scene became active, so its group
                    // editor is used again.
                    editor.CurrentScene = this._editor.Scene;
                }

                // The active group editor is used from now on, because the stored instance may
                // have been replaced.
                this._editor = editor.SceneModel;
            }
        }
    }

    /// <summary>
    /// A command object of this type is used to 'untouch' devices which are part of the layout group's layout or part of any secondary group of that layout.
    /// The 'untouch'-operation includes automatically the 'untouching' of aliased devices where applicable.
    /// </summary>
    internal sealed class UntouchDevicesCommand : AbstractCommand
    {
        /// <summary>
        /// Copied into an array so later changes to the caller's set do not affect undo.
        /// </summary>
        readonly IDeviceFunction[] _devicesToUntouch;
        private SceneModelBase _editor;

        /// <summary>
        /// Creates a new UntouchDevicesCommand instance.
        /// </summary>
        /// <param name="editor">Editor of the scene group.</param>
        /// <param name="devicesToUntouch">Device functions to untouch.</param>
        public UntouchDevicesCommand(SceneModelBase editor, HashSet<IDeviceFunction> devicesToUntouch)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            this._editor = editor;

            // Store the device functions.
            _devicesToUntouch = new IDeviceFunction[devicesToUntouch.Count];
            devicesToUntouch.CopyTo(_devicesToUntouch);
        }

        protected override Boolean CoreCanExecute()
        {
            return this._editor != null;
        }

        protected override Boolean CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        protected override void ExecuteCore()
        {
            PrepareCommand();
            if (this._editor != null)
            {
                // Undo adds back all of these devices, even those that were not touched before.
                this._editor.TouchedDevices.ExceptWith(_devicesToUntouch);

                this._editor.RefreshDevices();
            }
        }

        protected override void UnExecuteCore()
        {
            PrepareCommand();
            if (this._editor != null)
            {
                this._editor.TouchedDevices.UnionWith(_devicesToUntouch);

                this._editor.RefreshDevices();
            }
        }

        // Ensures that command data is consistent
        private void PrepareCommand()
        {
            SceneModelManager editor = this._editor.Editor;

            // Ensure that command works on the correct group
            if (editor.SceneModel != this._editor)
            {
                // If editor switched to different group, then switch back!
                if (editor.SceneModel?.Scene != this._editor.Scene)
                {
                    // The scene is reactivated when another scene became active, so its group
                    // editor is used again.
                    editor.CurrentScene = this._editor.Scene;
                }

                this._editor = editor.SceneModel;
            }
        }
    }
}
