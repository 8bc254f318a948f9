/*
 * Common base for feature handlers that keep one kind of data in sync between cooperating
 * instances. Incoming network messages and slave update notices are queued as work items on a
 * per-handler worker queue. Processing is passed to the current FeatureHandlerState, and states
 * replace each other through SwitchState. State stays null until time synchronization starts, at
 * which point a slave state is created. The handler also owns an outgoing message queue, read from
 * its head, plus per-type history entries and master bookkeeping, all of which Shutdown resets.
 * Subclasses supply CreateSynchronizationModel to snapshot their data and
 * ProcessSynchronizationModel to apply a received snapshot.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;
using log4net;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;

namespace Sympholight.Core.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    internal abstract class FeatureHandler : IDisposable
    {
        #region OutgoingSynchronizationMessages
        /// <summary>
        /// Backing field for State. Dispose and IsMaster read it directly, which bypasses the
        /// StateChanged event raised by the property setter.
        /// </summary>
        private FeatureHandlerState _featureHandlerState;

        #endregion

        public abstract void OnStaticWorkflowScheduleModelSlaveListChanged(
            ListChangedEventArgs<Guid> eventArgs);

        internal readonly FeatureHandlerType FeatureType;

        private bool _disposed = false;

        private WorkerQueue _workerQueue;

        #region PropertyProvider + Events

        private readonly CooperationManager _cooperationManager;

        protected FeatureHandler(CooperationManager cooperationManager, FeatureHandlerType featureHandlerType)
        {
            // The worker queue is named after the handler type and is started only at the end,
            // once every field is set.
            _workerQueue = new WorkerQueue(featureHandlerType.ToString());
            _featureHandlerHistory = new Dictionary<Type, FeatureHandlerHistory>();
            _cooperationManager = cooperationManager;
            MasterId = Guid.Empty;
            FeatureType = featureHandlerType;
            // The CooperationManager property returns _cooperationManager, so that field must be
            // assigned before this subscription.
            CooperationManager.TimeSynchronization.SynchronizationStateChanged += NodeStateChanged;
            DataTransactionNumberProvider = new DataTransactionNumberProvider(featureHandlerType.GetHashCode());
            this._workerQueue.StartWorker();
        }

        private readonly LinkedList<OutgoingSynchronizationMessage>
            _outgoingSynchronizationMessages =
                new LinkedList<OutgoingSynchronizationMessage>();

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated calls do nothing. Unhooking the event stops the
            // time synchronization source from calling into this handler, or holding a reference
            // to it, after disposal.
            if (!_disposed)
            {
                if (disposing)
                {
                    _workerQueue.StopWorker();
                    _workerQueue.Dispose();
                    _workerQueue = null;
                    _featureHandlerState?.Dispose();
                    CooperationManager.TimeSynchronization.SynchronizationStateChanged -= NodeStateChanged;
                    _outgoingSynchronizationMessages.Clear();
                }

                _disposed = true;
            }
        }

        public FeatureHandlerState State
        {
            get => _featureHandlerState;
            private set
            {
                // Every assignment raises StateChanged with the new value, including the null that
                // Shutdown assigns.
                _featureHandlerState = value;
                StateChanged?.Invoke(this, new FeatureHandlerStateChangedEventArgs(_featureHandlerState));
            }
        }

        internal Type StateType => State?.GetType();

        internal CooperationManager CooperationManager => _cooperationManager;

        internal uint Revision { get; set; }

        internal Guid MasterId { get; set; }

        internal LiveENet2InterfaceSympholight MasterInterface { get; set; }

        internal DataTransactionNumberProvider DataTransactionNumberProvider { get; }

        public event EventHandler<FeatureHandlerStateChangedEventArgs> StateChanged;

        #endregion
        private readonly Dictionary<Type, FeatureHandlerHistory> _featureHandlerHistory;
        public void AddItemToWorkerQueue(LiveENet2InterfaceSympholight live,
            IENet2Message remoteMessage)
        {
            _workerQueue.AddWorkItem(
                new ProcessIncomingESNetMessageWorkItem(this,
                    live, remoteMessage));
        }

        /// <summary>
        /// Defers a slave handler update to the worker queue, in the same way as incoming network
        /// messages.
        /// </summary>
        public void AddItemToWorkerQueue(ulong isr)
        {
            _workerQueue.AddWorkItem(
                new IncomingSlaveHandlerUpdateMessageWorkItem(
                    this, isr));
        }


        public void NotifySlaveHandler(ulong isr)
        {
            // Unlike the other forwarding methods, this one does not check State for null, so call
            // it only once a state exists.
            State.NotifySlaveHandler(isr);
        }

        public void Shutdown()
        {
            // The worker is stopped around the reset and restarted afterwards, so the handler can
            // be used again. State returns to null, and the next time synchronization event
            // creates a new slave state.
            _workerQueue.StopWorker();

            MasterId = Guid.Empty;
            MasterInterface = null;
            _outgoingSynchronizationMessages.Clear();
            State?.Dispose();
            State = null;
            Revision = 0;
            foreach (var featureHandlerHistory in _featureHandlerHistory.Values)
            {
                featureHandlerHistory.Clear();
            }

            _workerQueue.StartWorker();
        }

        public abstract PersistentSynchronizationModel CreateSynchronizationModel();

        public abstract bool
            ProcessSynchronizationModel(PersistentSynchronizationModel model);


        internal void InsertHistoryEntry(Type type, FeatureHandlerHistory featureHandlerHistory)
        {
            // The first entry registered for a type wins; later inserts for the same type are
            // ignored.
            if (!_featureHandlerHistory.ContainsKey(type))
            {
                _featureHandlerHistory.Add(type, featureHandlerHistory);
            }
        }

        internal bool RequestHistoryEntry(Type type, out FeatureHandlerHistory featureHandlerHistory)
        {
            if (_featureHandlerHistory.TryGetValue(type, out featureHandlerHistory))
            {
                return true;
            }

            return false;
        }

        internal void DelayedFeatureMessageSent(LiveENet2InterfaceSympholight liveDevice,
            IENet2Message msg, int delay)
        {
            // Sends msg after delay milliseconds without blocking the caller. The sleep runs on a
            // BackgroundWorker thread and the send happens in RunWorkerCompleted. Nothing is sent
            // if the live device is null or its Device is not a GenericSympholightDevice.
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.RunWorkerCompleted += (o, args) =>
            {
                (liveDevice?.Device as GenericSympholightDevice)?.SendMessage(msg, null);
            };
            worker.DoWork += (o, args) => { System.Threading.Thread.Sleep(delay); };
            worker.RunWorkerAsync();
        }

        internal void ProcessLiveInterfaceDataReceived(LiveENet2InterfaceSympholight live,
            IENet2Message remoteMessage)
        {
            State?.ProcessLiveInterfaceDataReceived(live, remoteMessage);
        }

        internal void AppendMessageToQueue(OutgoingSynchronizationMessage outgoingSynchronizationMessage)
        {
            // Puts the message at the head, so it is the next one popped, ahead of everything
            // already queued.
            _outgoingSynchronizationMessages.AddFirst(outgoingSynchronizationMessage);
        }

        internal void AddMessageToQueue(OutgoingSynchronizationMessage outgoingSynchronizationMessage)
        {
            // Messages normally go to the tail. If the new message allows optimization and its
            // hash code equals the tail message's, the tail is replaced, so the queue keeps one
            // pending message instead of two. On an empty queue, AddFirst gives the same result as
            // AddLast.
            if (IsQueueEmpty())
            {
                _outgoingSynchronizationMessages.AddFirst(outgoingSynchronizationMessage);
            }
            else if (outgoingSynchronizationMessage.SupportOptimization &&
                     _outgoingSynchronizationMessages.Last.Value.GetHashCode() ==
                     outgoingSynchronizationMessage.GetHashCode())
            {
                _outgoingSynchronizationMessages.RemoveLast();
                _outgoingSynchronizationMessages.AddLast(
                    outgoingSynchronizationMessage);
            }
            else
            {
                _outgoingSynchronizationMessages.AddLast(
                    outgoingSynchronizationMessage);
            }
        }

        internal void PrependMessagesToQueue(List<OutgoingSynchronizationMessage> messagesToTransmit)
        {
            // Each message goes through AddMessageToQueue, so the messages reach the tail in list
            // order, with the same tail replacement.
            foreach (var outgoingSynchronizationMessage in messagesToTransmit)
            {
                AddMessageToQueue(outgoingSynchronizationMessage);
            }
        }

        internal OutgoingSynchronizationMessage PopMessageFromhead()
        {
            // First?.Value gives null on an empty queue, but LinkedList.RemoveFirst then throws
            // InvalidOperationException, so check IsQueueEmpty before calling.
            var element = _outgoingSynchronizationMessages.First?.Value;
            _outgoingSynchronizationMessages.RemoveFirst();
            return element;
        }

        internal OutgoingSynchronizationMessage RequestFromHeadWithoutPop()
        {
            return _outgoingSynchronizationMessages.First?.Value;
        }

        internal bool IsQueueEmpty()
        {
            return _outgoingSynchronizationMessages.Count == 0;
        }

        internal bool IsMaster()
        {
            // The handler counts as master only in the master state, and only while that state is
            // running or outgoing messages are still queued.
            return _featureHandlerState is FeatureHandlerMasterState state && (state.IsRunning ||
                                                                               !IsQueueEmpty());
        }

        private void NodeStateChanged(object sender,
            EventArgs eventArgs)
        {
            // Only the first synchronization start after construction or Shutdown creates a state;
            // later events leave an existing state in place.
            if (CooperationManager.TimeSynchronization.IsSynchronizationStarted &&
                State == null)
            {
                State =
                    new FeatureHandlerSlaveState(this);
            }
        }

        #region FeatureHandlerStates

        /// <summary>
        /// Base for the handler's behaviour states. Each state implements incoming message
        /// processing, master message processing, slave-list updates and the elapsed callbacks.
        /// </summary>
        internal abstract class FeatureHandlerState : IDisposable
        {
            internal readonly FeatureHandler Handler;

            public abstract void Dispose();

            public abstract void
                NotifySlaveHandler(ulong timeOffset);

            public abstract void
                ProcessLiveInterfaceDataReceived(LiveENet2InterfaceSympholight live, IENet2Message remoteMessage);

            public abstract void
                ProcessMasterMessages(SortedList<ulong, OutgoingSynchronizationMessage> masterMessages);

            public abstract void
                OnStaticWorkflowScheduleModelSlaveListChanged(ListChangedEventArgs<Guid> eventArgs);

            public abstract void
                OnUpdateTimingElapsed();

            public abstract void OnResendElapsed();
            public abstract void OnDelayedFeatureMessageElapsed();

            public abstract void OnMasterTerminationTimerElapsed();

            protected FeatureHandlerState(FeatureHandler handler)
            {
                Handler = handler;
            }

            public static readonly ILog Log =
                LogManager.GetLogger(typeof(FeatureHandlerState));

            protected void SwitchState(FeatureHandler handler,
                FeatureHandlerState state)
            {
                // The outgoing state is disposed before the new one is installed, and the property
                // setter then raises StateChanged. handler.State must not be null here.
                handler.State.Dispose();
                handler.State = state;
            }
        }

        #endregion
    }
}
