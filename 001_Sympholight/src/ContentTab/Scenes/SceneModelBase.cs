using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes
{
    /// <summary>
    /// Base for the per-scene edit state: the scene, its device and category models, touched
    /// devices and a dirty flag. A non-null SceneModel is required, and Model is never reassigned
    /// after construction.
    /// </summary>
    abstract class SceneModelBase
    {
        #region Public Events

        /// <summary>
        /// Occurs when a user has changed the Name.
        /// </summary>
        public event EventHandler NameChangedByUser;
        /// <summary>
        /// Raised when the devices of the scene have changed.
        /// </summary>
        public event EventHandler<List<int>> DeviceFunctionChanged;
        /// <summary>
        /// Raised when the function of a device in the scene has been edited.
        /// </summary>
        public event EventHandler DeviceFunctionEdited;
        /// <summary>
        /// Raised when the touched devices have changed (see <see cref="RefreshDevices"/>).
        /// </summary>
        public event EventHandler TouchedDevicesChanged;
        /// <summary>
        /// Raised with the indices of the values changed in the edit copy (see <see cref="RefreshEffects"/>).
        /// </summary>
        public event EventHandler<List<int>> PreviewContentChanged;
        #endregion

        #region Member Variables

        private readonly List<DeviceModel> deviceModels = new List<DeviceModel>();
        private readonly List<CategoryModel> categoryModels = new List<CategoryModel>();

        private Scene scene;
        private string name;
        private readonly SceneModel model;
        private ReadOnlyObservableCollection<IDeviceFunction> deviceFunctions;
        private HashSet<IDeviceFunction> touchedDevices;
        private bool isDirty;
        #endregion

        #region Constructor

        /// <summary>
        /// Create a new scene model.
        /// </summary>
        /// <param name="model">The data model.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="model"/> is <c>null</c>.</exception>
        public SceneModelBase(SceneModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            this.model = model;
        }

        #endregion

        public Scene Scene
        {
            get => scene;

            protected set
            {
                // Detach from the old scene before swapping, so a replaced scene no longer writes
                // its name into this model. Assigning the same scene again does not
                // double-subscribe, because the handler is removed first.
                if (scene != null)
                {
                    scene.NameChanged -= OnNameChanged;
                }

                scene = value;

                if (scene != null)
                {
                    scene.NameChanged += OnNameChanged;
                }
            }
        }

        public DesignTimeContent PreviewContent { get; protected set; }
        public SceneModelManager Editor { get; protected set; }
        public LayoutGroup Group { get; protected set; }

        public virtual string Name
        {
            get => name;

            set => name = value;
        }

        public ReadOnlyObservableCollection<IDeviceFunction> DeviceFunctions
        {
            get => deviceFunctions;

            protected set => deviceFunctions = value;
        }


        public HashSet<IDeviceFunction> TouchedDevices
        {
            get => touchedDevices;

            set => touchedDevices = value;
        }
        public List<DeviceModel> Devices => deviceModels;

        public List<CategoryModel> Categories => categoryModels;

        protected SceneModel Model => model;
        
        public virtual bool IsDirty
        {
            get => isDirty;

            set => isDirty = value;
        }

        /// <summary>
        /// Marks the scene as changed and notifies listeners about the changed devices.
        /// </summary>
        /// <param name="ids">The serial numbers of the changed devices.</param>
        public void OnSceneDeviceListChanged(List<int> ids)
        {
            // Marking dirty here also raises the data model's dirty flag. Nothing in this method
            // clears either flag.
            IsDirty = true;

            // Updates the dirty flag on the data model
            if (IsDirty)
            {
                Model.IsDirty = IsDirty;
            }
            // Listeners receive the changed serial numbers as passed, including an empty list.
            DeviceFunctionChanged?.Invoke(this, ids);
        }

        /// <summary>
        /// Occurs when one or a few devices in the scene has got a new function, 
        /// that may have changed it to a device type not belonging to the scene.
        /// </summary>
        public void OnDeviceFunctionEdited()
        {
            DeviceFunctionEdited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The touched devices were changed by a command: the scene is changed and its device
        /// models follow.
        /// </summary>
        public void RefreshDevices()
        {
            IsDirty = true;
            TouchedDevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The values at the given indices of the edit copy were changed by a command: the shown
        /// values follow.
        /// </summary>
        public void RefreshEffects(List<int> indices)
        {
            PreviewContentChanged?.Invoke(this, indices);
        }

        protected void OnNameChangedByUser()
        {
            NameChangedByUser?.Invoke(this, null);
        }
        private void OnNameChanged(object sender, EventArgs e)
        {
            // Mirrors renames made on the Scene itself. It does not raise NameChangedByUser; that
            // event comes only through OnNameChangedByUser.
            Name = Scene.Name;
        }

        /// <summary>
        /// Find the device model whose device function corresponds to the given device function and update its name.
        /// </summary>
        /// <param name="function">Corresponding device function whose model to update</param>
        public void OnDeviceFunctionChanged(IDeviceFunction function)
        {
            // Matches by reference. Only the first matching device model is renamed, and nothing
            // happens when none match.
            foreach (DeviceModel device in Devices)
            {
                if (device.DeviceFunction == function)
                {
                    // The row shows the name of the device the function belongs to.
                    device.Name = function.BusInterface.Device.Name;
                    return;
                }
            }
        }
    }
}
