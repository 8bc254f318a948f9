// Stand-in for the product's renderer (Torverex.OldRenderEngine): the channel specifications of
// one function class, one channel per device of the system model that has a function of that
// class (its first one), in the order the devices came; it reports channels that come and go. No
// mixing into them here.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Engine.Channels.Specification
{
    /// <summary>
    /// The channels of one function class (e.g. the DALI ballasts), following the system model.
    /// </summary>
    public sealed class ChannelSpecsManager : IDisposable
    {
        private readonly ISystemModel _systemModel;
        private readonly IDeviceFunctionClass _functionClass;
        private readonly List<IDeviceFunction> _channels = new List<IDeviceFunction>();

        public ChannelSpecsManager(ISystemModel systemModel, IDeviceFunctionClass functionClass)
        {
            _systemModel = systemModel;
            _functionClass = functionClass;
            _channels.AddRange(FunctionsOf(systemModel.Devices));
            _systemModel.DevicesCreated += OnDevicesCreated;
            _systemModel.DeviceDeleted += OnDeviceDeleted;
            _systemModel.Cleared += OnCleared;
        }

        public event EventHandler<ListChangedEventArgs<IDeviceFunction>> ChannelsChanged;

        public int Count
        {
            get { lock (_channels) { return _channels.Count; } }
        }

        /// <summary>
        /// The channel of the function, or -1 when the function has none.
        /// </summary>
        public int GetChannelIndex(IDeviceFunction function)
        {
            lock (_channels)
            {
                return _channels.IndexOf(function);
            }
        }

        public void Dispose()
        {
            _systemModel.DevicesCreated -= OnDevicesCreated;
            _systemModel.DeviceDeleted -= OnDeviceDeleted;
            _systemModel.Cleared -= OnCleared;
        }

        private void OnDevicesCreated(object sender, SystemDeviceEventArgs e)
        {
            var added = FunctionsOf(e.Devices);
            if (added.Count == 0)
            {
                return;
            }
            lock (_channels)
            {
                _channels.AddRange(added);
            }
            ChannelsChanged?.Invoke(this, new ListChangedEventArgs<IDeviceFunction>(new IDeviceFunction[0], added, ListAction.Add));
        }

        private void OnDeviceDeleted(object sender, SystemDeviceEventArgs e)
        {
            List<IDeviceFunction> removed;
            lock (_channels)
            {
                removed = FunctionsOf(e.Devices).Where(_channels.Contains).ToList();
                _channels.RemoveAll(removed.Contains);
            }
            if (removed.Count == 0)
            {
                return;
            }
            ChannelsChanged?.Invoke(this, new ListChangedEventArgs<IDeviceFunction>(removed, new IDeviceFunction[0], ListAction.Remove));
        }

        private void OnCleared(object sender, EventArgs e)
        {
            lock (_channels)
            {
                _channels.Clear();
            }
            ChannelsChanged?.Invoke(this, new ListChangedEventArgs<IDeviceFunction>(new IDeviceFunction[0], new IDeviceFunction[0], ListAction.Reset));
        }

        private List<IDeviceFunction> FunctionsOf(IEnumerable<ISystemDevice> devices)
        {
            // The DALI engine module keeps one channel per device, so a device gives one channel.
            return devices.Where(d => d != null)
                .Select(d => d.BusInterfaces.SelectMany(b => b.Functions)
                    .FirstOrDefault(f => f.Class != null && f.Class.Name == _functionClass.Name))
                .Where(f => f != null)
                .ToList();
        }
    }
}
