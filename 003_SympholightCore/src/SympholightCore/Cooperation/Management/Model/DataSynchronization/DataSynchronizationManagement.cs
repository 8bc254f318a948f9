using System;
using System.Collections.Generic;
using Autofac;
using Torverex.Contracts;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using log4net;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using System.Linq;
using Torverex.Contracts.Internal.Engine;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// This class handles the data synchronization
    /// </summary>
    internal sealed class DataSynchronizationManagement : InternalDataSynchronizationManagement, IDisposable
    {
        private readonly Dictionary<FeatureHandlerType, DataSyncStore> _dataStores;
        private bool _isDisposed;
        private readonly SynchronizationModelManager _manager;
        private readonly CooperationManager _cooperationManager;
        /// <summary>
        /// Logger for this class from the CooperationLogger repository.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger("CooperationLogger", "Fast Synchronization");

        /// <summary>
        /// Constructor
        /// </summary>
        internal DataSynchronizationManagement(CooperationManager manager)
        {
            _cooperationManager = manager;
            _manager = new SynchronizationModelManager();
            _dataStores = new Dictionary<FeatureHandlerType, DataSyncStore>();
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// implementation of Dispose pattern
        /// </summary>
        /// <param name="isDisposing"></param>
        private void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // Each store is disposed and then the map is cleared, so later lookups return
                    // null and find no disposed store.
                    foreach (var item in _dataStores)
                    {
                        item.Value.Dispose();
                    }
                    _dataStores.Clear();
                }

                _isDisposed = true;
            }
        }

        /// <summary>
        /// Model Manager
        /// </summary>
        internal SynchronizationModelManager ModelManager
        {
            get { return _manager; }
        }

        /// <summary>
        /// Access to cooperation manager
        /// </summary>
        internal CooperationManager CooperationManager
        {
            get { return _cooperationManager; }
        }

        /// <summary>
        /// Event notfies if a new store was added.
        /// </summary>
        internal event EventHandler<Torverex.Base.Utils.ValueChangedEventArgs<DataSyncStore>> StoreCreated;

        /// <summary>
        /// #->Client Methods
        /// Messages are received from the show code
        /// </summary>
        public void OnMessageReceived(LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            var cooperationMessage = message as ENetSympholightCooperation;
            if (cooperationMessage != null)
            {
                GetStoreByModelType((FeatureHandlerType)cooperationMessage.FeatureHandlerType)?.DoTaskSentMessage(sender, message);
            }
        }

        /// <summary>
        /// #->Client Methods
        /// CooperationInstances are added or removed.
        /// </summary>
        public void CooperationInstancesChanged(object sender, Torverex.Contracts.Internal.EventArgs.ListChangedEventArgs<ManagedCooperationDevice> e)
        {
        }

        /// <summary>
        /// Method notifies all stores if some instances have changed affinity.
        /// </summary>
        /// <param name="e"></param>
        public void SyncAffinityChanged(Torverex.Contracts.Internal.EventArgs.ListChangedEventArgs<Guid> e)
        {
            // Affinity changes are dropped while cooperation is disabled; stores are not updated
            // later when it is enabled.
            if (this.CooperationManager.IsCooperationEnabled)
            {
                foreach (var dataSyncStore in _dataStores.Values)
                {
                    dataSyncStore.OnCooperationAffinityChanged(e);
                }
            }
        }

        /// <summary>
        /// Resets the stores
        /// </summary>
        public void Reset()
        {
            foreach (var store in _dataStores.Values)
            {
                store.Reset();
            }
        }

        /// <summary>
        /// Method that is used to register a store
        /// </summary>
        /// <param name="store"></param>
        internal void RegisterStore(DataSyncStore store)
        {
            // One store per feature type; registering a second store for the same type is ignored
            // and raises no StoreCreated.
            if (!_dataStores.ContainsKey(store.ModelType))
            {
                _dataStores.Add(store.ModelType, store);
                // Old value is null because the store is new.
                StoreCreated?.Invoke(this, new Torverex.Base.Utils.ValueChangedEventArgs<DataSyncStore>(null, store));
            }
        }

        /// <summary>
        /// Method that is used to check if a store exists and if so if it is of Type TQueue -> returns true if so and false otherwise
        /// </summary>
        /// <typeparam name="TQueue"></typeparam>
        /// <param name="type"></param>
        /// <param name="queueStoreExist"></param>
        /// <returns></returns>
        internal bool DoesStoreExist<TQueue>(FeatureHandlerType type, out bool queueStoreExist)
        {
            DataSyncStore store;
            bool storeExist;
            if (this._dataStores.TryGetValue(type, out store))
            {
                // Exact type match only: a store whose type derives from TQueue gives false.
                queueStoreExist = store.GetType() == typeof (TQueue);
                storeExist = true;
            }
            else
            {
                queueStoreExist = false;
                storeExist = false;
            }
            // Example: a store of another type registered under this key returns true with
            // queueStoreExist false.
            return storeExist;
        }

        /// <summary>
        /// Method to gather a store by FeatureHandlerType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal DataSyncStore GetStoreByModelType(FeatureHandlerType type)
        {
            DataSyncStore store;
            if (_dataStores.TryGetValue(type, out store))
            {
                return store;
            }
            // Callers have to handle null for types that have no store.
            return null;
        }
    }
}
