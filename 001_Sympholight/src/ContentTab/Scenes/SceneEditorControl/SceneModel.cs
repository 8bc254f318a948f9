/*
 * Holds the editor's view of one scene: the device categories, the device and selection
 * collections they share, and the increase, decrease and untouch commands. It listens to the
 * underlying VisualSceneModel for touched-device, preview-content and name changes and pushes the
 * new state into every category. Colour edits on selected devices become a SetColorCommand
 * recorded through the command manager, and renames become a RenameSceneCommand. Dispose removes
 * the touched-device and preview-content handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using Torverex.Base.Collections;
using Sympholight.Annotations;
using Sympholight.Commands;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    internal sealed class SceneModel : INotifyPropertyChanged, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Only visualSceneModel is checked for null; the other arguments are used as given.
        /// </summary>
        internal SceneModel([NotNull] VisualSceneModel visualSceneModel, [NotNull] IEnumerable<CategoryModel> categories,
            [NotNull] ICommandManager commandManager, [NotNull] UntouchDevicesCommand untouchDevicesCommand)
        {
            if (visualSceneModel == null)
            {
                throw new ArgumentNullException(nameof(visualSceneModel));
            }

            _scene = visualSceneModel;
            _commandManager = commandManager;

            _name = _scene.Name;
            // These subscriptions tie this model to the scene; Dispose removes the first two.
            _scene.TouchedDevicesChanged += Scene_TouchedDevicesChanged;
            _scene.PreviewContentChanged += Scene_PreviewContentChanged;
            _scene.NameChanged += SceneNameChanged;
            _untouchDevicesCommandInternal = untouchDevicesCommand;
            // The untouch command is given this scene and the underlying scene model here, so it
            // cannot run correctly until this constructor has finished.
            UntouchDevicesCommand.Scene = this;
            UntouchDevicesCommand.SceneModel = _scene;

            _increaseValueCommand = new IncreaseValueCommand(this);
            _decreaseValueCommand = new DecreaseValueCommand(this);
            // The categories are copied into a new list, so later changes to the caller's sequence
            // do not affect this model.
            _categoriesInternal = new List<CategoryModel>(categories);
            _devices = new ObservableCollection<DeviceModel>();
            _selectedDevices = new ObservableRangeCollection<DeviceModel>();
            _selectedChannels = new SelectedChannels();

            // Every category is given the same Devices, SelectedDevices and SelectedChannels
            // instances, so a selection made through one category is seen by all of them.
            foreach (CategoryModel categoryModel in DeviceTypeCategories)
            {
                categoryModel.Devices = Devices;
                categoryModel.SelectedDevices = SelectedDevices;
                categoryModel.SelectedChannels = SelectedChannels;
                // One coloured category is enough to show the colour category, and nothing here
                // sets the flag back to false.
                if (categoryModel.IsColored)
                {
                    IsColorCategoryVisible = true;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so handlers are not removed twice.
            if (_disposedValue)
            {
                return;
            }

            if (disposing)
            {
                _scene.TouchedDevicesChanged -= Scene_TouchedDevicesChanged;
                _scene.PreviewContentChanged -= Scene_PreviewContentChanged;
            }

            _disposedValue = true;
        }

        #endregion Constructors

        #region Public Properties

        public UntouchDevicesCommand UntouchDevicesCommand => _untouchDevicesCommandInternal;

        public IncreaseValueCommand IncreaseValueCommand => _increaseValueCommand;

        public DecreaseValueCommand DecreaseValueCommand => _decreaseValueCommand;

        public ObservableRangeCollection<DeviceModel> SelectedDevices => _selectedDevices;

        public ObservableCollection<DeviceModel> Devices => _devices;

        public SelectedChannels SelectedChannels => _selectedChannels;

        /// <summary>
        /// The dirty state lives on the underlying scene and is only forwarded here.
        /// </summary>
        public bool IsDirty => _scene.IsDirty;

        public string Name
        {
            get => _name;
            set
            {
                // An unchanged name returns early, so no command is recorded and no
                // PropertyChanged is raised.
                if (_name == value)
                {
                    return;
                }

                _name = value;
                // When the change comes from SceneNameChanged, the scene already carries the new
                // name, so no second rename command is recorded; a rename is also skipped while
                // BackgroundContent is null.
                if (_scene.Name != _name && _scene.BackgroundContent != null)
                {
                    _commandManager.RecordCommand(new Commands.Scenes.RenameSceneCommand(_scene.BackgroundContent, _name));
                }

                OnPropertyChanged();
            }
        }

        public bool IsColorCategoryVisible
        {
            get => _isColorCategoryVisible;
            private set
            {
                if (value == _isColorCategoryVisible)
                {
                    return;
                }

                _isColorCategoryVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsDaliScene
        {
            get => _isDaliScene;
            // Unlike the other setters, this raises PropertyChanged even when the value does not
            // change.
            set
            {
                _isDaliScene = value;
                OnPropertyChanged();
            }
        }

        #endregion Public Properties

        #region Internal Properties

        internal List<CategoryModel> DeviceTypeCategories
        {
            get { return _categoriesInternal; ; }
        }

        #endregion Internal Properties

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Applies one colour to the selected devices, split by model type: ProPhotoDeviceModel
        /// devices get it as is, and RgbwDeviceModel devices get its RGB part. Devices of any other
        /// type are left alone, and the scene is marked dirty even when no device matched.
        /// </summary>
        public void SetSelectedDevices(ProPhotoColor proPhotoColor)
        {
            // ReSharper disable PossibleNullReferenceException
            if (SelectedDevices != null)
            {
                List<DeviceModel> proPhotoDevices = SelectedDevices.Where(p => p is ProPhotoDeviceModel).ToList();
                if (proPhotoDevices.Count > 0)
                {
                    SetProPhotoColorOnMultipleDevices(proPhotoDevices.ToArray(), proPhotoColor);
                }

                List<DeviceModel> rgbwDevice = SelectedDevices.Where(p => p is RgbwDeviceModel).ToList();
                if (rgbwDevice.Count > 0)
                {
                    SetRgbwColorOnMultipleDevices(rgbwDevice.ToArray(), proPhotoColor);
                }

                _scene.IsDirty = true;
            }

            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Replaces the selection with the devices that each category maps from the canvas elements
        /// and runs the untouch command on them; with nothing matched the selection is just
        /// cleared.
        /// </summary>
        public void SelectDevicesInColourControl(ObservableCollection<System.Tuple<int, LayoutElement>> selectedElementsInCanvas)
        {
            _selectedDevices.Clear();
            List<DeviceModel> listOfSelectedDevices = new List<DeviceModel>();
            foreach (CategoryModel category in DeviceTypeCategories)
            {
                listOfSelectedDevices.AddRange(category.GetSelectedElements(selectedElementsInCanvas));
            }

            if (listOfSelectedDevices.Count > 0)
            {
                UntouchDevicesCommand.Execute(listOfSelectedDevices);
            }
        }

        #endregion Public Methods

        #region Internal Methods

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Passes the touched flag to every category in turn.
        /// </summary>
        internal void SetCanvasAsTouched(bool touched)
        {
            foreach (CategoryModel categoryModel in DeviceTypeCategories)
            {
                categoryModel.SetElementsInCategory(touched);
            }
        }

        internal void UnTouchAllElements()
        {
            // The selection is cleared first, then each category untouches its own elements.
            _selectedDevices.Clear();
            foreach (CategoryModel categoryModel in DeviceTypeCategories)
            {
                categoryModel.UnTouchAllElements();
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private void SceneNameChanged(object sender, EventArgs eventArgs)
        {
            Name = _scene.Name;
        }

        /// <summary>
        /// Turns the scene's touched device functions into their owning system devices through
        /// BusInterface.Device; the HashSet keeps one entry for a device reached by several
        /// functions, and each category then updates from that set.
        /// </summary>
        private void Scene_TouchedDevicesChanged(object sender, EventArgs eventArgs)
        {
            HashSet<ISystemDevice> touchedSystemDevices = new HashSet<ISystemDevice>();

            foreach (IDeviceFunction touchedFunction in _scene.TouchedDevices)
            {
                touchedSystemDevices.Add(touchedFunction.BusInterface.Device);
            }

            foreach (CategoryModel categoryModel in DeviceTypeCategories)
            {
                categoryModel.UpdateTouchedDevicesStatus(touchedSystemDevices);
            }
        }

        /// <summary>
        /// Called when the preview content changes; DALI categories refresh intensity values, while
        /// every other category reads the DMX output property from an edit clone of the background
        /// content.
        /// </summary>
        private void Scene_PreviewContentChanged(object sender, List<int> intNodeIds)
        {
            // ReSharper disable PossibleNullReferenceException

            foreach (CategoryModel categoryModel in DeviceTypeCategories)
            {
                if (categoryModel.IsDaliCategory)
                {
                    categoryModel.UpdateDaliIntensityValues();
                }
                else
                {
                    // This clone and lookup are repeated for each non-DALI category, so each one
                    // reads the output in its own pass.
                    object output = _scene.BackgroundContent.GetCloneForEdit(_scene.PreviewContent).FindPropertyByIdentifier(MapNames.DMX.OutputProperty).Value;
                    CollectionPropertyValue<ProPhotoColor> pPhotoColorColorsProperty = output as CollectionPropertyValue<ProPhotoColor>;

                    // The output is tried as a ProPhotoColor, then an RgbwColor, then an
                    // HdrIntensity collection; the first type that matches updates the category,
                    // and if none match the category keeps its old values.
                    if (pPhotoColorColorsProperty != null)
                    {
                        categoryModel.UpdateColorValues<ProPhotoColor>(new List<ProPhotoColor>(pPhotoColorColorsProperty));
                        // Continuing here moves on to the next category, so every category is
                        // refreshed for this change.
                        continue;
                    }

                    CollectionPropertyValue<RgbwColor> rgbwColorsProperty = output as CollectionPropertyValue<RgbwColor>;
                    if (rgbwColorsProperty != null)
                    {
                        categoryModel.UpdateColorValues<RgbwColor>(new List<RgbwColor>(rgbwColorsProperty));
                        continue;
                    }

                    CollectionPropertyValue<HdrIntensity> monochromeColorsProperty = output as CollectionPropertyValue<HdrIntensity>;
                    if (monochromeColorsProperty != null)
                    {
                        categoryModel.UpdateColorValues<HdrIntensity>(new List<HdrIntensity>(monochromeColorsProperty));
                        continue;
                    }
                }

                // ReSharper restore PossibleNullReferenceException
            }
        }

        /// <summary>
        /// Builds one (target, colour) pair for each selected device and each of its sub-devices,
        /// all with the same colour, and records them as one SetColorCommand. A parent is collected
        /// only once, and only when it is not itself selected.
        /// </summary>
        private void SetProPhotoColorOnMultipleDevices(DeviceModel[] deviceModels, ProPhotoColor proPhotoColor)
        {
            // the list of devices that need updating
            List<DeviceModel> devices = new List<DeviceModel>();
            List<Tuple<IColorTargetable<ProPhotoColor>, ProPhotoColor>> expression = new List<Tuple<IColorTargetable<ProPhotoColor>, ProPhotoColor>>();

            foreach (DeviceModel deviceModel in deviceModels)
            {
                expression.Add(new Tuple<IColorTargetable<ProPhotoColor>, ProPhotoColor>((IColorTargetable<ProPhotoColor>)(object)deviceModel, proPhotoColor));
                if (deviceModel.Parent != null && !devices.Contains(deviceModel.Parent) && !deviceModels.Contains(deviceModel.Parent))
                {
                    devices.Add(deviceModel.Parent);
                }

                foreach (DeviceModel subDevice in deviceModel.SubDevices)
                {
                    expression.Add(new Tuple<IColorTargetable<ProPhotoColor>, ProPhotoColor>((IColorTargetable<ProPhotoColor>)(object)subDevice, proPhotoColor));
                }
            }

            // update the correct devices
            foreach (DeviceChannelModel value in devices.SelectMany(dNode => dNode.Channels.OfType<DeviceChannelModel>()))
            {
                value.ValueInternal = null;
            }

            _commandManager.RecordCommand(new SetColorCommand<ProPhotoColor>(_scene.BackgroundContent, expression, _scene.Editor, _scene.PreviewContent));
        }

        private void SetRgbwColorOnMultipleDevices(DeviceModel[] deviceModels, ProPhotoColor proPhotoColor)
        {
            // the list of devices that need updating
            List<DeviceModel> devices = new List<DeviceModel>();
            List<Tuple<IColorTargetable<RgbwColor>, RgbwColor>> expression = new List<Tuple<IColorTargetable<RgbwColor>, RgbwColor>>();

            // Each RGBW device takes R, G and B from the chosen colour but keeps its own W and A;
            // for a chosen colour (10, 20, 30) and a device with W = 200 and A = 5 the target is
            // RgbwColor(10, 20, 30, 200, 5).
            foreach (DeviceModel deviceModel in deviceModels)
            {
                RgbwDeviceModel model = (RgbwDeviceModel)(object)deviceModel;
                RgbwColor color = new RgbwColor(proPhotoColor.R, proPhotoColor.G, proPhotoColor.B, model.Value.W, model.Value.A);
                expression.Add(new Tuple<IColorTargetable<RgbwColor>, RgbwColor>((IColorTargetable<RgbwColor>)model, color));

                // A parent is collected only once, and only when it is not itself in the
                // selection.
                if (deviceModel.Parent != null && !devices.Contains(deviceModel.Parent) && !deviceModels.Contains(deviceModel.Parent))
                {
                    devices.Add(deviceModel.Parent);
                }

                foreach (DeviceModel subDevice in deviceModel.SubDevices)
                {
                    // Sub-devices keep their own W and A.
                    model = (RgbwDeviceModel)(object)subDevice;
                    color = new RgbwColor(proPhotoColor.R, proPhotoColor.G, proPhotoColor.B, model.Value.W, model.Value.A);
                    expression.Add(new Tuple<IColorTargetable<RgbwColor>, RgbwColor>((IColorTargetable<RgbwColor>)(object)subDevice, color));
                }
            }

            // update the correct devices
            foreach (DeviceChannelModel value in devices.SelectMany(dNode => dNode.Channels.OfType<DeviceChannelModel>()))
            {
                value.ValueInternal = null;
            }

            // All pairs go into one SetColorCommand, so the whole colour change is recorded as one
            // command.
            _commandManager.RecordCommand(new SetColorCommand<RgbwColor>(_scene.BackgroundContent, expression, _scene.Editor, _scene.PreviewContent));
        }

        #endregion Private Methods

        #region Private Fields

        private readonly VisualSceneModel _scene;
        private readonly List<CategoryModel> _categoriesInternal;
        private readonly DecreaseValueCommand _decreaseValueCommand;
        private readonly ObservableCollection<DeviceModel> _devices;

        private readonly IncreaseValueCommand _increaseValueCommand;
        private readonly SelectedChannels _selectedChannels;
        private readonly ObservableRangeCollection<DeviceModel> _selectedDevices;
        private readonly ICommandManager _commandManager;

        private string _name;

        private bool _isColorCategoryVisible;

        private bool _isDaliScene;

        private readonly UntouchDevicesCommand _untouchDevicesCommandInternal;

        /// <summary>
        /// Set once by Dispose so later calls do nothing.
        /// </summary>
        private bool _disposedValue;
        #endregion Private Fields
    }
}
