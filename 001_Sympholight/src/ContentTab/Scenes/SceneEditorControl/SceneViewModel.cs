using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Base.Collections;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes.SceneEditorControl.View;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// What the scene editor's view shows of one scene: its device categories (one per device
    /// type), which share this model's device, selection and channel collections, and the commands
    /// that step a channel's value, set it full or zero, and touch or untouch devices. Its name is
    /// the scene's; the devices listed follow the scene's touched devices.
    /// </summary>
    internal sealed class SceneViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly SceneModelBase _scene;
        private readonly List<DeviceCategory> _deviceTypeCategories;
        private readonly ICommandManager _commandManager;
        private bool _devicesListed;

        public SceneViewModel(SceneModelBase scene, IEnumerable<DeviceCategory> deviceTypeCategories, ICommandManager commandManager)
        {
            _scene = scene;
            _commandManager = commandManager;
            if (_scene.Scene != null)
            {
                _scene.Scene.NameChanged += OnSceneNameChanged;
            }

            _scene.TouchedDevicesChanged += OnTouchedDevicesChanged;
            ChannelFullCommand = new ChannelFullCommand(this);
            ChannelZeroCommand = new ChannelZeroCommand(this);

            _deviceTypeCategories = new List<DeviceCategory>(deviceTypeCategories);
            IncreaseValueCommand = new IncreaseValueCommand();
            DecreaseValueCommand = new DecreaseValueCommand();
            Devices = new ObservableCollection<DeviceModel>();
            SelectedDevices = new ObservableRangeCollection<DeviceModel>();
            SelectedChannels = new ChannelIndicator();

            // Every category shares these collections, so a change made through one category is
            // seen by all of them and by this model.
            foreach (var category in _deviceTypeCategories)
            {
                category.Devices = Devices;
                category.SelectedDevices = SelectedDevices;
                category.SelectedChannels = SelectedChannels;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IList<DeviceCategory> DeviceTypeCategories => _deviceTypeCategories;

        public string Name
        {
            get => _scene.Name;
            set
            {
                if (value != _scene.Name)
                {
                    _scene.Name = value;
                    OnSceneNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool IsDaliScene { get; set; }

        public IncreaseValueCommand IncreaseValueCommand { get; }

        public DecreaseValueCommand DecreaseValueCommand { get; }

        public ChannelFullCommand ChannelFullCommand { get; }

        public ChannelZeroCommand ChannelZeroCommand { get; }

        public ObservableCollection<DeviceModel> Devices { get; }

        public ObservableRangeCollection<DeviceModel> SelectedDevices { get; }

        public ChannelIndicator SelectedChannels { get; }

        /// <summary>Shows every device's values as percentages or as raw values.</summary>
        public void HandleUseIntensityChanged(bool usePercentage)
        {
            foreach (var category in _deviceTypeCategories)
            {
                category.UsePercentageOnAllDevices(usePercentage);
            }
        }

        /// <summary>
        /// Lists the touched devices of every category once, when the scene is first shown.
        /// </summary>
        public void ExecuteCommands()
        {
            if (_devicesListed)
            {
                return;
            }

            _devicesListed = true;
            foreach (var category in _deviceTypeCategories)
            {
                category.InitDevicesCollection();
            }
        }

        /// <summary>
        /// The devices of the scene's categories behind the given layout items become the
        /// selection (and are listed, touched, when they were not).
        /// </summary>
        public void SelectDevices(ObservableCollection<Tuple<int, LayoutElement>> elements)
        {
            SelectedDevices.Clear();
            foreach (var category in _deviceTypeCategories)
            {
                category.SetSelectedDevices(elements);
            }
        }

        /// <summary>Selects every listed device.</summary>
        public void ShowAll()
        {
            SelectedDevices.Clear();
            SelectedDevices.AddRange(Devices.ToList());
        }

        /// <summary>
        /// The colour's red, green and blue go to those channels of the selected devices of the
        /// colour categories (white and intensity channels are left as they are).
        /// </summary>
        public void SetColor(ProPhotoColor color)
        {
            float[] parts = { color.R, color.G, color.B };
            foreach (var category in _deviceTypeCategories.Where(c => c.IsColored))
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    ChannelModel channel = SelectedDevices.Where(d => d.ParentCategory == category).SelectMany(d => d.Channels).FirstOrDefault(c => c.Index == i);
                    if (channel != null)
                    {
                        category.SetChannelValue(channel, (byte)Math.Round(Math.Max(0f, Math.Min(1f, parts[i])) * 255));
                    }
                }
            }
        }

        /// <summary>Touches the device of the channel, as one undoable step (see <see cref="DeviceTouchCommand"/>).</summary>
        public void TouchDevice(ChannelModel channel)
        {
            var command = new DeviceTouchCommand(channel.Type, _scene, _commandManager) { Device = channel.Parent };
            if (command.CanExecute())
            {
                command.Execute();
            }
        }

        /// <summary>Untouches the selected devices, as one undoable step (see <see cref="UntouchDevicesCommand"/>).</summary>
        public void UntouchSelectedDevices(ChannelModel channel)
        {
            new UntouchDevicesCommand(channel.Type, _commandManager) { Scene = this, SceneModel = _scene }.Execute(SelectedDevices.ToList());
        }

        public void Dispose()
        {
            if (_scene.Scene != null)
            {
                _scene.Scene.NameChanged -= OnSceneNameChanged;
            }

            _scene.TouchedDevicesChanged -= OnTouchedDevicesChanged;
        }

        /// <summary>The devices touched in the scene are listed, the others no longer.</summary>
        private void OnTouchedDevicesChanged(object sender, EventArgs e)
        {
            var devices = new HashSet<ISystemDevice>(_scene.TouchedDevices.Select(f => f.BusInterface.Device));
            foreach (var category in _deviceTypeCategories)
            {
                category.SetDeviceDisplayState(devices);
            }
        }

        private void OnSceneNameChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedScene"));
        }
    }
}
