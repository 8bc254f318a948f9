using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.ShowManagement.Persistence;

namespace SympholightCore.Cooperation.TimeSynchronization
{
    /// <summary>
    /// The time synchronization side of the cooperation manager: it is told about instance
    /// changes and the synchronization messages the manager routes to it, and passes them to the
    /// time synchronization service, which syncs the engine clock with the time master. While this
    /// instance has no other instance to synchronize with, it is its own time master.
    /// </summary>
    internal class TimeSynchronizationManagement : IDisposable
    {
        private readonly CooperationManager _cooperationManager;
        private readonly ShowFileManager _showFileManager;
        private readonly TimeSynchronizationService _service;
        private bool _isDisposed;

        internal TimeSynchronizationManagement(CooperationManager cooperationManager, ShowFileManager showFileManager)
        {
            _cooperationManager = cooperationManager;
            _showFileManager = showFileManager;
            _service = new TimeSynchronizationService(cooperationManager, showFileManager);
            IsTimeSynchronizationMaster = true;
        }

        /// <summary>
        /// True while this instance gives the time to the others (always, while it has no partner).
        /// </summary>
        internal bool IsTimeSynchronizationMaster { get; private set; }

        /// <summary>
        /// After an instance change this instance stays master only when no partner is left; the
        /// master election with partners runs through the synchronization messages.
        /// </summary>
        internal void CooperationInstancesChanged(object sender, ListChangedEventArgs<ManagedCooperationDevice> e)
        {
            if (_cooperationManager.CooperationManagement == null || _cooperationManager.CooperationManagement.CooperationPartnerIds.Length == 0)
                IsTimeSynchronizationMaster = true;
            _service.OnManagedDevicesChanged(sender, e);
        }

        /// <summary>
        /// Queues the message for the service (device infos of the master candidates, sync
        /// requests and answers).
        /// </summary>
        internal void OnMessageReceived(LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            _service.EnqueueMessage(sender, message);
        }

        internal void Reset()
        {
            IsTimeSynchronizationMaster = true;
            _service.Restart();
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _service.Dispose();
            _isDisposed = true;
        }
    }
}
