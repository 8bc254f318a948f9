using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Builds the device and category models of a scene model from its device functions: one
    /// device model per device (grouping its functions of a class), in one category per function class, each marked
    /// touched when the scene model's touched set holds its function. Hydrating a model again
    /// rebuilds these lists from its current functions.
    /// </summary>
    internal sealed class SceneModelHydrator
    {
        private readonly DesignTimeContent editContent;

        /// <param name="commandManager">Not needed to build the models: edits made on them are
        /// recorded by the editor that uses them.</param>
        /// <param name="editContent">The content holding the scenes' edit clones.</param>
        public SceneModelHydrator(ICommandManager commandManager, DesignTimeContent editContent)
        {
            this.editContent = editContent;
        }

        public SceneModelReferenceResolver Hydrate(SceneModelBase sceneModel)
        {
            if (sceneModel == null)
            {
                throw new ArgumentNullException(nameof(sceneModel));
            }

            // A scene is edited on its clone in the edit content, so the clone must exist first.
            sceneModel.Scene?.GetCloneForEdit(editContent);

            if (sceneModel.TouchedDevices == null)
            {
                sceneModel.TouchedDevices = new HashSet<IDeviceFunction>();
            }

            sceneModel.Devices.Clear();
            sceneModel.Categories.Clear();

            // The position of a function in the scene is its index into the scene's values; a
            // device with several functions of a class gets one model grouping them.
            var functions = sceneModel.DeviceFunctions ?? (IReadOnlyList<IDeviceFunction>)new IDeviceFunction[0];
            foreach (var byClass in Enumerable.Range(0, functions.Count).GroupBy(i => functions[i].Class))
            {
                var devices = new List<DeviceModel>();
                foreach (var indices in byClass.GroupBy(i => functions[i].BusInterface.Device).Select(g => g.ToArray()))
                {
                    // Marking a model touched only adds to the set when the function is new
                    // there, so hydrating leaves the dirty flag as it is.
                    devices.Add(indices.Length == 1
                        ? new DeviceModel(functions[indices[0]], indices[0], sceneModel) { IsTouched = sceneModel.TouchedDevices.Contains(functions[indices[0]]) }
                        : new DeviceModel(indices.Select(i => functions[i]).ToArray(), indices, sceneModel) { IsTouched = sceneModel.TouchedDevices.Contains(functions[indices[0]]) });
                }

                sceneModel.Categories.Add(new CategoryModel(devices, byClass.Key));
            }

            return new SceneModelReferenceResolver(sceneModel);
        }
    }
}
