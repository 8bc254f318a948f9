// Stand-in for the product's renderer (Torverex.OldRenderEngine): a repository of the new engine
// fed from the system model while active; it only keeps the device ids, the new engine itself is
// not part of this tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the devices of the system model into a repository of the new engine.
    /// </summary>
    public abstract class SystemModelRepositoryObserver
    {
        private readonly ISystemModel _systemModel;
        private readonly HashSet<Guid> _devices = new HashSet<Guid>();

        protected SystemModelRepositoryObserver(ISystemModel systemModel)
        {
            _systemModel = systemModel;
        }

        public bool IsActive { get; private set; }

        /// <summary>
        /// The ids of the devices the repository holds.
        /// </summary>
        public IReadOnlyCollection<Guid> Devices
        {
            get { lock (_devices) { return _devices.ToArray(); } }
        }

        public void Activate()
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            _systemModel.DevicesCreated += OnDevicesCreated;
            _systemModel.DeviceDeleted += OnDeviceDeleted;
            _systemModel.Cleared += OnCleared;
            lock (_devices)
            {
                _devices.UnionWith(_systemModel.Devices.Select(d => d.ID));
            }
        }

        public void Deactivate()
        {
            if (!IsActive)
            {
                return;
            }
            IsActive = false;
            _systemModel.DevicesCreated -= OnDevicesCreated;
            _systemModel.DeviceDeleted -= OnDeviceDeleted;
            _systemModel.Cleared -= OnCleared;
            lock (_devices)
            {
                _devices.Clear();
            }
        }

        private void OnDevicesCreated(object sender, SystemDeviceEventArgs e)
        {
            lock (_devices)
            {
                _devices.UnionWith(e.Devices.Select(d => d.ID));
            }
        }

        private void OnDeviceDeleted(object sender, SystemDeviceEventArgs e)
        {
            lock (_devices)
            {
                _devices.ExceptWith(e.Devices.Select(d => d.ID));
            }
        }

        private void OnCleared(object sender, EventArgs e)
        {
            lock (_devices)
            {
                _devices.Clear();
            }
        }
    }
}
