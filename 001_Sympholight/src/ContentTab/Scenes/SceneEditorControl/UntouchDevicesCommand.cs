/*
 * Provides the untouch and decrease-level actions for devices in the scene editor. Scene and
 * SceneModel are assigned after construction, and both entry points need them set first. The
 * parameterless Execute lowers the configured channel on the first selected device and records all
 * selected devices as touched. The list overload gathers the matching channels from every given
 * device, records a Studio.UntouchDevicesCommand, and then lowers those channels. Both run inside
 * a transaction and log any exception rather than rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
using Sympholight.Studio;
using log4net;
using Sympholight.Common.Utils;
using Sympholight.Commands;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// command that is executed when we need to decrease a value of a channel on a device.
    /// </summary>
    internal sealed class UntouchDevicesCommand
    {
        /// <summary>
        /// The logger is named after this class through reflection on the field initializer.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Assigned from outside after construction; CanExecute and the parameterless Execute read
        /// the selection from it.
        /// </summary>
        private SceneViewModel _scene;
        /// <summary>
        /// Passed to the recorded touch and untouch commands as the scene they act on.
        /// </summary>
        private SceneModelBase _sceneModel;

        private readonly ChannelType _channelType;
        private readonly ICommandManager _cm;

        private readonly DelegateCommand _command;

        /// <summary>
        /// Initializes a new instance of the <see cref="UntouchDevicesCommand" /> class.
        /// </summary>
        /// <param name="channelType">The channel type.</param>
        /// <param name="cm">The command manager.</param>
        public UntouchDevicesCommand(ChannelType channelType, ICommandManager cm)
        {
            _channelType = channelType;
            _cm = cm;
            _command = new DelegateCommand(Execute, CanExecute);
        }

        /// <summary>
        /// Gets or sets the scene.
        /// </summary>
        /// <value>
        /// The scene.
        /// </value>
        public SceneViewModel Scene
        {
            get => _scene;
            set => _scene = value;
        }

        public SceneModelBase SceneModel
        {
            get => _sceneModel;
            set => _sceneModel = value;
        }

        public DelegateCommand Command => _command;

        /// <summary>
        /// Determines if the command can be called
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            // Only DALI devices or sub-devices qualify; All returns true for an empty selection,
            // and the empty case is then handled in Execute.
            return Scene.SelectedDevices.All(sceneDeviceModel =>
                sceneDeviceModel.ParentCategory.IsDaliCategory || sceneDeviceModel.Parent != null);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // The selection is copied first, so changes to the live collection during execution do
            // not affect this run.
            List<DeviceModel> selectedDevices = new List<DeviceModel>(Scene.SelectedDevices);

            if (selectedDevices.Count == 0)
            {
                return;
            }

            try
            {
                using (_cm.CreateTransaction(@"Decrease levelcommand", @"Software"))
                {
                    // Only the first selected device has its channels lowered, but every selected
                    // device is recorded as touched below.
                    DeviceModel device = selectedDevices[0];

                    foreach (ChannelModel channel in device.Channels)
                    {
                        // There is no break, so every channel of the configured type on that
                        // device is lowered.
                        if (channel.Type == _channelType)
                        {
                            device.ParentCategory.DecreaseChannelValue(channel, 10);
                        }
                    }

                    HashSet<IDeviceFunction> touchedDeviceFunctions = GetbusInterface(selectedDevices);
                    _cm.RecordCommand(new TouchDevicesCommand(_sceneModel, touchedDeviceFunctions));
                }
            }
            catch (Exception e)
            {
                _logger.Error(@"Error when updating the value", e);
            }
        }

        /// <summary>
        /// Executes the specified selected devices.
        /// </summary>
        /// <param name="selectedDevices">The selected devices.</param>
        public void Execute(List<DeviceModel> selectedDevices)
        {
            // Unlike the parameterless overload, this lowers matching channels across all given
            // devices and records an untouch command instead of a touch command.
            try
            {
                using (_cm.CreateTransaction(@"Software", @"Decrease levelcommand"))
                {
                    List<ChannelModel> channels = new List<ChannelModel>();
                    foreach (DeviceModel device in selectedDevices)
                    {
                        foreach (ChannelModel channel in device.Channels)
                        {
                            if (channel.Type == _channelType)
                            {
                                channels.Add(channel);
                            }
                        }
                    }

                    HashSet<IDeviceFunction> touchedDeviceFunctions = GetbusInterface(selectedDevices);
                    // The untouch command is recorded before the channels are lowered.
                    _cm.RecordCommand(new Studio.UntouchDevicesCommand(_sceneModel, touchedDeviceFunctions));

                    // The first channel and the whole list are passed together; if no device had a
                    // matching channel, indexing throws here and the catch logs the error.
                    selectedDevices[0].ParentCategory.DecreaseChannelValue(channels[0], 10, channels);
                }
            }
            catch (Exception e)
            {
                _logger.Error(@"Error when updating the value", e);
            }
        }

        /// <summary>
        /// Collects the device functions of each selected device whose Key is a SystemDevice; other
        /// devices add nothing, and the HashSet removes functions that repeat.
        /// </summary>
        private static HashSet<IDeviceFunction> GetbusInterface(List<DeviceModel> selectedDevices)
        {
            HashSet<IDeviceFunction> touchedDeviceFunctions = new HashSet<IDeviceFunction>();

            foreach (DeviceModel deviceModel in selectedDevices)
            {
                if (deviceModel.Key is SystemDevice)
                {
                    foreach (IDeviceFunction deviceFunction in deviceModel.DeviceFunctions)
                    {
                        touchedDeviceFunctions.Add(deviceFunction);
                    }
                }
            }

            return touchedDeviceFunctions;
        }
    }
}
