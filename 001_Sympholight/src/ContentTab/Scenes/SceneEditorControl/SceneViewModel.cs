using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Base.Collections;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// What the scene editor's view shows of one scene: its device categories (one per device
    /// type), which share this model's device, selection and channel collections, and the commands
    /// that step a channel's value. Its name is the scene's.
    /// </summary>
    internal sealed class SceneViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly SceneModelBase _scene;
        private readonly List<DeviceCategory> _deviceTypeCategories;
        private bool _devicesListed;

        public SceneViewModel(SceneModelBase scene, IEnumerable<DeviceCategory> deviceTypeCategories)
        {
            _scene = scene;
            if (_scene.Scene != null)
            {
                _scene.Scene.NameChanged += OnSceneNameChanged;
            }

            _deviceTypeCategories = new List<DeviceCategory>(deviceTypeCategories);
            IncreaseValueCommand = new ChannelValueStepCommand(1);
            DecreaseValueCommand = new ChannelValueStepCommand(-1);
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

        public ChannelValueStepCommand IncreaseValueCommand { get; }

        public ChannelValueStepCommand DecreaseValueCommand { get; }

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

        public void Dispose()
        {
            if (_scene.Scene != null)
            {
                _scene.Scene.NameChanged -= OnSceneNameChanged;
            }
        }

        private void OnSceneNameChanged(object sender, EventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedScene"));
        }
    }
}
