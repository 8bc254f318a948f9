using System;
using System.Collections.Generic;
using Sympholight.Core;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Rdm.Model;

namespace SympholightCore.Workflow.Blocks.Rdm.Engine
{
    /// <summary>
    /// Serves the RDM observer blocks of the running workflows: they observe the fixtures of a
    /// layout group through the system model (which DMX port a fixture is patched to) and the RDM
    /// run-time model (what was discovered there). The blocks observing the same layout group share
    /// one group manager; it is disposed when the last of them lets it go, or with this manager
    /// when the core stops.
    /// </summary>
    internal sealed class RdmObserverBlockUpdaterManager : IDisposable
    {
        private readonly Dictionary<LayoutGroup, KeyValuePair<RdmLayoutGroupManager, int>> _groupManagers = new Dictionary<LayoutGroup, KeyValuePair<RdmLayoutGroupManager, int>>();

        public RdmObserverBlockUpdaterManager(ISystemModel systemModel, RdmModelManager rdmModelManager)
        {
            SystemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            RdmModelManager = rdmModelManager ?? throw new ArgumentNullException(nameof(rdmModelManager));
        }

        public ISystemModel SystemModel { get; }

        public RdmModelManager RdmModelManager { get; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Hands out the manager of <paramref name="layoutGroup"/>'s fixtures, made on first use;
        /// null for no group or after Dispose.
        /// </summary>
        public void InitializeInteractiveCollection(LayoutGroup layoutGroup, out RdmLayoutGroupManager groupManager)
        {
            groupManager = null;
            if (layoutGroup == null)
                return;

            lock (_groupManagers)
            {
                if (IsDisposed)
                    return;

                if (_groupManagers.TryGetValue(layoutGroup, out var entry))
                {
                    groupManager = entry.Key;
                    _groupManagers[layoutGroup] = new KeyValuePair<RdmLayoutGroupManager, int>(entry.Key, entry.Value + 1);
                    return;
                }

                groupManager = new RdmLayoutGroupManager(layoutGroup, SystemModel, RdmModelManager);
                _groupManagers[layoutGroup] = new KeyValuePair<RdmLayoutGroupManager, int>(groupManager, 1);
            }
        }

        /// <summary>
        /// Gives a group manager back (and clears the caller's reference); the last one to give it
        /// back disposes it.
        /// </summary>
        public void DisposeInteractiveCollection(ref RdmLayoutGroupManager groupManager)
        {
            if (groupManager == null)
                return;

            var manager = groupManager;
            groupManager = null;
            lock (_groupManagers)
            {
                if (!_groupManagers.TryGetValue(manager.CurrentGroup, out var entry) || !ReferenceEquals(entry.Key, manager))
                    return;

                if (entry.Value > 1)
                {
                    _groupManagers[manager.CurrentGroup] = new KeyValuePair<RdmLayoutGroupManager, int>(manager, entry.Value - 1);
                    return;
                }

                _groupManagers.Remove(manager.CurrentGroup);
            }

            manager.Dispose();
        }

        public void Dispose()
        {
            RdmLayoutGroupManager[] managers;
            lock (_groupManagers)
            {
                IsDisposed = true;
                managers = new RdmLayoutGroupManager[_groupManagers.Count];
                var i = 0;
                foreach (var entry in _groupManagers.Values)
                    managers[i++] = entry.Key;
                _groupManagers.Clear();
            }

            foreach (var manager in managers)
                manager.Dispose();
        }
    }
}
