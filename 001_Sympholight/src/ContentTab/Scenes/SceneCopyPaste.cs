using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.Commands.Content;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Copies the values of the scene being edited and pastes them into the scene being edited
    /// then: each value goes to the same device function of the target scene; functions the target
    /// does not hold, and values of another kind (colour, intensity, RGBW), are skipped. A paste is
    /// one undoable change of the target's edit copy and touches the functions it set. Copied values
    /// of devices deleted from the show are dropped.
    /// </summary>
    internal sealed class SceneCopyPaste : IDisposable
    {
        private readonly SceneModelManager _editor;
        private readonly ICommandManager _commandManager;
        private readonly ISystemModel _systemModel;
        private readonly Dictionary<IDeviceFunction, object> _values = new Dictionary<IDeviceFunction, object>();

        public SceneCopyPaste(SceneModelManager editor, ICommandManager commandManager, ISystemModel systemModel)
        {
            _editor = editor;
            _commandManager = commandManager;
            _systemModel = systemModel;
            _systemModel.DeviceDeleted += OnDeviceDeleted;
        }

        public bool CanCopy => GetValues(_editor.SceneModel) != null;

        public bool CanPaste => _values.Count > 0 && CanCopy;

        public void Copy()
        {
            SceneModelBase model = _editor.SceneModel;
            IList values = GetValues(model);
            if (values == null)
            {
                return;
            }

            _values.Clear();
            for (int i = 0; i < values.Count && i < model.DeviceFunctions.Count; i++)
            {
                _values[model.DeviceFunctions[i]] = values[i];
            }
        }

        public void Paste()
        {
            SceneModelBase model = _editor.SceneModel;
            IList values = GetValues(model);
            if (values == null)
            {
                return;
            }

            // A scene holds one value per function of its group; a new scene holds none yet.
            Type elementType = values.GetType().GetGenericArguments()[0];
            Array pasted = Array.CreateInstance(elementType, Math.Max(values.Count, model.DeviceFunctions.Count));
            values.CopyTo(pasted, 0);
            bool changed = false;
            for (int i = 0; i < model.DeviceFunctions.Count; i++)
            {
                IDeviceFunction function = model.DeviceFunctions[i];
                if (_values.TryGetValue(function, out object value) && value.GetType() == elementType)
                {
                    pasted.SetValue(value, i);
                    model.TouchedDevices.Add(function);
                    changed = true;
                }
            }

            if (!changed)
            {
                return;
            }

            DesignTimeContentObject clone = model.Scene.GetCloneForEdit(model.PreviewContent);
            object collection = typeof(CollectionPropertyValue<>).MakeGenericType(elementType).GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(elementType) }).Invoke(new object[] { pasted });
            _commandManager.RecordCommand(new ChangeContentObjectPropertyCommand(model.PreviewContent, clone.ID, SceneEffectTypes.ElementsProperty, collection, null));
            model.IsDirty = true;
            _editor.ReappointCurrentSceneModel();
        }

        public void Dispose()
        {
            _systemModel.DeviceDeleted -= OnDeviceDeleted;
            _values.Clear();
        }

        /// <summary>
        /// The values of the scene's edit copy, or null when no scene is edited (a DALI group's
        /// scene keeps its values in its devices).
        /// </summary>
        private static IList GetValues(SceneModelBase model)
        {
            if (model?.Scene == null || model.PreviewContent == null)
            {
                return null;
            }

            DesignTimeContentObject clone = model.Scene.GetCloneForEdit(model.PreviewContent);
            object values = clone.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty)?.Value;
            return values?.GetType().GetProperty(nameof(CollectionPropertyValue<int>.Elements))?.GetValue(values) as IList;
        }

        private void OnDeviceDeleted(object sender, SystemDeviceEventArgs e)
        {
            foreach (IDeviceFunction function in _values.Keys.Where(f => e.Devices.Contains(f.BusInterface.Device)).ToList())
            {
                _values.Remove(function);
            }
        }
    }
}
