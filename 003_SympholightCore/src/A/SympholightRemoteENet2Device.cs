/*
 * Represents a remote E-Net peer and keeps its name, IP address and performance index in step with
 * a configuration built from the device-info message it was found with. Incoming messages arrive
 * through HandleENet2Message. A connection-select message raises the notification-button event. A
 * device-info message refreshes the reply endpoint and configuration, advances the blink counter
 * and resets keep-alive. Every message is then passed on to ENet2MessageReceived listeners, and
 * scheduled messages go to the endpoint from the latest device-info message.
 */
using System;
using System.Net;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.ENet.Management;

namespace A
{
    /// <summary>
    /// Remote  E-Net device.
    /// </summary>
    internal class SympholightRemoteENet2Device : RemoteENet2Device
    {
        private readonly ENet2DeviceConfigurationSympholight _configuration;
        private bool _notificationEnabled;
        private int _notificationCounter;
        private readonly Guid _instanceId;
        private uint _performanceIndex;

        internal SympholightRemoteENet2Device(LocalSympholightENet2Device localDevice, ENetDeviceInfoSympholight deviceInfo, IDateTimeProvider dateTimeProvider, StringPropertyDescriptor nameProperty)
            : base(localDevice, deviceInfo, new ENet2DeviceConfigurationSympholight(deviceInfo, dateTimeProvider, nameProperty), 20)
        {
            if (localDevice == null)
                throw new ArgumentNullException(nameof(localDevice));
            if (deviceInfo == null)
                throw new ArgumentNullException(nameof(deviceInfo));
            _instanceId = deviceInfo.InstanceId;
            // DeviceConfiguration is cast back to the Sympholight type created in the base call,
            // so its specific properties can be read.
            _configuration = (ENet2DeviceConfigurationSympholight)DeviceConfiguration;
            // Replies go to the sender's IP at the answer port carried in the message;
            // UpdateDeviceInfo replaces this endpoint on every later device-info message.
            _receiverEndPoint = new IPEndPoint(deviceInfo.AddressIpSender.ManagedAddress, deviceInfo.AnswerToSocketPort);
            Name = _configuration.GetPropertyValue<string>(_configuration.NameProperty);
            IpAddress = _configuration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
            _configuration.Changed += OnConfigurationChanged;
            // Unlike Name and IpAddress, the first performance index comes straight from the
            // device-info message; later values are read from the configuration in
            // OnConfigurationChanged.
            PerformanceIndex = deviceInfo.PerformanceIndex;
        }

        /// <summary>
        /// <see cref="ENetDeviceInfoSympholight.InstanceId"/>
        /// </summary>
        public Guid InstanceId => _instanceId;

        public uint PerformanceIndex
        {
            get => _performanceIndex;
            private set => _performanceIndex = value;
        }

        public void ScheduleMessageToDevice(IENet2Message message, long startTime, long interval)
        {
            // Sends the message as a single part: sequence 0, index 0, count 1.
            DiscoveryDevice.Port.ScheduleMessage(message, startTime, interval, _receiverEndPoint, 0U, 0, 1, false);
        }

        public void ScheduleMessageToDevice(IENet2Message message, long startTime, long interval, uint sequence, ushort index, ushort count)
        {
            DiscoveryDevice.Port.ScheduleMessage(message, startTime, interval, _receiverEndPoint, sequence, index, count, false);
        }

        /// <summary>
        /// Enables/Disables device notification
        ///	<para>true: enabled</para>
        ///	<para>false: disabled</para>
        /// </summary>
        public override void SetEnableDeviceNotification(bool enable)
        {
            // Repeated calls with the same value do nothing, so the blink message goes out only on
            // a real change. Enabling passes ushort.MaxValue and disabling passes 0. The counter
            // restarts, so the first refresh comes 20 device-info messages later.
            if (_notificationEnabled != enable)
            {
                _notificationEnabled = enable;
                _notificationCounter = 0;
                SendMessage(ENet2MessageCreator.CreateENetConnectionBlink(DiscoveryDevice, this, enable ? ushort.MaxValue : (ushort)0, 100, 500), null);
            }
        }

        /// <summary>
        /// <see cref="ENetDevice.ResetDevice"/>
        /// </summary>
        public override bool ResetDevice()
        {
            return false;
        }

        /// <summary>
        /// <see cref="ENetDevice.SetRunlevel"/>
        /// </summary>
        public override bool SetRunlevel(ENetRunlevel runlevel)
        {
            return false;
        }

        protected override void Disconnect()
        {
        }

        public override bool IsTargetOf(ENetDeviceInfo message)
        {
            // A message belongs to this device only when both the sender MAC and the sender device
            // type match.
            return message.AddressMacSender.PhysicalAddress.Equals(Mac) && message.DeviceTypeSender == DeviceType;
        }

        public override void HandleENet2Message(IENet2Message msg)
        {
            // Each handler checks the message type itself, so a message triggers at most one of
            // them before it reaches listeners.
            HandleConnectionSelect(msg);
            HandleDeviceInfo(msg);
            FireENet2MessageReceived(msg);
        }

        private void UpdateDeviceInfo(ENetDeviceInfoSympholight deviceInfo)
        {
            _receiverEndPoint = new IPEndPoint(deviceInfo.AddressIpSender.ManagedAddress, deviceInfo.AnswerToSocketPort);
            IPAddress oldConnectedTo = _configuration.CurrentDeviceInfoMessage.AddressIpConnectedTo.ManagedAddress;
            _configuration.UpdateFromDeviceInfoMessage(deviceInfo);
            IPAddress newConnectedTo = _configuration.CurrentDeviceInfoMessage.AddressIpConnectedTo.ManagedAddress;
            // object.Equals also handles either address being null, and the event fires only when
            // the connected-to address really differs.
            if (!object.Equals(oldConnectedTo, newConnectedTo))
            {
                FireDeviceConnectedToChanged(new ENetDeviceConnectedToChangedEventArgs(oldConnectedTo, newConnectedTo, Mac));
            }
        }

        private void OnConfigurationChanged(object sender, EventArgs args)
        {
            Name = _configuration.GetPropertyValue<string>(_configuration.NameProperty);
            IpAddress = _configuration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
            PerformanceIndex = _configuration.GetPropertyValue<uint>(ENet2DeviceConfigurationSympholight.PerformanceIndexProperty);
        }

        private void RefreshNotificationBlink()
        {
            if (_notificationEnabled)
            {
                _notificationCounter++;
                // While notification is on, every 20th device-info message resends the blink:
                // counts 1 to 19 do nothing, and count 20 sends and resets to 0.
                if (_notificationCounter >= 20)
                {
                    _notificationCounter = 0;
                    SendMessage(ENet2MessageCreator.CreateENetConnectionBlink(DiscoveryDevice, this, ushort.MaxValue, 100, 500), null);
                }
            }
        }

        private void HandleDeviceInfo(IENet2Message message)
        {
            var deviceInfo = message as ENetDeviceInfoSympholight;
            if (deviceInfo != null)
            {
                UpdateDeviceInfo(deviceInfo);
                RefreshNotificationBlink();
                ResetKeepAlive();
            }
        }

        private void HandleConnectionSelect(IENet2Message message)
        {
            if (message is ENetConnectionSelect)
            {
                FireNotificationButtonPressed();
            }
        }
    }
}
