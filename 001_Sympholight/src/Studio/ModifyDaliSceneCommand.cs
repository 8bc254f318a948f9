using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Arrangement;

using Sympholight.Commands;

using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Sympholight.Studio
{
    /// <summary>
    /// This command modifies DALI scene definitions.
    /// </summary>
    internal sealed class ModifyDaliSceneCommand : AbstractCommand
    {
        // Editor of the edited scene group.
        private SceneGroupEditor _editor;
        /// <summary>
        /// Number of the edited scene; a following command merges only if it edits the same scene
        /// number.
        /// </summary>
        private readonly byte _sceneNumber;
        // List of DALI devices.
        private readonly List<Guid> _deviceIds;
        // System model.
        private readonly ISystemModel _systemModel;
        // List of previous scene settings.
        private readonly List<DaliSceneValue> _previousSceneValues;

        private List<DaliSceneValue> _newSceneValues;

        /// <summary>
        /// Creates a new ModifyDaliSceneCommand instance.
        /// </summary>
        /// <param name="editor">DALI editor.</param>
        /// <param name="dali">DALI-ids.</param>
        /// <param name="scene">Number of the edited scene.</param>
        /// <param name="setups">New scene settings.</param>
        /// <param name="systemModel">System model.</param>
        public ModifyDaliSceneCommand(SceneGroupEditor editor, List<Guid> dali, byte scene, List<DaliSceneValue> setups, ISystemModel systemModel)
            : base(CommandFocus.FocusContent)
        {
            _editor      = editor;
            _sceneNumber   = scene;
            _systemModel = systemModel;

            // Store IDs for easy acces to the devices.
            _deviceIds = dali;
            // Store old scene settings.
            _previousSceneValues = new List<DaliSceneValue>(setups.Count);
            // The new settings list is kept by reference, and entry i belongs to device i of the
            // id list, so both lists must have the same order and length.
            _newSceneValues = setups;

            // Create command data
            for (Int32 i = 0; i < _deviceIds.Count; i++)
            {
                // The previous definitions are read at construction time, so the command must be
                // created before the new values are written to the devices.
                var currentDevice = _systemModel.GetDevice(_deviceIds[i]);
                // The previous value keeps the index of the matching new value, so undo writes
                // back the same scene slot that execute changed.
                DaliSceneValue previousScene = new DaliSceneValue(currentDevice.GetAttributeValue<DaliDeviceSceneDefinition>(DaliBallastType.AttributeSceneDefinition),
                                                                  _newSceneValues[i].Index);
                _previousSceneValues.Add(previousScene);
            }
        }

        /// <summary>
        /// Merges a following edit of the same scene on the same editor and the same set of devices
        /// into this step, keeping this step's previous values.
        /// </summary>
        public override Boolean TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as ModifyDaliSceneCommand;
            // The device lists are compared in order, because values are applied by position.
            if (command != null
                && command._editor == _editor
                && command._sceneNumber == _sceneNumber
                && command._deviceIds.SequenceEqual(_deviceIds))
            {
                // Only the new values are taken over; undo of the merged step still restores the
                // state from before the first edit.
                _newSceneValues = command._newSceneValues;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            // The group editor may have been replaced since the command was recorded, so it is
            // resolved again before any refresh.
            PrepareCommand();

            for (Int32 i = 0; i < _deviceIds.Count; i++)
            {
                var currentDevice = _systemModel.GetDevice(_deviceIds[i]);
                var selectedSceneValue = _newSceneValues[i];
                var currentSceneValue = currentDevice.GetAttributeValue<DaliDeviceSceneDefinition>(DaliBallastType.AttributeSceneDefinition);
                // The new definition is built from the current one plus the single scene value, so
                // the ballast's other scenes stay as they are.
                currentDevice.SetAttributeValue(DaliBallastType.AttributeSceneDefinition,
                                                new DaliDeviceSceneDefinition(currentSceneValue, selectedSceneValue));
            }

            _editor.RefreshEffects(null);
            // Undo sets the dirty flag as well, because the values restored by undo may differ
            // from the saved file.
            _editor.IsDirty = true;
            _editor.Editor.ShowDaliScene(_sceneNumber);
        }

        protected override void UnExecuteCore()
        {
            PrepareCommand();

            for (Int32 i = 0; i < _deviceIds.Count; i++)
            {
                var currentDevice = _systemModel.GetDevice(_deviceIds[i]);
                var scene = _previousSceneValues[i];
                var currentSceneValue = currentDevice.GetAttributeValue<DaliDeviceSceneDefinition>(DaliBallastType.AttributeSceneDefinition);
                currentDevice.SetAttributeValue(DaliBallastType.AttributeSceneDefinition,
                                                new DaliDeviceSceneDefinition(currentSceneValue, scene));
            }

            _editor.RefreshEffects(null);
            _editor.IsDirty = true;
            _editor.Editor.ShowDaliScene(_sceneNumber);
        }

        // Ensures that command data is consistent
        private void PrepareCommand()
        {
            SceneEditor editor = _editor.Editor;

            // Ensure that command works on the correct group
            if (editor.ActiveGroupEditor != _editor)
            {
                // If editor switched to different group, then switch back!
                if (editor.ActiveGroupEditor?.Group != _editor.Group)
                {
                    editor.SelectGroup(_editor.Group);
                }

                // After the switch, the active group editor is taken as the current one, because
                // the stored instance may no longer be the active one.
                _editor = editor.ActiveGroupEditor;
            }
        }
    }
}
