/*
 * Handles a touch on one device in the scene editor. Execute runs inside a command-manager
 * transaction: it marks the device as touched, lowers the first channel of the configured type
 * through the device's category, and records a TouchDevicesCommand for all of that device's
 * functions. Device must be assigned before CanExecute or Execute runs, because both read it
 * without a check. Exceptions inside Execute are logged as a single fixed message and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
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
    /// command that touches a single device and changes the value of its matching channel.
    /// </summary>
    internal sealed class DeviceTouchCommand
    {
        private readonly ChannelType _channelType;
        private readonly ICommandManager _cm;
        private readonly SceneModelBase _sceneModel;
        /// <summary>
        /// Set from outside through Device after construction; it is the one device that CanExecute
        /// and Execute act on.
        /// </summary>
        private DeviceModel _device;

        private readonly DelegateCommand _command;

        public DeviceTouchCommand(ChannelType channelType, SceneModelBase sceneModel, ICommandManager cm)
        {
            _channelType = channelType;
            _cm = cm;
            _sceneModel = sceneModel;
            _command = new DelegateCommand(Execute, CanExecute);
        }

        public DeviceModel Device
        {
            get => _device;
            set => _device = value;
        }

        public DelegateCommand Command => _command;

        /// <summary>
        /// Determines if the command can be called
        /// </summary>
        /// <returns></returns>
        public bool CanExecute()
        {
            // A device qualifies if its category is a DALI category or if it is a sub-device with
            // a parent; a top-level device in any other category is refused.
            if (Device.ParentCategory.IsDaliCategory || Device.Parent != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            try
            {
                // Everything inside this using block joins one transaction, so the value change
                // and the TouchDevicesCommand are grouped under one transaction.
                using (_cm.CreateTransaction(@"Touch device", @"Device"))
                {
                    Device.IsTouched = true;

                    foreach (ChannelModel channel in Device.Channels)
                    {
                        // Only the first channel of the matching type is lowered; the break stops
                        // the search after it, so devices with several such channels change one.
                        if (channel.Type == _channelType)
                        {
                            Device.ParentCategory.DecreaseChannelValue(channel, 10, new List<ChannelModel> { channel });
                            break;
                        }
                    }

                    // A HashSet means a function listed twice in DeviceFunctions is recorded once.
                    HashSet<IDeviceFunction> touchedDeviceFunctions = new HashSet<IDeviceFunction>();
                    foreach (IDeviceFunction deviceFunction in Device.DeviceFunctions)
                    {
                        touchedDeviceFunctions.Add(deviceFunction);
                    }

                    _cm.RecordCommand(new TouchDevicesCommand(_sceneModel, touchedDeviceFunctions));
                }
            }
            catch (Exception)
            {
                LogManager.GetLogger(typeof(DeviceTouchCommand)).Error(@"Error when touching the device");
            }
        }
    }
}
