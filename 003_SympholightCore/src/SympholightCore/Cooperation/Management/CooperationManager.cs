using System;
using log4net;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using Autofac;
using Autofac.Core;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Protocol;
using Torverex.OldRenderEngine.Engine.Core;
using SympholightCore.Cooperation.DataSynchronization;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.Management.Model.DataSynchronization;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts;
using Torverex.Contracts.Internal;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// This class handles cooperation for device syncronization
    /// </summary>
    public class CooperationManager : IDisposable
    {
        /// <summary>
        /// Dictionary which contains all message in a specific type which needs to be handled
        /// </summary>
        private readonly Dictionary<Type, List<CooperationTask>> _messageToHandle;

        /// <summary>
        /// List which contains all Featurehandler which has to handle events
        /// </summary>
        private readonly List<FeatureHandlerType> _featuresToHandle;

        /// <summary>
        /// List which contains all Featurehandler which has to handle events (readonly version)
        /// </summary>
        internal readonly ReadOnlyCollection<FeatureHandlerType> FeaturesToHandle;

        /// <summary>
        /// Version counter of the CooperationManager (wrap around is allowed, in most cases overflows are prohibited)
        /// </summary>
        private volatile ushort _cooperationManagerVersion;

        /// <summary>
        /// Flag if Dispose has been called, check for multiple disposes
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        ///  Flag if the CooperatonManager has been initialized
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Instance of the sympholight system configuration
        /// </summary>
        private ISympholightConfigurationInternal _configuration;

        /// <summary>
        /// Instance of the show file manager
        /// </summary>
        private ShowFileManager _showFileManager;

        /// <summary>
        /// The cooperation model containing virtual states like time offset and buffering delay
        /// </summary>
        private readonly CooperationModel _cooperationModel;

        /// <summary>
        /// The devices manager containing knowledge about physical devices
        /// </summary>
        private DevicesManager _devicesManager;

        /// <summary>
        /// The instances manager containing knowledge about other sympholights
        /// </summary>
        private InstancesManager _instancesManager;

        /// <summary>
        /// The uid for the whole physical instance
        /// </summary>
        private readonly Guid _instanceUid;

        /// <summary>
        /// Is cooperation enabled
        /// </summary>
        private bool _isCooperationEnabled;

        /// <summary>
        /// The time synchronization
        /// </summary>
        internal TimeSynchronizationService TimeSynchronization { get; private set; }

        /// <summary>
        /// The data synchronization
        /// </summary>
        internal DataSynchronizationManagement DataSynchronization { get; private set; }

        /// <summary>
        /// The cooperation management (do not access the cooperation management without the
        /// time and data synchronization, the CooperationModel will be set to default otherwise)
        /// </summary>
        internal virtual CooperationManagement CooperationManagement { get; private set; }

        /// <summary>
        /// Managed cooperation device (own instance)
        /// </summary>
        internal ManagedCooperationDevice ManagedCooperationDevice { get; set; }

        /// <summary>
        /// ENet manager
        /// </summary>
        internal ENetManager ENetManager { get; private set; }

        /// <summary>
        /// System model
        /// </summary>
        internal SystemModel SystemModel { get; private set; }

        /// <summary>
        /// The Engine Core
        /// </summary>
        internal EngineCore Core { get; private set; }

        /// <summary>
        /// The cooperation engine module
        /// </summary>
        internal CooperationModule CooperationEngineModule { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The underlying cooperation model</param>
        internal CooperationManager(CooperationModel model)
        {
            //Set up fields
            _cooperationModel = model;
            // Each message type maps to exactly one task list; RegisterCooperationTask keeps the
            // first list registered for a type and ignores later ones.
            _messageToHandle = new Dictionary<Type, List<CooperationTask>>();
            _featuresToHandle = new List<FeatureHandlerType>();
            // Read-only view over the same list, so features registered later are visible through
            // FeaturesToHandle without copying.
            FeaturesToHandle = new ReadOnlyCollection<FeatureHandlerType>(_featuresToHandle);
            // Read through the CooperationModel property, which only returns the field set on the
            // line above; this must stay after that assignment or the property reads null.
            _instanceUid = CooperationModel.InstanceUid;
            // ushort.MaxValue marks the unsynced state; Reset sets the same value, so one
            // increment with wrap-around gives 0 as the first real version.
            _cooperationManagerVersion = ushort.MaxValue;
        }

        /// <summary>
        /// Disposes this instance
        /// </summary>
        public void Dispose()
        {
            // Called with true so managed members are released; there is no finalizer, so the
            // false path is never taken here.
            Dispose(true);
        }

        /// <summary>
        /// Dispose method that conforms with the dispose pattern, inheritors should implement
        /// this method and take care of proper resource handling
        /// </summary>
        /// <param name="isDisposing">Specifies if the unmanaged resources should be freed</param>
        protected virtual void Dispose(bool isDisposing)
        {
            //Check if the method was called multiple times and return if true
            if (_isDisposed) return;

            //If called from the user wants to free resources then free all unmanaged and managed resources
            if (isDisposing)
            {
                // Handlers and sub-managers exist only after InjectDependencies, so disposing an
                // instance that never got its dependencies only sets the flag.
                if (_isInitialized)
                {
                    // Unsubscribing comes before disposing the sub-managers so no event reaches a
                    // disposed object while teardown runs.
                    InstancesManager.SympholightInstancesChanged -= OnSympholightInstancesChanged;
                    DevicesManager.InterfacesChanged -= OnDevicesChanged;
                    // CooperationManagement is dereferenced here without a null check, so the ?.
                    // on the dispose call below adds no protection for this line.
                    CooperationManagement.CooperationManagementChanged -= OnCooperationManagementChanged;
                    _configuration.ConfigurationChanged -= OnConfigurationChanged;
                    CooperationManagement?.Dispose();
                    TimeSynchronization?.Dispose();
                    DataSynchronization?.Dispose();
                }
            }

            //Set the flag so that we don't call this method again
            _isDisposed = true;
        }

        /// <summary>
        /// Access to the cooperation model
        /// </summary>
        public CooperationModel CooperationModel
        {
            get { return _cooperationModel; }
        }

        /// <summary>
        /// Access to devices manager
        /// </summary>
        public DevicesManager DevicesManager
        {
            get { return _devicesManager; }
            private set
            {
                _devicesManager = value;
            }
        }

        /// <summary>
        /// Access to the object handling the connection with the hardware
        /// </summary>
        public InstancesManager InstancesManager
        {
            get { return _instancesManager; }
            private set
            {
                _instancesManager = value;
            }
        }

        /// <summary>
        /// Returns the uid of the whole physical cooperation instance
        /// </summary>
        public Guid InstanceUid
        {
            get { return _instanceUid; }
        }

        /// <summary>
        /// Returns the current program state
        /// </summary>
        public bool IsCooperationEnabled
        {
            // Changed through OnConfigurationChanged when the configuration flag differs;
            // OnMessageReceived ignores all messages while this is false.
            get { return _isCooperationEnabled; }
            internal set { _isCooperationEnabled = value; }
        }

        /// <summary>
        /// Has this instance of sympholight data which has to be synchronized
        /// </summary>
        public bool NeedsSynchronization
        {
            // Throws if called before InjectDependencies, because CooperationManagement is still
            // null then.
            get { return CooperationManagement.GetAllCoopModels().Length > 0; }
        }
        /// <summary>
        /// Returns the number of microseconds since the last time the timer was reset
        /// </summary>
        internal long Micros => HighResolutionCounter.MicrosValue - Core.StartTime;

        /// <summary>
        /// The cooperation's common clock (the engine time, synchronized by the time master).
        /// </summary>
        internal long GlobalClockTime => Micros;

        /// <summary>
        /// Distance of this instance to the time master in hops, sent in the device info;
        /// ushort.MaxValue while no master is known, 0 when this instance is the master.
        /// </summary>
        internal ushort MasterClockDistance { get; set; } = ushort.MaxValue;

        /// <summary>
        /// Returns the current version of the cooperation manager
        /// </summary>
        internal ushort Version
        {
            get { return _cooperationManagerVersion; }
            set { _cooperationManagerVersion = value; }
        }

        /// <summary>
        /// Checks if the passed synchronization step is pending
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool IsSynchronizationPending(FeatureHandlerType type)
        {
            // GetStoreByModelType returns null for an unregistered feature type, so this throws
            // unless a store for the type was registered.
            return DataSynchronization.GetStoreByModelType(type).IsSynchronizationPending();
        }

        /// <summary>
        /// Resets the sympholight instances and returns them into the unsynced state
        /// </summary>
        public void Reset()
        {
            // Sets the version back to the same unsynced marker the constructor uses.
            Version = ushort.MaxValue;
            // Unlike the sub-managers below, the engine module is called without a null check, so
            // Reset needs InjectDependencies first.
            CooperationEngineModule.Deinitialize();
            CooperationManagement?.Reset();
            TimeSynchronization?.Restart();
            DataSynchronization?.Reset();
        }

        /// <summary>
        /// Must run once before any messages are handled; calling it again would replace the
        /// sub-managers and add a second subscription to every event.
        /// </summary>
        internal void InjectDependencies(EngineCore renderEngine, ENetManager enetManager, DevicesManager devicesManager, InstancesManager instancesManager, ShowFileManager showFileManager, CooperationModule coopModule, ISympholightConfigurationInternal sympholightConfiguration, SystemModel systemModel)
        {
            Core = renderEngine;
            ENetManager = enetManager;
            DevicesManager = devicesManager;
            InstancesManager = instancesManager;
            CooperationEngineModule = coopModule;
            SystemModel = systemModel;

            _configuration = sympholightConfiguration;
            _showFileManager = showFileManager;
            // The sub-managers get this instance, so all dependencies above are assigned before
            // they are built.
            CooperationManagement = new CooperationManagement(this);
            TimeSynchronization = new TimeSynchronizationService(this, _showFileManager);
            DataSynchronization = new DataSynchronizationManagement(this);
            // The messages the time synchronization handles (TimeSynchronizationService.ProcessMessage).
            var timeSynchronizationTasks = new List<CooperationTask> { CooperationTask.TimeSynchronization };
            // Device infos also reach the cooperation management, which asks new partners for the
            // instances they know.
            RegisterCooperationTask(typeof(ENetDeviceInfoSympholight), new List<CooperationTask> { CooperationTask.TimeSynchronization, CooperationTask.CooperationManagement });
            RegisterCooperationTask(typeof(ENetSympholightKnownInstancesRequest), new List<CooperationTask> { CooperationTask.CooperationManagement });
            RegisterCooperationTask(typeof(ENetSympholightKnownInstancesResponse), new List<CooperationTask> { CooperationTask.CooperationManagement });
            RegisterCooperationTask(typeof(ENetSympholightSyncRequest), timeSynchronizationTasks);
            RegisterCooperationTask(typeof(ENetSympholightSyncResponse), timeSynchronizationTasks);
            // The messages of the data synchronization go to the store of their feature.
            foreach (var type in new[] { typeof(ENetSympholightPushChange), typeof(ENetSympholightPushChangeResponse), typeof(ENetSympholightPublishDataSet), typeof(ENetSympholightPublishDataSetResponse),
                typeof(ENetSympholightSuggestTime), typeof(ENetSympholightSuggestTimeResponse), typeof(ENetSympholightApplyAccept), typeof(ENetSympholightDeclareMaster), typeof(ENetSympholightDeclareMasterResponse),
                typeof(ENetSympholightStartMaster), typeof(ENetSympholightIdentifyMasterRequest), typeof(ENetSympholightIdentifyMasterResponse), typeof(ENetSympholightUpdateRequest),
                typeof(ENetSympholightUpdateResponse), typeof(ENetSympholightUpdateComplete) })
                RegisterCooperationTask(type, new List<CooperationTask> { CooperationTask.DataSynchronization });

            // Subscriptions come after the sub-managers exist because the handlers forward
            // straight to them.
            InstancesManager.SympholightInstancesChanged += OnSympholightInstancesChanged;
            DevicesManager.InterfacesChanged += OnDevicesChanged;
            CooperationManagement.CooperationManagementChanged += OnCooperationManagementChanged;
            _configuration.ConfigurationChanged += OnConfigurationChanged;
            // The configured state at start; OnConfigurationChanged follows later changes.
            IsCooperationEnabled = _configuration.CooperationEnabled;

            // The runtime properties marked as synchronized are the feature the data
            // synchronization handles; its handler elects the master with the partners.
            RegisterFeatureHandler(FeatureHandlerType.RuntimeProperty);
            var runtimePropertyHandler = new DataSynchronization.Handler.RuntimePropertyDataSynchronizationHandler(this, FeatureHandlerType.RuntimeProperty, renderEngine.RuntimeContent);
            DataSynchronization.RegisterStore(runtimePropertyHandler);
            runtimePropertyHandler.Start();

            // Set last so that message handling and Dispose see initialization only once every
            // handler is attached.
            _isInitialized = true;
        }

        /// <summary>
        /// Registers a type with a list of tasks that should be handled
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tasks"></param>
        internal void RegisterCooperationTask(Type type, List<CooperationTask> tasks)
        {
            // A duplicate type registration is silently ignored; the first task list wins.
            if (!_messageToHandle.ContainsKey(type))
            {
                _messageToHandle.Add(type, tasks);
            }
        }

        /// <summary>
        /// Method that is used to to register featurehandler for cooperation
        /// </summary>
        /// <param name="type"></param>
        internal void RegisterFeatureHandler(FeatureHandlerType type)
        {
            // Keeps each feature type in the list at most once.
            if (!_featuresToHandle.Contains(type))
            {
                _featuresToHandle.Add(type);
            }
        }

        /// <summary>
        /// Method that is called when a sympholight receives an enet message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="receivedMessage"></param>
        internal void OnMessageReceived(LiveENet2InterfaceSympholight sender, IENet2Message receivedMessage)
        {
            //Only handle this event if cooperation is enabled
            if (!IsCooperationEnabled || !_isInitialized) return;

            //Check Device Info separatly (because of Mon/Living discovery - who are 2 different types)
            var infoMsg = receivedMessage as ENetDeviceInfoSympholight;
            // Device info is routed by its declared type and skips the show-element filter below,
            // so discovery works for senders that are not managed show devices.
            if (infoMsg != null)
            {
                //Handle Device Info like other messages
                OnMessageReceived(typeof(ENetDeviceInfoSympholight), receivedMessage, sender);
                return;
            }

            //Only handle device for generic shows
            var managedDeviceInfo = InstancesManager.GetManagedDevice(sender);
            // Messages from unknown senders or from devices that are not show elements are
            // dropped.
            if(managedDeviceInfo == null || !managedDeviceInfo.IsShowElement) return;

            //Handle all other messages
            OnMessageReceived(receivedMessage.GetType(), receivedMessage, sender);
        }

        /// <summary>
        /// Checks if senders show is active (same program, same save id)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="deviceInfo"></param>
        /// <returns></returns>
        internal bool IsCoopObjectWithCurrentShowSaveId(LiveENet2InterfaceSympholight sender, ENetDeviceInfoSympholight deviceInfo)
        {
            var managedDeviceInfo = InstancesManager.GetManagedDevice(sender);

            //Check if device is a cooperation instance AND is device is member of a show AND the senders active showid is the same as the local one
            if (managedDeviceInfo != null && managedDeviceInfo.IsShowElement && deviceInfo.ShowSessionId == _showFileManager.GetShowSessionId() && deviceInfo.ShowSaveId == _showFileManager.ShowSavedId)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get notified when added or removing an device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            switch (e.Action)
            {
                case ListAction.Add:
                    // New devices get a default affinity whatever their show-element state;
                    // updates below add one only for show elements.
                    CooperationModel.AddDefaultAffinityForDevices(e.NewItems);
                    break;
                case ListAction.Remove:
                    CooperationModel.RemoveAffinityForDevices(e.OldItems);
                    break;
                case ListAction.Update:
                    // An update can turn a device into a show element; a default affinity is added
                    // only when none is set yet, so existing affinities stay.
                    for (var i = 0; i < e.NewItems.Count; i++)
                    {
                        if (e.NewItems[i].IsShowElement && !CooperationModel.IsDeviceAffinitySet(e.NewItems[i].SystemDevice.ID))
                        {
                            CooperationModel.AddDefaultAffinityForDevices(new List<IManagedDevice>() { e.NewItems[i] });
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Captures Events from CooperationManagement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCooperationManagementChanged(object sender, ListChangedEventArgs<Guid> e)
        {
            // Forwarded as is; the data sync side ignores it while cooperation is disabled.
            DataSynchronization.SyncAffinityChanged(e);
        }

        /// <summary>
        /// Captures events from Cooperation model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSympholightInstancesChanged(object sender, ListChangedEventArgs<ManagedCooperationDevice> e)
        {
            // Every sub-manager is told about instance changes in this fixed order.
            CooperationManagement.CooperationInstancesChanged(this, e);
            TimeSynchronization.OnManagedDevicesChanged(this, e);
            DataSynchronization.CooperationInstancesChanged(this, e);
        }

        /// <summary>
        /// Captures events from config model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            var modelSender = sender as ISympholightConfigurationInternal;
            // Only configuration senders are read; other senders or an unchanged flag leave the
            // state as it is.
            if (modelSender != null && modelSender.CooperationEnabled != IsCooperationEnabled)
            {
                IsCooperationEnabled = modelSender.CooperationEnabled;
            }
        }

        /// <summary>
        /// Process a given enet message
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="receivedMessage"></param>
        /// <param name="sender"></param>
        private void OnMessageReceived(Type messageType, IENet2Message receivedMessage, LiveENet2InterfaceSympholight sender)
        {
            List<CooperationTask> tasks;
            // Message types with no registered tasks are dropped.
            if (!_messageToHandle.TryGetValue(messageType, out tasks)) return;
            if (!_isInitialized) return;

            // Tasks run synchronously on the calling thread in the order they were registered for
            // this message type.
            for (int i=0; i<tasks.Count; i++)
            {
                switch (tasks[i])
                {
                    case CooperationTask.TimeSynchronization:
                        {
                            TimeSynchronization.EnqueueMessage(sender, receivedMessage);
                            break;
                        }
                    case CooperationTask.DataSynchronization:
                        {
                            DataSynchronization.OnMessageReceived(sender, receivedMessage);
                            break;
                        }
                    case CooperationTask.CooperationManagement:
                        {
                            CooperationManagement.OnMessageReceived(sender, receivedMessage);
                            break;
                        }
                }
            }
        }
    }
}
