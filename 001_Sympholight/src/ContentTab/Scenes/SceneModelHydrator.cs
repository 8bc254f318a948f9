using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Builds the device and category models of a scene model from its device functions: one
    /// device model per function, grouped into one category per function class, each marked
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

            var categories = new Dictionary<IDeviceFunctionClass, List<DeviceModel>>();
            var order = new List<IDeviceFunctionClass>();
            if (sceneModel.DeviceFunctions != null)
            {
                // The position of a function in the scene is its index into the scene's values.
                for (int i = 0; i < sceneModel.DeviceFunctions.Count; i++)
                {
                    IDeviceFunction function = sceneModel.DeviceFunctions[i];
                    if (!categories.TryGetValue(function.Class, out List<DeviceModel> devices))
                    {
                        devices = new List<DeviceModel>();
                        categories.Add(function.Class, devices);
                        order.Add(function.Class);
                    }

                    // Marking a model touched only adds to the set when the function is new
                    // there, so hydrating leaves the dirty flag as it is.
                    devices.Add(new DeviceModel(function, i, sceneModel)
                    {
                        IsTouched = sceneModel.TouchedDevices.Contains(function),
                    });
                }
            }

            foreach (IDeviceFunctionClass functionClass in order)
            {
                sceneModel.Categories.Add(new CategoryModel(categories[functionClass], functionClass));
            }

            return new SceneModelReferenceResolver(sceneModel);
        }
    }
}
