/*
 * Removes the device functions of chosen layout items from a scene, with undo. The scene's touched
 * device IDs are captured in the constructor. The raw elements property values of the content
 * scene and of its edit clone are captured at execution. Undo recreates the scene from the saved
 * touched IDs and then writes the saved property values back. Every call finds the scene again
 * through its content ID.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.SceneModel;

namespace Sympholight.Studio
{
    /// <summary>
    /// A command object of this type removes the devices of the given layout items from a scene.
    /// </summary>
    internal sealed class RemoveSceneDevicesCommand : AbstractCommand
    {
        private readonly Sympholight.ContentTab.Scenes.SceneModelManager _sceneEditor;
        private readonly PersistentScene _originalScene;
        private readonly List<Int32> _itemIndices;
        private Object _previousEffects;
        /// <summary>
        /// Stays null when no edit clone existed at execution, and is then not written back.
        /// </summary>
        private Object _previousCloneEffects;

        /// <summary>
        /// Creates a new RemoveSceneDevicesCommand instance.
        /// </summary>
        /// <param name="scene">Scene to modify.</param>
        /// <param name="itemIndices">Layout items whose devices are removed.</param>
        /// <param name="sceneEditor">Scene editor.</param>
        public RemoveSceneDevicesCommand(Scene scene, List<Int32> itemIndices, Sympholight.ContentTab.Scenes.SceneModelManager sceneEditor)
            : base(null)
        {
            this._sceneEditor = sceneEditor;
            // Touched IDs are captured here, at construction, not when ExecuteCore runs.
            this._originalScene = new PersistentScene { Name = scene.Name, Group = scene.TargetGroup.ID, Content = scene.ContentScene.ID, TouchedDevices = scene.GetTouchedIDs() };
            this._itemIndices = itemIndices;
        }

        protected override void ExecuteCore()
        {
            var scene = this._sceneEditor.Model.GetScene(this._originalScene.Content);
            LayoutGroup group = scene.TargetGroup;

            // Remember the effects for undo
            this._previousEffects = scene.ContentScene.FindPropertyByIdentifier(Torverex.Content.Model.Scenes.SceneEffectTypes.ElementsProperty).Value;
            // This may return null; in that case only the content scene's effects are saved and
            // restored.
            var editClone = this._sceneEditor.GetContentObjectFor(scene, false);
            if (editClone != null)
            {
                this._previousCloneEffects = editClone.FindPropertyByIdentifier(Torverex.Content.Model.Scenes.SceneEffectTypes.ElementsProperty).Value;
            }

            var functions = new List<IDeviceFunction>();
            // Collects the functions of the listed items, filtered by the group's FunctionClass.
            // The HashSet below then removes duplicates.
            group.Layout.GetFunctionsForItems(this._itemIndices, group.FunctionClass, functions);
            scene.RemoveSceneDevices(new HashSet<IDeviceFunction>(functions));
            this._sceneEditor.NotifyUserOfSceneChange(scene);
        }

        protected override void UnExecuteCore()
        {
            var scene = this._sceneEditor.Model.GetScene(this._originalScene.Content);

            // Runs before the property values are written back, so the saved effect values are
            // what remain in place.
            scene.RecreateScene(this._originalScene.TouchedDevices);
            scene.ContentScene.FindPropertyByIdentifier(Torverex.Content.Model.Scenes.SceneEffectTypes.ElementsProperty).Value = this._previousEffects;
            var editClone = this._sceneEditor.GetContentObjectFor(scene, false);
            if (editClone != null)
            {
                editClone.FindPropertyByIdentifier(Torverex.Content.Model.Scenes.SceneEffectTypes.ElementsProperty).Value = this._previousCloneEffects;
            }
            this._sceneEditor.NotifyUserOfSceneChange(scene);
        }
    }
}
