using Torverex.Content.Model;
using Sympholight.Commands;
using SympholightCore.Arrangement;
using System;
using System.Collections.Generic;

namespace Sympholight.Studio
{
    /// <summary>
    /// A command object of this type is used to modify (multiple) effect paramters of one or several scenes of a single scene group.
    /// Only effects that are of the same effect type are modified.
    /// Merged: YES.
    /// </summary>
    internal sealed partial class ModifyScenePropertyCommand<T> : AbstractCommand
    {
        /// <summary>
        /// Each entry pairs the target indices of one value with the value taken from the change
        /// before the edit.
        /// </summary>
        private readonly List<Tuple<Int32[], T>> _oldValues;
        private readonly Scene _scene;
        private readonly SceneEditor _sceneEditor;
        private readonly DesignTimeContent _sceneContent;
        private List<Tuple<Int32[], T>> _newValues;

        private readonly HashSet<Object> _changedKeys;

        /// <summary>
        /// Creates a new ModifyScenePropertyCommand instance.
        /// </summary>
        /// <param name="scene">Scene to modify.</param>
        /// <param name="changes">List of modifications.</param>
        /// <param name="guiManager">Sympholight GUI manager.</param>
        /// <param name="sceneContent">Target content of the performed edit.</param>
        public ModifyScenePropertyCommand(Scene scene, List<Tuple<EffectValueChange<T>, T>> changes, SceneEditor guiManager, DesignTimeContent sceneContent)
            : base(CommandFocus.FocusContent)
        {
            this._scene = scene;
            this._sceneEditor = guiManager;
            this._sceneContent = sceneContent;

            this._newValues = new List<Tuple<Int32[], T>>();
            this._oldValues = new List<Tuple<Int32[], T>>();
            this._changedKeys = new HashSet<Object>();

            // Each change adds its key, the current value as old value and Item2 as new value, in
            // the same order.
            foreach (var change in changes)
            {
                this._changedKeys.Add(change.Item1.Key);
                this._oldValues.Add(new Tuple<Int32[], T>(change.Item1.ValueTargetIndices, change.Item1.Value));
                this._newValues.Add(new Tuple<Int32[], T>(change.Item1.ValueTargetIndices, change.Item2));
            }
        }
        /// <summary>
        /// A following edit of the same scene and key set replaces the new values; the old values
        /// of the first step stay for undo.
        /// </summary>
        public override Boolean TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as ModifyScenePropertyCommand<T>;
            if (command != null
                && command._scene == _scene
                && System.Linq.Enumerable.SequenceEqual(_changedKeys, command._changedKeys))
            {
                this._newValues = command._newValues;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            // Nothing is written if there is no scene.
            if (this._newValues != null
            && this._scene != null)
            {
                SetValues(this._newValues);
            }
        }


        protected override void UnExecuteCore()
        {
            if (this._oldValues != null
            && this._scene != null)
            {
                SetValues(this._oldValues);
            }
        }
    }
}
