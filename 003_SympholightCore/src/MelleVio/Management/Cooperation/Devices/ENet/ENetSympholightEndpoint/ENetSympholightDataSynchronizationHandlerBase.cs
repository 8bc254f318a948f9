using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.CooperativeRendering;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Management.Model.DataSynchronization;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// The data synchronization of one feature between the instances of a cooperation: one
    /// instance is master and publishes the changes as data sets that every instance applies at
    /// the same agreed time; the others push their changes to it. What the handler does is its
    /// current role (election, master, slave, recovery). The handler is the feature's store of the
    /// data synchronization management, which hands it the messages of its feature type.
    /// </summary>
    internal abstract class ENetSympholightDataSynchronizationHandlerBase : DataSyncStore
    {
        private readonly Queue<QueuedSynchronizationCommand> masterCommands = new Queue<QueuedSynchronizationCommand>();
        private readonly Dictionary<Type, PersistentSynchronizationCommandHandler> features = new Dictionary<Type, PersistentSynchronizationCommandHandler>();

        /// <summary>
        /// Taken around everything a role does, whether a message, a timer or the scheduler
        /// started it.
        /// </summary>
        internal readonly object SyncRoot = new object();

        protected ENetSympholightDataSynchronizationHandlerBase(CooperationManager cooperationManager, FeatureHandlerType featureHandlerType)
            : base(featureHandlerType)
        {
            CooperationManager = cooperationManager;
            HandlerType = featureHandlerType;
            DataTransactionNumberProvider = new TransactionNumberGenerator(featureHandlerType.GetHashCode() ^ cooperationManager.InstanceUid.GetHashCode());
        }

        internal CooperationManager CooperationManager { get; }

        internal FeatureHandlerType HandlerType { get; }

        /// <summary>
        /// Counts the data sets applied; master and slaves hold the same revision.
        /// </summary>
        internal uint Revision { get; set; }

        internal Guid MasterId { get; set; }

        internal LiveENet2InterfaceSympholight MasterInterface { get; set; }

        internal TransactionNumberGenerator DataTransactionNumberProvider { get; }

        internal Role CurrentRole { get; private set; }

        /// <summary>
        /// Applies a whole model of this feature (taken over from the master on recovery).
        /// </summary>
        public abstract bool ApplyModel(PersistentSynchronizationModel model);

        /// <summary>
        /// The whole model of this feature as it is now.
        /// </summary>
        public abstract PersistentSynchronizationModel CreateModel();

        public abstract void PeerChanged(ListChangedEventArgs<Guid> args);

        /// <summary>
        /// Starts the synchronization: the instances elect the master.
        /// </summary>
        internal void Start()
        {
            lock (SyncRoot)
            {
                if (CurrentRole == null)
                {
                    SetRole(new ENetSympholightDataSynchronizationHandlerElection(this));
                }
            }
        }

        /// <summary>
        /// A change of this instance: the master publishes it, a slave pushes it to the master.
        /// </summary>
        internal void PublishChange(PersistentSynchronizationCommand command)
        {
            lock (SyncRoot)
            {
                var commands = new SortedList<ulong, QueuedSynchronizationCommand> { { command.Timestamp, new QueuedSynchronizationCommand(command) } };
                if (CurrentRole != null)
                    CurrentRole.DataSetReceived(commands);
                else
                    AddSynchronizationCommands(commands.Values.ToList());
            }
        }

        internal void RegisterFeature(PersistentSynchronizationCommandHandler feature)
        {
            features[feature.SupportedCommandType()] = feature;
        }

        internal bool TryGetDataSynchronizationFeature(Type commandType, out PersistentSynchronizationCommandHandler feature)
        {
            return features.TryGetValue(commandType, out feature);
        }

        /// <summary>
        /// Applies the commands of a data set through the features registered for them.
        /// </summary>
        internal void ApplyCommands(PersistentSynchronizationModel model)
        {
            foreach (var command in model.Commands)
            {
                if (TryGetDataSynchronizationFeature(command.GetType(), out var feature) && feature.ParseCommand(command))
                {
                    feature.ApplyCommand();
                }
            }
        }

        internal byte[] Serialize(PersistentSynchronizationModel model)
        {
            using (var stream = new MemoryStream())
            {
                CooperationManager.DataSynchronization.ModelManager.ToXml(model, stream);
                return stream.ToArray();
            }
        }

        internal PersistentSynchronizationModel Deserialize(byte[] data)
        {
            return CooperationManager.DataSynchronization.ModelManager.FromXml(new MemoryStream(data));
        }

        #region Commands waiting for the master

        internal void AddSynchronizationCommands(List<QueuedSynchronizationCommand> commands)
        {
            lock (masterCommands)
            {
                foreach (var command in commands)
                    masterCommands.Enqueue(command);
            }
        }

        /// <summary>
        /// Puts changes that were taken but not applied back before the ones still waiting, so
        /// that the order of the changes stays.
        /// </summary>
        internal void RequeueSynchronizationCommands(List<QueuedSynchronizationCommand> commands)
        {
            lock (masterCommands)
            {
                var waiting = masterCommands.ToList();
                masterCommands.Clear();
                foreach (var command in commands.Concat(waiting))
                    masterCommands.Enqueue(command);
            }
        }

        internal bool MasterCommandsEmpty()
        {
            lock (masterCommands)
            {
                return masterCommands.Count == 0;
            }
        }

        internal void MasterCommandsEnqueue(QueuedSynchronizationCommand command)
        {
            lock (masterCommands)
            {
                masterCommands.Enqueue(command);
            }
        }

        internal QueuedSynchronizationCommand MasterCommandsDequeue()
        {
            lock (masterCommands)
            {
                return masterCommands.Count > 0 ? masterCommands.Dequeue() : null;
            }
        }

        #endregion

        #region Partners

        /// <summary>
        /// The live interfaces of the current cooperation partners that are reachable.
        /// </summary>
        internal List<KeyValuePair<Guid, LiveENet2InterfaceSympholight>> GetPartners()
        {
            return CooperationManager.CooperationManagement.CooperationPartnerIds
                .Select(id => new KeyValuePair<Guid, LiveENet2InterfaceSympholight>(id, CooperationManager.InstancesManager?.GetLiveDevice(id)))
                .Where(p => p.Value != null).ToList();
        }

        internal static void Send(LiveENet2InterfaceSympholight receiver, IENet2Message message)
        {
            (receiver?.Device as Torverex.Devices.ENet.Management.RemoteENet2Device)?.SendMessage(message);
        }

        /// <summary>
        /// The priority of this instance for the feature (its affinity), 0 without one.
        /// </summary>
        internal uint LocalPriority
        {
            get
            {
                var device = CooperationManager.ManagedCooperationDevice?.CooperationDevice;
                return device != null && device.Affinities.TryGetValue(HandlerType.ToString(), out var affinity) ? affinity.Priority : 0u;
            }
        }

        internal int LocalPerformanceIndicator => (int) (CooperationManager.ENetManager?.GetLocalPerformanceIndex() ?? 0u);

        /// <summary>
        /// True when this instance wins the mastership against a declaration: the newer data (a
        /// higher revision), then a higher priority, then a higher performance, then the higher
        /// hash of the instance id.
        /// </summary>
        internal bool WinsAgainst(ENetSympholightDeclareMaster declaration)
        {
            if (declaration.Revision != Revision)
                return declaration.Revision < Revision;
            if (declaration.Priority != LocalPriority)
                return declaration.Priority < LocalPriority;
            if (declaration.PerformanceIndicator != LocalPerformanceIndicator)
                return declaration.PerformanceIndicator < LocalPerformanceIndicator;
            return declaration.SenderInstanceId.GetHashCode() < CooperationManager.InstanceUid.GetHashCode();
        }

        #endregion

        #region DataSyncStore

        internal override bool IsSynchronizationPending()
        {
            return !MasterCommandsEmpty();
        }

        internal override void OnCooperationAffinityChanged(ListChangedEventArgs<Guid> e)
        {
            lock (SyncRoot)
            {
                PeerChanged(e);
            }
        }

        /// <summary>
        /// The show changed (cooperation manager reset): the synchronization starts over.
        /// </summary>
        internal override void Reset()
        {
            lock (SyncRoot)
            {
                CurrentRole?.Dispose();
                CurrentRole = null;
                Revision = 0;
                MasterId = Guid.Empty;
                MasterInterface = null;
                lock (masterCommands)
                {
                    masterCommands.Clear();
                }

                // a new show: the instances elect the master of its data again
                SetRole(new ENetSympholightDataSynchronizationHandlerElection(this));
            }
        }

        /// <summary>
        /// The agreed apply time has come (the cooperation module's scheduler).
        /// </summary>
        internal override void DoTaskReceivedMessage(ulong sessionChance)
        {
            lock (SyncRoot)
            {
                try
                {
                    CurrentRole?.StateChanged(sessionChance);
                }
                catch (Exception e)
                {
                    // the scheduler's thread must not end on a data set that cannot be applied
                    LogManager.GetLogger("CooperationLogger", "Data Synchronization").Error("Applying the data set failed.", e);
                }
            }
        }

        /// <summary>
        /// A message of this feature from another instance.
        /// </summary>
        internal override void DoTaskSentMessage(LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            lock (SyncRoot)
            {
                try
                {
                    CurrentRole?.DataAvailable(sender, message);
                }
                catch (Exception e) when (e is InvalidOperationException || e is NotSupportedException)
                {
                    // a message this role does not take (another feature's or another role's)
                    LogManager.GetLogger("CooperationLogger", "Data Synchronization").Warn(e.Message);
                }
            }
        }

        public override void Dispose()
        {
            lock (SyncRoot)
            {
                CurrentRole?.Dispose();
                CurrentRole = null;
            }
        }

        #endregion

        private void SetRole(Role role)
        {
            CurrentRole?.Dispose();
            CurrentRole = role;
            role.Activate();
        }

        /// <summary>
        /// What the handler does in one of its roles.
        /// </summary>
        internal abstract class Role : IDisposable
        {
            protected static readonly ILog Log = LogManager.GetLogger("CooperationLogger", "Data Synchronization");

            protected Role(ENetSympholightDataSynchronizationHandlerBase handler)
            {
                Handler = handler;
            }

            internal ENetSympholightDataSynchronizationHandlerBase Handler { get; }

            public abstract void Dispose();

            /// <summary>
            /// The agreed apply time of the pending data set has come.
            /// </summary>
            public abstract void StateChanged(ulong ticksPosition);

            public abstract void DataAvailable(LiveENet2InterfaceSympholight receivedOn, IENet2Message message);

            /// <summary>
            /// Changes of this instance to be synchronized.
            /// </summary>
            public abstract void DataSetReceived(SortedList<ulong, QueuedSynchronizationCommand> persistentSynchronizationCommand);

            public abstract void PeerChanged(ListChangedEventArgs<Guid> args);

            public abstract void RecoverDataSet();

            public abstract void LetMasterElect();

            public abstract void Activate();

            public abstract void Deactivate();

            /// <summary>
            /// Hands the handler over to the next role; the old one is deactivated and disposed
            /// first, the new one activated after it is the handler's role.
            /// </summary>
            protected void SwitchRole(ENetSympholightDataSynchronizationHandlerBase handler, Role role)
            {
                if (handler.CurrentRole == this)
                    Deactivate();
                handler.SetRole(role);
            }
        }
    }
}
