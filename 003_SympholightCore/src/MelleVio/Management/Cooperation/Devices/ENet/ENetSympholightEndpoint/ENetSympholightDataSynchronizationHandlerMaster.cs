using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.CooperativeRendering;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// The master of a cooperation's data synchronization. It takes the changes of its own
    /// instance and those the slaves push, publishes them as one data set to every partner,
    /// agrees an apply time with them (suggest time rounds until every partner accepts) and then
    /// tells them to apply it at that time, as it does itself. One data set is on its way at a time.
    /// </summary>
    internal class ENetSympholightDataSynchronizationHandlerMaster : ENetSympholightDataSynchronizationHandlerBase.Role
    {
        /// <summary>
        /// After so many resends without an answer a partner is taken as gone.
        /// </summary>
        private const int MaximumRepetitions = 10;

        /// <summary>
        /// The largest serialized data set, in bytes: with the message around it, it fits one
        /// datagram the ENet port reads.
        /// </summary>
        private const int MaximumDataSetLength = 1024;

        private readonly Dictionary<Guid, int> repetitions = new Dictionary<Guid, int>();
        private readonly Dictionary<int, ReplicaPacketBuffer> replicaBuffers = new Dictionary<int, ReplicaPacketBuffer>();
        private System.Timers.Timer repetitionTimer;
        private bool disposed;

        // the data set on its way
        private PersistentSynchronizationModel model;
        private ENetSympholightPublishDataSet publishDataSet;
        private ENetSympholightSuggestTime suggestTime;
        private readonly List<Guid> waitingForDataSetResponse = new List<Guid>();
        private readonly List<Guid> waitingForSuggestTimeResponse = new List<Guid>();
        private bool suggestionRefused;
        private long largestOffset;
        private int round;
        private bool applyScheduled;

        /// <summary>
        /// The change that did not fit the last data set; it opens the next one.
        /// </summary>
        private QueuedSynchronizationCommand carried;

        public ENetSympholightDataSynchronizationHandlerMaster(ENetSympholightDataSynchronizationHandlerBase handler)
            : base(handler)
        {
            this.repetitionTimer = new System.Timers.Timer(200) { AutoReset = false };
            this.repetitionTimer.Elapsed += this.RepetitionTimerElapsed;
        }

        public override void Dispose()
        {
            if (!this.disposed)
            {
                this.repetitionTimer.Elapsed -= this.RepetitionTimerElapsed;
                this.repetitionTimer.Stop();
                this.repetitionTimer.Dispose();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Tells the partners that this instance is master and publishes what waits.
        /// </summary>
        public override void Activate()
        {
            this.Handler.MasterId = this.Handler.CooperationManager.InstanceUid;
            this.Handler.MasterInterface = null;
            foreach (var partner in this.Handler.GetPartners())
            {
                this.SendStartMaster(partner.Key, partner.Value);
            }

            this.TryPublish();
        }

        public override void Deactivate()
        {
            this.repetitionTimer.Stop();
        }

        /// <summary>
        /// The apply time of the data set has come: it is applied here as on every slave.
        /// </summary>
        public override void StateChanged(ulong ticksPosition)
        {
            if (this.model == null)
            {
                return;
            }

            this.Handler.ApplyCommands(this.model);
            this.Handler.Revision++;
            this.model = null;
            this.publishDataSet = null;
            this.suggestTime = null;
            this.applyScheduled = false;
            this.TryPublish();
        }

        public override void DataAvailable(LiveENet2InterfaceSympholight receivedOn, IENet2Message message)
        {
            var cooperationMessage = message as ENetSympholightCooperation;
            if (cooperationMessage != null && cooperationMessage.FeatureHandlerType != (ushort)this.Handler.HandlerType)
            {
                throw new NotSupportedException(string.Format("Received the message with FeatureHandlerType={0}, but expected {1}.", cooperationMessage.FeatureHandlerType, (ushort)this.Handler.HandlerType));
            }

            if (cooperationMessage != null)
            {
                this.repetitions.Remove(cooperationMessage.SenderInstanceId);
            }

            switch (message)
            {
                case ENetSympholightPushChange pushChange:
                    this.ProcessMessage(receivedOn, pushChange);
                    return;
                case ENetSympholightPublishDataSetResponse publishDataSetResponse:
                    this.ProcessMessage(publishDataSetResponse);
                    return;
                case ENetSympholightSuggestTimeResponse suggestTimeResponse:
                    this.ProcessMessage(suggestTimeResponse);
                    return;
                case ENetSympholightDeclareMaster declareMaster:
                    this.ProcessMessage(receivedOn, declareMaster);
                    return;
                case ENetSympholightStartMaster startMaster:
                    // two masters (each was alone before they met): they elect one of them
                    this.LetMasterElect();
                    return;
                case ENetSympholightIdentifyMasterRequest identifyMasterRequest:
                    ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightIdentifyMasterResponse(this.Handler.CooperationManager.InstanceUid, identifyMasterRequest.SenderInstanceId, identifyMasterRequest.TransactionNumber, (ushort)this.Handler.HandlerType));
                    return;
                case ENetSympholightUpdateRequest updateRequest:
                    this.ProcessMessage(receivedOn, updateRequest);
                    return;
                case ENetSympholightUpdateComplete updateComplete:
                    if (this.replicaBuffers.TryGetValue(updateComplete.Revision, out var buffer))
                    {
                        buffer.Receivers.Remove(updateComplete.SenderInstanceId);
                        if (buffer.Receivers.Count == 0)
                        {
                            this.replicaBuffers.Remove(updateComplete.Revision);
                        }
                    }

                    return;
                default:
                    // answers to messages of other roles (declarations, identify responses) and
                    // messages only slaves take
                    return;
            }
        }

        public override void DataSetReceived(SortedList<ulong, QueuedSynchronizationCommand> persistentSynchronizationCommand)
        {
            this.Handler.AddSynchronizationCommands(new List<QueuedSynchronizationCommand>(persistentSynchronizationCommand.Values));
            this.TryPublish();
        }

        public override void PeerChanged(ListChangedEventArgs<Guid> args)
        {
            if (args.Action == ListAction.Remove)
            {
                foreach (var id in args.OldItems)
                {
                    this.waitingForDataSetResponse.Remove(id);
                    this.waitingForSuggestTimeResponse.Remove(id);
                    this.repetitions.Remove(id);
                }

                this.CheckResponses();
            }
            else if (args.Action == ListAction.Add)
            {
                foreach (var partner in this.Handler.GetPartners().Where(p => args.NewItems.Contains(p.Key)))
                {
                    this.SendStartMaster(partner.Key, partner.Value);
                }
            }
        }

        /// <summary>
        /// The master holds the reference data; there is nothing to recover from.
        /// </summary>
        public override void RecoverDataSet()
        {
        }

        public override void LetMasterElect()
        {
            this.RequeueDataSet();
            this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerElection(this.Handler));
        }

        private void SendStartMaster(Guid partner, LiveENet2InterfaceSympholight live)
        {
            ENetSympholightDataSynchronizationHandlerBase.Send(live, ENet2MessageCreator.CreateENetSympholightStartMaster(this.Handler.CooperationManager.InstanceUid, partner, this.Handler.DataTransactionNumberProvider.Next(), this.Handler.Revision, (ushort)this.Handler.HandlerType));
        }

        /// <summary>
        /// Publishes the waiting changes as one data set, unless one is still on its way.
        /// </summary>
        private void TryPublish()
        {
            if (this.model != null || (this.carried == null && this.Handler.MasterCommandsEmpty()))
            {
                return;
            }

            this.model = new PersistentSynchronizationModel { Commands = new List<PersistentSynchronizationCommand>() };
            var dataSet = this.Handler.Serialize(this.model);
            var queued = this.carried ?? this.Handler.MasterCommandsDequeue();
            this.carried = null;
            for (; queued != null; queued = this.Handler.MasterCommandsDequeue())
            {
                if (queued.Command == null)
                {
                    continue;
                }

                this.model.Commands.Add(queued.Command);
                var grown = this.Handler.Serialize(this.model);
                if (grown.Length > MaximumDataSetLength && this.model.Commands.Count > 1)
                {
                    // full: the change waits for the next data set
                    this.model.Commands.RemoveAt(this.model.Commands.Count - 1);
                    this.carried = queued;
                    break;
                }

                dataSet = grown;
            }

            if (this.model.Commands.Count == 0)
            {
                this.model = null;
                return;
            }

            var now = this.Handler.CooperationManager.GlobalClockTime;
            this.round = 0;
            this.largestOffset = 0;
            this.publishDataSet = ENet2MessageCreator.CreateENetSympholightPublishDataSet(this.Handler.CooperationManager.InstanceUid, Guid.Empty, this.Handler.DataTransactionNumberProvider.Next(),
                dataSet, Crc32.Compute(dataSet), this.Handler.Revision, Timings.GetApplyTimeSuggestion(0, 0, now), (ulong)now, (ushort)this.Handler.HandlerType);

            var partners = this.Handler.GetPartners();
            this.waitingForDataSetResponse.Clear();
            this.waitingForDataSetResponse.AddRange(partners.Select(p => p.Key));
            if (partners.Count == 0)
            {
                // alone: the data set is applied at the suggested time without asking anyone
                this.ScheduleApply(this.publishDataSet.ApplyTime);
                return;
            }

            this.SendToWaiting(this.publishDataSet, this.waitingForDataSetResponse);
            this.repetitionTimer.Start();
        }

        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPushChange message)
        {
            if (message.Checksum != Crc32.Compute(message.Data))
            {
                ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightPushChangeResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error, PushChangeResponseErrorCode.DataChecksumError, (ushort)this.Handler.HandlerType));
                return;
            }

            if (message.Revision != this.Handler.Revision && message.Revision > this.Handler.Revision)
            {
                // the slave knows a newer state than its master: they elect again
                ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightPushChangeResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Retry, PushChangeResponseErrorCode.DataRevision, (ushort)this.Handler.HandlerType));
                return;
            }

            ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightPushChangeResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Success, PushChangeResponseErrorCode.None, (ushort)this.Handler.HandlerType));
            this.Handler.AddSynchronizationCommands(this.Handler.Deserialize(message.Data).Commands.Select(c => new QueuedSynchronizationCommand(c)).ToList());
            this.TryPublish();
        }

        private void ProcessMessage(ENetSympholightPublishDataSetResponse message)
        {
            if (this.publishDataSet == null || message.TransactionNumber != this.publishDataSet.TransactionNumber || !this.waitingForDataSetResponse.Contains(message.SenderInstanceId))
            {
                return;
            }

            switch (message.ErrorCode)
            {
                case PublishDataSetResponseErrorCode.NoError:
                case PublishDataSetResponseErrorCode.DataRevision:
                    // taken (or the slave recovers the whole model from this master)
                    this.waitingForDataSetResponse.Remove(message.SenderInstanceId);
                    break;
                case PublishDataSetResponseErrorCode.ApplyTimeUnacceptableDueToFrequency:
                    // taken; the apply time is agreed in the suggestion round
                    this.largestOffset = Math.Max(this.largestOffset, Math.Abs(message.Offset));
                    this.waitingForDataSetResponse.Remove(message.SenderInstanceId);
                    break;
                default:
                    // integrity or latency: the repetition sends it again
                    return;
            }

            this.CheckResponses();
        }

        private void ProcessMessage(ENetSympholightSuggestTimeResponse message)
        {
            if (this.suggestTime == null || message.TransactionNumber != this.suggestTime.TransactionNumber || !this.waitingForSuggestTimeResponse.Remove(message.SenderInstanceId))
            {
                return;
            }

            if (message.ResponseStatus != CooperationResponseStatus.Success)
            {
                this.suggestionRefused = true;
                this.largestOffset = Math.Max(this.largestOffset, Math.Abs(message.Offset));
            }

            this.CheckResponses();
        }

        /// <summary>
        /// Every partner took the data set: an apply time is suggested; every partner accepted the
        /// suggested time: the apply time is sent and scheduled here; some refused it: another
        /// round with a later time.
        /// </summary>
        private void CheckResponses()
        {
            if (this.publishDataSet == null || this.applyScheduled || this.waitingForDataSetResponse.Count > 0)
            {
                return;
            }

            if (this.suggestTime != null && this.waitingForSuggestTimeResponse.Count == 0 && !this.suggestionRefused)
            {
                this.repetitionTimer.Stop();
                var accept = ENet2MessageCreator.CreateENetSympholightApplyAccept(this.Handler.CooperationManager.InstanceUid, Guid.Empty, this.publishDataSet.TransactionNumber, this.Handler.Revision, this.suggestTime.ApplyTime, (ushort)this.Handler.HandlerType);
                foreach (var partner in this.Handler.GetPartners())
                {
                    ENetSympholightDataSynchronizationHandlerBase.Send(partner.Value, accept);
                }

                this.ScheduleApply(this.suggestTime.ApplyTime);
                return;
            }

            if (this.suggestTime == null || this.waitingForSuggestTimeResponse.Count == 0)
            {
                this.SuggestTime();
            }
        }

        private void SuggestTime()
        {
            var partners = this.Handler.GetPartners();
            this.suggestionRefused = false;
            this.suggestTime = ENet2MessageCreator.CreateENetSympholightSuggestTime(this.Handler.CooperationManager.InstanceUid, Guid.Empty, this.Handler.DataTransactionNumberProvider.Next(), this.Handler.Revision,
                Timings.GetApplyTimeSuggestion(this.round++, this.largestOffset, this.Handler.CooperationManager.GlobalClockTime), (ushort)this.Handler.HandlerType);
            this.waitingForSuggestTimeResponse.Clear();
            this.waitingForSuggestTimeResponse.AddRange(partners.Select(p => p.Key));
            if (partners.Count == 0)
            {
                this.ScheduleApply(this.suggestTime.ApplyTime);
                return;
            }

            this.SendToWaiting(this.suggestTime, this.waitingForSuggestTimeResponse);
            this.repetitionTimer.Start();
        }

        private void ScheduleApply(ulong applyTime)
        {
            this.repetitionTimer.Stop();
            this.applyScheduled = true;
            this.Handler.CooperationManager.CooperationEngineModule.PrepareSchedulerForTime(applyTime, this.Handler);
        }

        private void SendToWaiting(ENetSympholightCooperation message, List<Guid> waiting)
        {
            foreach (var partner in this.Handler.GetPartners().Where(p => waiting.Contains(p.Key)))
            {
                ENetSympholightDataSynchronizationHandlerBase.Send(partner.Value, message);
            }
        }

        /// <summary>
        /// Sends the data set or the suggested time again to the partners that did not answer;
        /// a partner silent for too long is taken as gone.
        /// </summary>
        private void RepetitionTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.Handler.SyncRoot)
            {
                if (this.disposed || this.applyScheduled || this.publishDataSet == null)
                {
                    return;
                }

                var waiting = this.waitingForDataSetResponse.Count > 0 ? this.waitingForDataSetResponse : this.waitingForSuggestTimeResponse;
                foreach (var id in waiting.ToList())
                {
                    this.repetitions.TryGetValue(id, out var count);
                    this.repetitions[id] = ++count;
                    if (count >= MaximumRepetitions)
                    {
                        Log.Error(string.Format("{0}: instance {1} did not answer {2} times and is taken as gone.", this.GetType().Name, id, count));
                        this.repetitions.Remove(id);
                        waiting.Remove(id);
                        this.Handler.CooperationManager.CooperationManagement.PeerDied(id);
                    }
                }

                if (this.waitingForDataSetResponse.Count > 0)
                {
                    this.publishDataSet.PublishTime = (ulong)this.Handler.CooperationManager.GlobalClockTime;
                    this.publishDataSet.ApplyTime = Timings.GetApplyTimeSuggestion(0, 0, this.Handler.CooperationManager.GlobalClockTime);
                    this.SendToWaiting(this.publishDataSet, this.waitingForDataSetResponse);
                }
                else if (this.waitingForSuggestTimeResponse.Count > 0)
                {
                    // the time suggested has passed by now: a new round
                    this.SuggestTime();
                    return;
                }
                else
                {
                    this.CheckResponses();
                    return;
                }

                if (!this.disposed && !this.applyScheduled)
                {
                    this.repetitionTimer.Start();
                }
            }
        }

        /// <summary>
        /// The changes of a data set not yet applied wait for the next master.
        /// </summary>
        private void RequeueDataSet()
        {
            if (this.model != null && !this.applyScheduled)
            {
                if (this.carried != null)
                {
                    this.model.Commands.Add(this.carried.Command);
                    this.carried = null;
                }

                this.Handler.RequeueSynchronizationCommands(this.model.Commands.Select(c => new QueuedSynchronizationCommand(c)).ToList());
                this.model = null;
                this.publishDataSet = null;
            }
        }

        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightDeclareMaster message)
        {
            if (this.Handler.WinsAgainst(message))
            {
                ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Error, DeclareMasterResponseErrorCode.LowerPriority, (ushort)this.Handler.HandlerType));
                // the declaring instance learns who the master is
                this.SendStartMaster(message.SenderInstanceId, receivedOn);
                return;
            }

            // the other one is better suited: it becomes master, this instance waits for it
            this.RequeueDataSet();
            this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerElection(this.Handler, message));
        }

        /// <summary>
        /// Sends one packet of this master's whole model to a slave that recovers.
        /// </summary>
        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightUpdateRequest message)
        {
            var revision = message.Revision == -1 ? (int)this.Handler.Revision : message.Revision;
            if (!this.replicaBuffers.TryGetValue(revision, out var buffer))
            {
                if (revision != (int)this.Handler.Revision)
                {
                    revision = (int)this.Handler.Revision;
                }

                if (!this.replicaBuffers.TryGetValue(revision, out buffer))
                {
                    buffer = new ReplicaPacketBuffer(this.Handler.CreateModel(), this.Handler.CooperationManager.DataSynchronization.ModelManager);
                    this.replicaBuffers[revision] = buffer;
                }
            }

            buffer.Receivers[message.SenderInstanceId] = message.SenderInstanceId;
            var packetId = message.PacketId < 0 ? 0 : message.PacketId;
            if (buffer.TryGetPacket(packetId, out var data))
            {
                ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightUpdateResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, revision,
                    (uint)packetId, (uint)buffer.PacketCount, Crc32.Compute(data), data, (ushort)this.Handler.HandlerType, (uint)data.Length, (uint)buffer.ByteCount));
            }
        }
    }
}
