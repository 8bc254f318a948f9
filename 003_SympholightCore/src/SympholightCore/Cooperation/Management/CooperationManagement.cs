using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Keeps the cooperation partners of this instance: the other Sympholight instances of the
    /// show that are online. Partners are named by their instance id (the cooperation device's
    /// HardwareId, the Identifier of the instance's live interface and the sender id of its
    /// messages); changes of the partner list are reported by these ids through
    /// CooperationManagementChanged. The ids of all instances known across the network are kept
    /// by the distribution provider, which exchanges them with each partner over ENet.
    /// </summary>
    internal class CooperationManagement : IDisposable
    {
        private readonly CooperationManager _cooperationManager;
        private readonly object _lock = new object();
        private readonly List<CooperationDevice> _partners = new List<CooperationDevice>();
        private bool _isDisposed;

        internal CooperationManagement(CooperationManager cooperationManager)
        {
            _cooperationManager = cooperationManager;
            DistributionProvider = new CooperationModelDistributionProvider(cooperationManager);
        }

        /// <summary>
        /// The instance ids known across the network (device infos and known-instances messages).
        /// </summary>
        internal CooperationModelDistributionProvider DistributionProvider { get; }

        /// <summary>
        /// Raised with the ids of the partners that were added (NewItems) or removed (OldItems).
        /// </summary>
        internal event EventHandler<ListChangedEventArgs<Guid>> CooperationManagementChanged;

        /// <summary>
        /// The instance ids of the current cooperation partners.
        /// </summary>
        internal Guid[] CooperationPartnerIds
        {
            get
            {
                lock (_lock)
                {
                    return _partners.Select(p => p.HardwareId).ToArray();
                }
            }
        }

        /// <summary>
        /// The cooperation models of the partners; empty while this instance cooperates with none.
        /// </summary>
        internal CooperationDevice[] GetAllCoopModels()
        {
            lock (_lock)
            {
                return _partners.ToArray();
            }
        }

        internal bool IsCooperationPartner(Guid id)
        {
            lock (_lock)
            {
                return _partners.Any(p => p.HardwareId == id);
            }
        }

        /// <summary>
        /// Takes over the instances list: every other instance that is online and part of the show
        /// and has a cooperation device becomes a partner, the others stop being one.
        /// </summary>
        internal void CooperationInstancesChanged(object sender, ListChangedEventArgs<ManagedCooperationDevice> e)
        {
            var instances = _cooperationManager.InstancesManager?.GetSympholightInstances() ?? new ManagedCooperationDevice[0];
            var current = instances.Where(i => !i.IsSelf && i.IsOnline && i.IsShowElement && i.CooperationDevice != null)
                .Select(i => i.CooperationDevice).Distinct().ToList();
            List<Guid> added;
            List<Guid> removed;
            lock (_lock)
            {
                added = current.Where(c => !_partners.Contains(c)).Select(c => c.HardwareId).ToList();
                removed = _partners.Where(p => !current.Contains(p)).Select(p => p.HardwareId).ToList();
                _partners.Clear();
                _partners.AddRange(current);
            }

            if (removed.Count > 0)
                CooperationManagementChanged?.Invoke(this, new ListChangedEventArgs<Guid>(removed, null, ListAction.Remove));
            if (added.Count > 0)
                CooperationManagementChanged?.Invoke(this, new ListChangedEventArgs<Guid>(null, added, ListAction.Add));
            DistributionProvider.OnEnterpriseModelListChanged(sender, e);
        }

        /// <summary>
        /// Device infos and known-instances messages (registered by the cooperation manager) go to
        /// the distribution provider.
        /// </summary>
        internal void OnMessageReceived(LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            DistributionProvider.OnENetMessageReceived(sender, message);
        }

        /// <summary>
        /// A partner stopped answering: it is no partner any more until the instances list takes
        /// it in again.
        /// </summary>
        internal void PeerDied(Guid id)
        {
            bool removed;
            lock (_lock)
            {
                removed = _partners.RemoveAll(p => p.HardwareId == id) > 0;
            }

            if (removed)
                CooperationManagementChanged?.Invoke(this, new ListChangedEventArgs<Guid>(new List<Guid> { id }, null, ListAction.Remove));
        }

        internal void Reset()
        {
            Guid[] removed;
            lock (_lock)
            {
                removed = _partners.Select(p => p.HardwareId).ToArray();
                _partners.Clear();
            }
            DistributionProvider.Reset();

            if (removed.Length > 0)
                CooperationManagementChanged?.Invoke(this, new ListChangedEventArgs<Guid>(removed, null, ListAction.Remove));
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            lock (_lock)
            {
                _partners.Clear();
            }
            DistributionProvider.Dispose();
            _isDisposed = true;
        }
    }
}
