using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Collections;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// What the scene editor's view shows of one scene: its device categories (one per device
    /// type), which share this model's device, selection and channel collections, and the commands
    /// that step a channel's value.
    /// </summary>
    internal sealed class SceneViewModel
    {
        private readonly List<DeviceCategory> _deviceTypeCategories;
        private bool _devicesListed;

        public SceneViewModel(IEnumerable<DeviceCategory> deviceTypeCategories)
        {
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

        public IList<DeviceCategory> DeviceTypeCategories => _deviceTypeCategories;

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
    }
}
