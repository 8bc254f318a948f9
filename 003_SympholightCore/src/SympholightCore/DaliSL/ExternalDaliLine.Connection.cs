using System;
using System.Linq;

using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace SympholightCore.DaliSL
{
    /// <summary>
    /// The line's connection to the DALI interface of its controller: the line is line lineNo of
    /// the interface, reached through the bus interface of the controller. The engine is connected
    /// while the controller is online.
    /// </summary>
    public partial class ExternalDaliLine
    {
        internal void Connect(byte lineNo, IDaliInterface daliInterface, IBusInterface busInterface)
        {
            if (Interface != null)
            {
                __Disconnect(Interface);
            }

            LineNo = lineNo;
            Interface = daliInterface;
            BusInterface = busInterface;
            LineEngine.Interface = daliInterface;

            if (daliInterface?.LiveInterface is IConnectionBasedLiveInterface connection)
            {
                connection.IsConnectedChanged += OnInterfaceOnlineChanged;
            }
            else if (daliInterface?.LiveInterface != null)
            {
                daliInterface.LiveInterface.IsOnlineChanged += OnLiveInterfaceIsOnlineChanged;
            }

            if (daliInterface?.LiveInterface is { IsOnline: true })
            {
                OnInterfaceOnlineChanged(daliInterface.LiveInterface, new ValueChangedEventArgs<bool>(false, true));
            }
        }

        /// <summary>
        /// Disconnects the line when it is connected to this interface; another interface is
        /// ignored.
        /// </summary>
        internal void Disconnect(IDaliInterface daliInterface)
        {
            if (daliInterface == null || Interface != daliInterface)
            {
                return;
            }

            __Disconnect(daliInterface);
            BusInterface = null;
            Interface = null;
            LineNo = -1;
        }

        /// <summary>
        /// The system device's DALI address names a device of this line: the line gets the
        /// device's settings, and a live device found there that represents no system device yet
        /// is matched to it. Another attribute of the device only updates that setting.
        /// </summary>
        internal void Match(ISystemDevice systemDevice, IAttributeAccessorBase address)
        {
            if (systemDevice != null && address != null && !(address.Descriptor is DaliDeviceAddressAttributeDescriptor))
            {
                UpdateDeviceAttribute(systemDevice, address);
                return;
            }

            if (systemDevice == null || !(address?.GetValue() is DaliDeviceAddress deviceAddress) ||
                deviceAddress.LineEngineId != LineId || !deviceAddress.IsValid)
            {
                return;
            }

            AddDevice(systemDevice);

            var liveDevice = GetLiveDevice(deviceAddress.ProtocolType, deviceAddress.ShortAddress, deviceAddress.InstanceNo);
            if (liveDevice == null || liveDevice.HasSystemDevice)
            {
                return;
            }

            var managedDevice = _devicesManager.GetInterfaces().OfType<IManagedDevice>()
                .Concat(_devicesManager.GetEndpointDevices())
                .FirstOrDefault(device => device.LiveDevice == liveDevice);
            if (managedDevice != null)
            {
                _devicesManager.MatchLiveDeviceToSystemDevice(managedDevice, systemDevice);
            }
        }

        private void __Disconnect(IDaliInterface daliInterface)
        {
            if (daliInterface?.LiveInterface is IConnectionBasedLiveInterface connection)
            {
                connection.IsConnectedChanged -= OnInterfaceOnlineChanged;
            }
            else if (daliInterface?.LiveInterface != null)
            {
                daliInterface.LiveInterface.IsOnlineChanged -= OnLiveInterfaceIsOnlineChanged;
            }

            LineEngine.Disconnect();
            LineEngine.Interface = null;
        }

        private void OnLiveInterfaceIsOnlineChanged(object sender, EventArgs e)
        {
            var isOnline = ((ILiveDevice)sender).IsOnline;
            OnInterfaceOnlineChanged(sender, new ValueChangedEventArgs<bool>(!isOnline, isOnline));
        }
    }
}
