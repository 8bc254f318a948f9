using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.CooperativeRendering
{
    /// <summary>
    /// Master side of rendering synchronization. Declaration, update and identify messages are
    /// handled here whatever the behavior; only other messages go to the current behavior.
    /// </summary>
    internal class MasterMode : RenderingSynchronizationManager.ManagerMode
    {

        /// <summary>
        /// Serialized model snapshots keyed by revision, kept until every registered receiver has
        /// reported the update complete.
        /// </summary>
        private readonly Dictionary<int, ReplicaPacketBuffer> replicaBuffers;
        /// <summary>
        /// One entry per requesting device, keyed by the interface identifier; a new request from
        /// the same device replaces the older one.
        /// </summary>
        private readonly Dictionary<Guid, PendingReplicaUpdate> pendingUpdates;
        protected MasterBehavior behavior;
        private bool disposed;
        private HandoverInstance instanceWaitingForHandover;

        internal MasterMode(RenderingSynchronizationManager other) : base(other)
        {
            pendingUpdates = new Dictionary<Guid, PendingReplicaUpdate>();
            replicaBuffers = new Dictionary<int, ReplicaPacketBuffer>();
            // Every master mode starts idle; it becomes active only once outdated events are
            // enqueued.
            behavior = new IdleMasterBehavior(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this object and optionally releases the managed resources.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this object and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">Determines whether to release the managed resources or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    behavior.Dispose();
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Returns whether the host is in rendering master mode.
        /// </summary>
        public bool IsMaster => behavior is ActiveMasterBehavior;

        internal HandoverInstance InstanceWaitingForHandover { get => instanceWaitingForHandover; set => instanceWaitingForHandover = value; }

        /// <summary>
        /// Indicates that a cooperation processing cycle is completed.
        /// </summary>
        /// <param name="nextExecuteTimeMs">The time when the next processing cycle will be started.</param>
        public override void PostScheduleCycle(ulong nextExecuteTimeMs)
        {
            // Only the active behavior processes local events, because the idle behavior throws
            // when asked.
            if (behavior is ActiveMasterBehavior)
            {
                behavior.ProcessLocalCooperationEvents();
            }
        }

        /// <summary>
        /// Notifies a message from a cooperation-capable device in the device association.
        /// </summary>
        /// <param name="interface">The device that sent the notification.</param>
        /// <param name="message">The message that was received.</param>
        public override void NotifyMessage(LiveENet2InterfaceSympholight @interface, IENet2Message message)
        {
            ENetSympholightCooperation coopMessage = message as ENetSympholightCooperation;
            // Messages for another feature handler type are rejected so that data from a different
            // cooperation is never applied to this model.
            if (coopMessage != null && coopMessage.FeatureHandlerType != (ushort)Manager.FeatureHandlerType)
            {
                throw new NotSupportedException(string.Format("RenderingData get notification about foreign cooperation feature (type {0}).", coopMessage.FeatureHandlerType, Manager.FeatureHandlerType));
            }

            ENetSympholightPushChange pushChangeMessage = message as ENetSympholightPushChange;
            if (pushChangeMessage != null)
            {
                NotifyENet2SympholightPushChange(@interface, pushChangeMessage);
                return;
            }

            ENetSympholightDeclareMaster declareMasterMessage = message as ENetSympholightDeclareMaster;
            if (declareMasterMessage != null)
            {
                NotifyENet2SympholightDeclareMaster(@interface, declareMasterMessage);
                return;
            }

            ENetSympholightUpdateRequest updateRequest = message as ENetSympholightUpdateRequest;
            if (updateRequest != null)
            {
                NotifyENet2SympholightUpdateRequest(@interface, updateRequest);
                return;
            }

            ENetSympholightUpdateComplete updateComplete = message as ENetSympholightUpdateComplete;
            if (updateComplete != null)
            {
                NotifyENet2SympholightUpdateComplete(updateComplete);
                return;
            }

            ENetSympholightIdentifyMasterRequest identifymaster = message as ENetSympholightIdentifyMasterRequest;
            if (identifymaster != null)
            {
                NotifyENet2SympholightIdentifyMasterRequest(@interface, identifymaster);
                return;
            }

            // Every message type not matched above goes to the behavior, which may throw on it.
            behavior.NotifyMessage(@interface, message);
        }

        /// <summary>
        /// Notifies an incoming local cooperation event.
        /// </summary>
        /// <param name="other">List of update events.</param>
        public override void NotifyPreEnqueueOutdatedCooperationEvents(SortedList<ulong, CooperationEvent> other)
        {
            if (behavior is ActiveMasterBehavior)
            {
                // While active, or while a handover is waiting, events are stored as pending
                // updates instead of starting a cycle.
                Manager.SetPendingUpdates(new List<CooperationEvent>(other.Values));
            }
            else
            {
                if (InstanceWaitingForHandover != null && InstanceWaitingForHandover.InstanceId != Guid.Empty)
                {
                    Manager.SetPendingUpdates(new List<CooperationEvent>(other.Values));
                    return;
                }
                // In the idle state with no handover waiting, this switches to the active behavior
                // and starts a cycle.
                behavior.EnqueueOutdatedCooperationEvent(other);
            }
        }

        /// <summary>
        /// Notifies that cooperation-capable devices have gone offline.
        /// </summary>
        /// <param name="e">The changed device guids.</param>
        public override void NotifyCooperationDevicesOffline(ListChangedEventArgs<Guid> e)
        {

        }

        /// <summary>
        /// Triggers the behavior of the mode.
        /// </summary>
        public override void OnActivate()
        {
            SetMode(Manager, new ActivatedMode(Manager));
        }

        /// <summary>
        /// Switches the synchronization to slave mode.
        /// </summary>
        public override void SetModeToSlave()
        {
            SetMode(Manager, new SlaveMode(Manager));
        }

        /// <summary>
        /// Enqueues an outdated cooperation event.
        /// </summary>
        public override void EnqueueOutdatedCooperationEvent()
        {
        }

        /// <summary>
        /// Deactivates the mode.
        /// </summary>
        public override void OnDeactivate()
        {
        }

        /// <summary>
        /// Forwards a push change message to the current behavior.
        /// </summary>
        /// <param name="interfaceSympholight">The sender device of the message.</param>
        /// <param name="message">The incoming message.</param>
        internal void ForwardPushChange(LiveENet2InterfaceSympholight interfaceSympholight, ENetSympholightPushChange message)
        {
            behavior.NotifyMessage(interfaceSympholight, message);
        }
        /// <summary>
        /// Enqueues a list of local cooperation events.
        /// </summary>
        /// <param name="updatingEvents">List of update events.</param>
        internal void EnqueueOutdatedCooperationEvent(SortedList<ulong, CooperationEvent> updatingEvents)
        {
            behavior.EnqueueOutdatedCooperationEvent(updatingEvents);
        }

        private void NotifyENet2SympholightIdentifyMasterRequest(LiveENet2InterfaceSympholight interfaceSympholight, ENetSympholightIdentifyMasterRequest identifyMaster)
        {
            // The reply echoes the sender id and transaction number so the requester can match it
            // to its request.
            ENetSympholightIdentifyMasterResponse sendMessage = ENet2MessageCreator.CreateENetSympholightIdentifyMasterResponse(Manager.CooperationManager.InstanceUid, identifyMaster.SenderInstanceId, identifyMaster.TransactionNumber, (ushort)Manager.FeatureHandlerType);
            (interfaceSympholight.Device as SympholightENetDevice)?.SendMessage(sendMessage, null);
        }

        /// <summary>
        /// Enqueues a push change message in the update queue.
        /// </summary>
        /// <param name="sender">The sender device of the message.</param>
        /// <param name="message">The incoming message.</param>
        private void NotifyENet2SympholightPushChange(LiveENet2InterfaceSympholight interfaceSympholight, ENetSympholightPushChange message)
        {
            // The data is checked against its checksum before anything is applied; on a mismatch
            // only an error reply is sent and no command is enqueued.
            int checksum = Crc32.Compute(message.Data);
            if (message.Checksum != checksum)
            {
                ENetSympholightPushChangeResponse errorResponse = ENet2MessageCreator.CreateENetSympholightPushChangeResponse(Manager.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error, PushChangeResponseErrorCode.DataChecksumError, (ushort)Manager.FeatureHandlerType);
                (interfaceSympholight.Device as SympholightENetDevice)?.SendMessage(errorResponse, null);
            }
            else
            {
                // Success is reported before the commands are deserialized and enqueued, so a
                // failure while deserializing happens after the sender was already told the push
                // succeeded.
                ENetSympholightPushChangeResponse successResponse = ENet2MessageCreator.CreateENetSympholightPushChangeResponse(Manager.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Success, PushChangeResponseErrorCode.None, (ushort)Manager.FeatureHandlerType);
                (interfaceSympholight.Device as SympholightENetDevice)?.SendMessage(successResponse, null);
                foreach (PersistentSynchronizationCommand com in Manager.CooperationManager.DataSynchronization.ModelManager.DeserializeEventChainFromStream(new MemoryStream(message.Data)).Commands)
                {
                    Manager.EnqueueLocalCooperationEvent(new CooperationEvent(com, false));
                }
                (behavior as IdleMasterBehavior)?.NotifyPostSynchronization(this);
            }
        }

        /// <summary>
        /// Processes a replica update request from a managed cooperation-capable device.
        /// </summary>
        /// <param name="sender">The sender device of the message.</param>
        /// <param name="message">The incoming message.</param>
        private void NotifyENet2SympholightUpdateRequest(LiveENet2InterfaceSympholight interfaceSympholight, ENetSympholightUpdateRequest message)
        {
            // A revision and packet id of -1 together mark a fresh replica request; any other
            // values continue a transfer that is already registered.
            if (message.PacketId == -1 && message.Revision == -1)
            {
                // new replica request
                PendingReplicaUpdate updateInProgress = new PendingReplicaUpdate
                {
                    Interface = interfaceSympholight,
                    Request = message
                };

                pendingUpdates[interfaceSympholight.Identifier] = updateInProgress;
                if (behavior is IdleMasterBehavior)
                {
                    // Packets are sent at once only when idle; while active they are sent when the
                    // behavior returns to idle.
                    SendUpdateProgressPackets();
                }
            }
            else
            {
                // continuation of a previous replica request, just overwrite
                if (pendingUpdates.TryGetValue(interfaceSympholight.Identifier, out PendingReplicaUpdate stagedUpdate))
                {
                    pendingUpdates[interfaceSympholight.Identifier].Request = message;

                    stagedUpdate.Request = message;
                    NotifyENet2SympholightUpdateRequest(stagedUpdate);
                }
            }
        }
        /// <summary>
        /// Confirms a completion from a managed cooperation-capable device.
        /// </summary>
        /// <param name="sender">The sender device of the message.</param>
        /// <param name="message">The incoming message.</param>
        private void NotifyENet2SympholightUpdateComplete(ENetSympholightUpdateComplete message)
        {
            // The buffer is dropped after the last receiver for that revision confirms, which
            // frees the serialized snapshot.
            if (replicaBuffers.TryGetValue(message.Revision, out ReplicaPacketBuffer data))
            {
                data.Receivers.Remove(message.SenderInstanceId);
                if (data.Receivers.Count == 0)
                {
                    replicaBuffers.Remove(message.Revision);
                }
            }
            // The pending entry is removed by sender instance id, while entries are added by
            // interface identifier, so both must be the same Guid for this removal to match.
            pendingUpdates.Remove(message.SenderInstanceId);
        }
        /// <summary>
        /// Processes an incoming master declaration message.
        /// </summary>
        /// <param name="sender">The device that sent the notification.</param>
        /// <param name="message">The message that was received.</param>
        private void NotifyENet2SympholightDeclareMaster(LiveENet2InterfaceSympholight interfaceSympholight, ENetSympholightDeclareMaster message)
        {
            ENetSympholightDeclareMasterResponse responseMessage = null;

            // A different revision is rejected as busy before priorities are compared, so only
            // parties with the same configuration state can compete.
            if (message.Revision != Manager.Revision)
            {
                // Check if the partys have the same configuration state
                responseMessage = ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(Manager.CooperationManager.InstanceUid,
                    message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error,
                    DeclareMasterResponseErrorCode.BusyDoNotDisturb, (ushort)Manager.FeatureHandlerType);
            }
            else
            {
                CooperationDevice localDevice = Manager.CooperationManager.ManagedCooperationDevice.CooperationDevice;
                // The local instance must be registered under the feature handler type name;
                // without it there is nothing to compare against.
                if (!localDevice.TryGetInstance(Manager.FeatureHandlerType.ToString(), out CooperationInstanceInfo cooperationInstanceInfo))
                {
                    throw new InvalidOperationException(String.Format("{0} Job found no info for our own instance {1} in cooperation {2}.",
                        GetType().Name, System.Threading.Thread.CurrentThread.Name, Manager.FeatureHandlerType));
                }
                else if (message.Priority < cooperationInstanceInfo.Priority)
                {
                    // Check if priority is higher 
                    responseMessage = ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(Manager.CooperationManager.InstanceUid,
                    message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error,
                    DeclareMasterResponseErrorCode.LowerPriority, (ushort)Manager.FeatureHandlerType);
                }
                else if (message.Priority == cooperationInstanceInfo.Priority)
                {
                    // Check for trumping if we both have the same priority
                    int cpi = localDevice.PerformanceIndicator;
                    if (message.PerformanceIndicator < cpi)
                    {
                        responseMessage = ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(Manager.CooperationManager.InstanceUid,
                            message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error,
                            DeclareMasterResponseErrorCode.LowerPriority, (ushort)Manager.FeatureHandlerType);
                    }
                    else if (message.PerformanceIndicator == cpi)
                    {
                        // If the performance indicators are the same, decide by the hash codes of the ids to avoid loops.
                        if (message.SenderInstanceId.GetHashCode() < localDevice.Guid.GetHashCode())
                        {
                            // Local priority has won.
                            responseMessage = ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(Manager.CooperationManager.InstanceUid,
                            message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error,
                            DeclareMasterResponseErrorCode.LowerPriority, (ushort)Manager.FeatureHandlerType);
                        }
                    }
                }
            }

            if (responseMessage != null)
            {
                (interfaceSympholight.Device as SympholightENetDevice)?.SendMessage(responseMessage, null);
            }
            else
            {
                behavior.NotifyMasterDeclarationMessage(interfaceSympholight, message);
            }
        }
        /// <summary>
        /// Tells the instance waiting for a handover that this side is ready, but only once the
        /// model is current and no replica transfer is still pending.
        /// </summary>
        private void NotifyProgressAck()
        {

            if (InstanceWaitingForHandover != null && InstanceWaitingForHandover.InstanceId != Guid.Empty)
            {
                if (Manager.IsCurrent() && pendingUpdates.Count == 0)
                {
                    // Zero is passed as the transaction number for this message.
                    ENetSympholightReadyForHandover msg = ENet2MessageCreator.CreateENetSympholightReadyForHandover(Manager.CooperationManager.InstanceUid, InstanceWaitingForHandover.InstanceId, 0, (ushort)Manager.FeatureHandlerType);
                    (InstanceWaitingForHandover.Interface.Device as SympholightENetDevice)?.SendMessage(msg, null);
                }
            }
        }

        /// <summary>
        /// Sends the single packet the request asks for from the buffer of the requested revision;
        /// an unknown revision or packet id sends nothing.
        /// </summary>
        private void NotifyENet2SympholightUpdateRequest(PendingReplicaUpdate e)
        {
            if (replicaBuffers.TryGetValue(e.Request.Revision, out ReplicaPacketBuffer data))
            {
                // A first request carries packet id -1 and is answered with packet 0. The stored
                // request is changed in place, so later reads see 0.
                if (e.Request.PacketId == -1)
                {
                    e.Request.PacketId = 0;
                }

                if (data.TryGetPacket(e.Request.PacketId, out byte[] buffer))
                {
                    int checksum = Crc32.Compute(buffer);
                    // Every packet carries the buffer's revision, its index, the packet count and
                    // the total byte count, so the receiver can rebuild and check the whole model.
                    ENetSympholightUpdateResponse message = ENet2MessageCreator.CreateENetSympholightUpdateResponse(Manager.CooperationManager.InstanceUid,
                        e.Request.SenderInstanceId, e.Request.TransactionNumber, e.Request.Revision,
                        (uint)e.Request.PacketId, (uint)data.PacketCount, checksum, buffer, (ushort)Manager.FeatureHandlerType, (uint)buffer.Length, (uint)data.ByteCount);

                    (e.Interface.Device as SympholightENetDevice)?.SendMessage(message, null);
                }
            }
        }

        /// <summary>
        /// Registers each unregistered request as a receiver of the current revision's buffer and
        /// sends its first packet. The buffer is serialized only once per revision, however many
        /// devices ask.
        /// </summary>
        private void SendUpdateProgressPackets()
        {
            // we have a change and ready to deliver
            foreach (var el in pendingUpdates.Values)
            {
                if (!el.IsRegistered)
                {
                    if (!replicaBuffers.TryGetValue((int)Manager.Revision, out ReplicaPacketBuffer current))
                    {
                        current = new ReplicaPacketBuffer(Manager.GetCurrentPersistentModel(), Manager.CooperationManager.DataSynchronization.ModelManager);
                        replicaBuffers.Add((int)Manager.Revision, current);
                    }
                    if (!current.Receivers.ContainsKey(el.Request.SenderInstanceId))
                    {
                        current.Receivers.Add(el.Request.SenderInstanceId, el.Request.SenderInstanceId);
                        // A sender already registered for this revision is not marked as
                        // registered here, so it is tried again on the next call.
                        el.IsRegistered = true;
                    }
                    NotifyENet2SympholightUpdateRequest(el);
                }
            }
        }

        /// <summary>
        /// Base for the idle and active master states. The owner holds exactly one behavior at a
        /// time and swaps it through SetMode.
        /// </summary>
        internal abstract class MasterBehavior : IDisposable
        {
            protected readonly MasterMode owner;
            protected readonly CooperationManager cooperationManager;

            /// <summary>
            /// Releases the unmanaged resources used by this object and optionally releases the managed resources.
            /// </summary>
            public abstract void Dispose();

            /// <summary>
            /// Processes the local cooperation events.
            /// </summary>
            public abstract void ProcessLocalCooperationEvents();

            /// <summary>
            /// Notifies a message from a cooperation-capable device in the device association.
            /// </summary>
            /// <param name="interface">The device that sent the notification.</param>
            /// <param name="message">The message that was received.</param>
            public abstract void NotifyMessage(LiveENet2InterfaceSympholight sender, IENet2Message message);
            /// <summary>
            /// Enqueues a list of local cooperation events.
            /// </summary>
            /// <param name="updatingEvents">List of update events.</param>
            public abstract void EnqueueOutdatedCooperationEvent(SortedList<ulong, CooperationEvent> updatingEvents);

            public abstract void OnActivate();

            public abstract void SetModeToMaster();

            /// <summary>
            /// Notifies a master declaration message from a cooperation-capable device in the device association.
            /// </summary>
            public abstract void NotifyMasterDeclarationMessage(LiveENet2InterfaceSympholight @interface, ENetSympholightDeclareMaster message);

            /// <summary>
            /// Creates a new object of the class.
            /// </summary>
            /// <param name="manager">The managing object of the state.</param>
            protected MasterBehavior(MasterMode manager)
            {
                owner = manager;
                cooperationManager = owner.Manager.CooperationManager;
            }
            /// <summary>
            /// Triggers a state change.
            /// </summary>
            /// <param name="manager">The managing object of the state.</param>
            /// <param name="nextBehavior">The next behavior instance.</param>
            protected void SetMode(MasterMode manager, MasterBehavior nextBehavior)
            {
                // Leaving the active state is when the model is settled, so waiting replica
                // requests and the handover acknowledgement go out before the idle behavior takes
                // over.
                if (manager.behavior is ActiveMasterBehavior && nextBehavior is IdleMasterBehavior)
                {
                    manager.NotifyProgressAck();
                    manager.SendUpdateProgressPackets();
                }

                // The old behavior is disposed before it is replaced, so no work may remain queued
                // on it.
                manager.behavior.Dispose();
                manager.behavior = nextBehavior;

                (manager.behavior as IdleMasterBehavior)?.NotifyPostSynchronization(owner);
            }
        }
    }
}
