/*
 * Implements the slave role of a data synchronization handler, which has two jobs. First, it
 * pushes locally queued synchronization commands to the master one at a time, each serialized as
 * an XML model with a CRC. A 60 ms timer resends an unanswered push with a fresh transaction
 * number; after 10 resends the command goes back to the queue, the master is reported dead and the
 * role switches to election. Second, it vets data sets the master publishes (duplicate, latency,
 * revision, checksum, apply time) and holds an accepted one in currentDataSet as pending.
 * StateChanged then applies that set and bumps the handler's Revision.
 */
using Torverex.Base.Utils;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using System.Xml.Serialization;
using System.IO;
using Torverex.Content.Model;
using SympholightCore.Cooperation.DataSynchronization.Handler;
using Torverex.Content.Model.Attributes;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation;
using Torverex.Contracts.Internal.EventArgs;
using LiveENet2EndpointSympholight = Torverex.Devices.ENet.Management.RemoteENet2Device;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// Represents the data synchronization handler for the slave of a cooperation.
    /// </summary>
    internal class ENetSympholightDataSynchronizationHandlerSlave : ENetSympholightDataSynchronizationHandlerBase.Role
    {
        #region +++++ Fields +++++

        /// <summary>
        /// The single push awaiting a PushChangeResponse. While it is non-null, TryPushChange sends
        /// nothing, so at most one push is in flight; the timeout path reads its counter, message
        /// and command.
        /// </summary>
        private UnconfirmedPushChange unconfirmedPushChange;
        private bool disposed;
        /// <summary>
        /// The publish message accepted from the master. IsDataSetPending stays true from
        /// acceptance until StateChanged applies it, and while it is set every further publish is
        /// turned away.
        /// </summary>
        private readonly PendingDataSet currentDataSet = new PendingDataSet();
        /// <summary>
        /// Its Elapsed event drives resends of unconfirmedPushChange. It is stopped when a matching
        /// response arrives.
        /// </summary>
        private System.Timers.Timer pushChangeTimer;

        #endregion

        #region +++++ Constructor +++++

        /// <summary>
        /// Initializes a new instance of the <see cref="ENetSympholightDataSynchronizationHandlerSlave"/> class.
        /// </summary>
        /// <param name="handler">The data synchronization handler this instance belongs to.</param>
        public ENetSympholightDataSynchronizationHandlerSlave(ENetSympholightDataSynchronizationHandlerBase handler)
            : base(handler)
        {
            // The interval is 60 ms, so an unanswered push is resent after about 60 ms.
            this.pushChangeTimer = new System.Timers.Timer(60);
            this.pushChangeTimer.Elapsed += this.PushChangeTimedOut;
            // Commands still queued in the handler when this role is created are pushed at once,
            // so a role switch does not strand them.
            this.ProcessDataSynchronization();
        }

        #endregion

        #region +++++ Dispose +++++

        /// <inheritdoc />
        public override void Dispose()
        {
            // Public disposal always takes the managed path.
            this.Dispose(true);
        }

        /// <summary>
        /// Releases the push change timer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing, because the timer reference is already null by then.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The handler is detached before the timer stops, so this role issues no
                    // further resends once disposed.
                    this.pushChangeTimer.Elapsed -= this.PushChangeTimedOut;
                    this.pushChangeTimer.Stop();
                    this.pushChangeTimer = null;
                }

                this.disposed = true;
            }
        }

        #endregion

        #region +++++ Event handling +++++

        /// <inheritdoc />
        public override void StateChanged(ulong ticksPosition)
        {
            // Applies the payload bytes of the stored publish message, then counts one revision. A
            // later publish from the master must carry this new Revision to pass the revision
            // checks.
            this.ApplyDataSet(currentDataSet.DataSet.DataSet);
            // Incremented once per applied data set. Pending is cleared only after this, so no
            // publish is accepted in between.
            this.Handler.Revision++;
            currentDataSet.SetDataSetPending(false);
        }

        /// <inheritdoc />
        public override void DataAvailable(LiveENet2InterfaceSympholight receivedOn, IENet2Message message)
        {
            // Only cooperation messages carry a feature handler type. One addressed to a different
            // handler type throws instead of being handled here.
            var multicastMessage = message as ENetSympholightCooperation;
            if (multicastMessage != null && multicastMessage.FeatureHandlerType != (ushort)this.Handler.HandlerType)
            {
                throw new NotSupportedException(string.Format("Received the message with FeatureHandlerType={0}, but expected {1}.", multicastMessage.FeatureHandlerType, (ushort)this.Handler.HandlerType));
            }

            // Dispatch is by runtime type: each message is matched against the known types in turn
            // and handled by the first match.
            var pushChangeResponse = message as ENetSympholightPushChangeResponse;            
            if (pushChangeResponse != null)
            {
                this.ProcessMessage(pushChangeResponse);
                return;
            }

            // Master identification and declaration traffic is accepted but needs nothing from a
            // slave.
            var identifyMasterRequest = message as ENetSympholightIdentifyMasterRequest;
            if (identifyMasterRequest != null)
            {
                // no response needed
                return;                
            }

            var identifyMasterResponse = message as ENetSympholightIdentifyMasterResponse;
            if (identifyMasterResponse != null)
            {
                // ignoring responses
                return;
            }

            // Ignored, as are the request and response above.
            var declareMasterResponse = message as ENetSympholightDeclareMasterResponse;
            if (declareMasterResponse != null)
            {
                return;
            }

            // Published data sets are vetted and possibly held until applied.
            var publishDataSet = message as ENetSympholightPublishDataSet;
            if (publishDataSet != null)
            {
                this.ProcessMessage(receivedOn, publishDataSet);
                return;
            }

            // An apply-accept arms the scheduler for the pending data set.
            var applyAccept = message as ENetSympholightApplyAccept;
            if (applyAccept != null)
            {
                this.ProcessMessage(applyAccept);
                return;
            }

            var suggestTime = message as ENetSympholightSuggestTime;
            if (suggestTime != null)
            {
                this.ProcessMessage(receivedOn, suggestTime);
                return;
            }

            // Ignored in this role; only StartMaster changes which master is used.
            var declareMaster = message as ENetSympholightDeclareMaster;
            if (declareMaster != null)
            {
                return;
            }

            // Records the sender as master and the interface it arrived on as the route for
            // pushes.
            var startMaster = message as ENetSympholightStartMaster;
            if (startMaster != null)
            {
                this.ProcessMessage(receivedOn, startMaster);
                return;
            }

            // Any message type not matched above ends here and throws.
            throw new InvalidOperationException("Unexpected E-Net message of type " + message.GetType().Name + " was forwarded to " + this.GetType().Name + " on thread " + Thread.CurrentThread.Name);
        }

        /// <inheritdoc />
        public override void DataSetReceived(SortedList<ulong, QueuedSynchronizationCommand> persistentSynchronizationCommand)
        {
            // Commands are added in the sorted list's key order. An empty list, as passed from
            // ProcessDataSynchronization, only triggers a push attempt.
            this.Handler.AddSynchronizationCommands(new List<QueuedSynchronizationCommand>(persistentSynchronizationCommand.Values));
            this.TryPushChange();
        }

        /// <inheritdoc />
        public override void PeerChanged(ListChangedEventArgs<Guid> args)
        {
            // Peers joining or other list actions are ignored; only removals can affect the
            // master.
            if (args.Action != ListAction.Remove)
            {
                return;
            }

            // Only the loss of the recorded master matters. The role switches to election before
            // the handler sees the event.
            if(args.OldItems.Contains(this.Handler.MasterId))
            {
                this.LetMasterElect();
                this.Handler.PeerChanged(args);
            }
        }

        #endregion

        #region +++++ Cooperation +++++

        /// <inheritdoc />
        public override void RecoverDataSet()
        {
            // Replaces this role with the recovery role; used when the master is ahead of the
            // local revision.
            base.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerRecovery(this.Handler));
        }

        /// <inheritdoc />
        public override void LetMasterElect()
        {
            // Replaces this role with the election role, for example after a lost master or
            // exhausted resends.
            base.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerElection(this.Handler));
        }

        /// <inheritdoc />
        public override void Activate()
        {
        }

        /// <inheritdoc />
        public override void Deactivate()
        {
        }

        /// <summary>
        /// Starts pushing queued changes to the master if there are any.
        /// </summary>
        private void ProcessDataSynchronization()
        {
            // Called from the constructor, and only when queued commands exist.
            if (!this.Handler.MasterCommandsEmpty())
            {
                this.DataSetReceived(new SortedList<ulong, QueuedSynchronizationCommand>());
            }
        }

        #region +++++ ENet message processing +++++

        /// <summary>
        /// Processes a <see cref="ENetSympholightStartMaster"/> message.
        /// </summary>
        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightStartMaster message)
        {
            // TryPushChange and the resend path send to MasterInterface, and PeerChanged compares
            // removals against MasterId.
            this.Handler.MasterId = message.SenderInstanceId;
            this.Handler.MasterInterface = receivedOn;
        }

        /// <summary>
        /// Processes a <see cref="ENetSympholightSuggestTime"/> message.
        /// </summary>
        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightSuggestTime message)
        {
            // A suggested time only concerns a data set already held as pending; otherwise the
            // message is dropped without reply.
            if (!currentDataSet.IsDataSetPending)
            {
                return;
            }

            // set new target world clock time
            this.Handler.CooperationManager.CooperationEngineModule.PrepareSchedulerForTime(message.ApplyTime);

            // back-off till apply time is agreed upon
            currentDataSet.PublishDataSetRequest = message;

            // The scheduler is prepared for the suggested time before feasibility is checked. A
            // rejection reports applyTime minus clock: with an apply time of 10000 and a clock of
            // 8000 it sends Retry with 2000, below the 4000 minimum.
            ENetSympholightSuggestTimeResponse msg;
            if (ApplyTimeIsFeasible(message.ApplyTime))
            {
                // apply time is acceptable: further processing limited for time being
                msg = ENet2MessageCreator.CreateENetSympholightSuggestTimeResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, this.Handler.Revision, CooperationResponseStatus.Success, SuggestTimeResponseErrorCode.NoError, default(long), (ushort)this.Handler.HandlerType);
            }
            else
            {
                // apply time is not acceptable: update cooperation status to reflect error and wait for new apply time message
                msg = ENet2MessageCreator.CreateENetSympholightSuggestTimeResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, this.Handler.Revision, CooperationResponseStatus.Retry, SuggestTimeResponseErrorCode.ApplyTimeUnacceptableDueToFrequency, (long)message.ApplyTime - this.Handler.CooperationManager.GlobalClockTime, (ushort)this.Handler.HandlerType);
            }

            // The reply goes back on the receiving interface. If that interface is null or its
            // device is not an ENet2 endpoint, no reply is sent.
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(msg);
        }

        /// <summary>
        /// Processes a <see cref="ENetSympholightApplyAccept"/> message.
        /// </summary>
        private void ProcessMessage(ENetSympholightApplyAccept message)
        {
            // Only an accept for the transaction of the pending set counts. Passing the handler
            // with the apply time is what links the schedule to this data set.
            if (currentDataSet.IsDataSetPending && currentDataSet.DataSet.TransactionNumber == message.TransactionNumber)
            {
                this.Handler.CooperationManager.CooperationEngineModule.PrepareSchedulerForTime(message.ApplyTime, this.Handler);
            }
        }

        /// <summary>
        /// Processes a <see cref="ENetSympholightPublishDataSet"/> message.
        /// </summary>
        private void ProcessMessage(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message)
        {
            // A positive value means the publish time is behind the local global clock. For
            // example, 7000 - 4000 = 3000 ticks, which reaches the 2000 limit below.
            var masterLatencyTicks = this.Handler.CooperationManager.GlobalClockTime - (long)message.PublishTime;
            // A publish with the transaction already held is a resend and gets no reply.
            if (message.TransactionNumber == this.currentDataSet?.DataSet?.TransactionNumber)
            {
                return;
            }

            // The checks run in order: latency, then pending, then revision above, revision below,
            // checksum, and finally apply time. The first failing check decides the reply.
            if ((masterLatencyTicks >= 2000) && !this.currentDataSet.IsDataSetPending)
            {
                this.ProcessExcessiveMasterLatency(receivedOn, message, masterLatencyTicks);
            }
            else
            // if we're waiting, ...
            if (this.currentDataSet.IsDataSetPending)
            {
                // ... we're waiting for a data set with an apply time. Additional or subsequent
                // data sets should be ignored.
                this.ProcessExcessiveMasterLatency(receivedOn, message, masterLatencyTicks);
                // While a set is pending, every other publish is refused with
                // MasterLatencyExcessive, whatever its actual latency.
                return;
            }
            else
            // if we're not waiting ...
            {
                // ... but the revision is incorrect
                if (message.Revision > this.Handler.Revision)
                {
                    // The master is ahead, so this slave has missed data sets and must recover.
                    this.ProcessDataBlackout(receivedOn, message);
                    return;
                }

                // The master is behind this slave. It is told to retry with DataRevision, and
                // nothing here changes.
                if (message.Revision < this.Handler.Revision)
                {
                    var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Retry, PublishDataSetResponseErrorCode.DataRevision, default(long), (ushort)this.Handler.HandlerType);
                    var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
                    endpoint?.SendMessage(publishDataSetResponse);
                    return;
                }

                // The payload's CRC32 must equal the sent checksum; on a mismatch nothing is
                // stored.
                if (message.Checksum != Crc32.Compute(message.DataSet))
                {
                    this.ProcessMalformedDataSet(receivedOn, message);
                    return;
                }

                // ... requirements have been met, so ...
                if (!ApplyTimeIsFeasible(message.ApplyTime))
                {
                    // ... depending on the frequency it is not possible to apply now.
                    this.ProcessDataApplyTimeUnacceptableDueToFrequency(receivedOn, message);
                }
                else
                {
                    // Reached only when the apply time lies 4000 to 50000 ticks ahead of the
                    // global clock.
                    this.ProcessDataSynchronizationAccept(receivedOn, message);
                }
            }
        }

        /// <summary>
        /// A <see cref="ENetSympholightPublishDataSet"/> message was accapted.
        /// </summary>
        private void ProcessDataSynchronizationAccept(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message)
        {
            // Success is sent first, then the set becomes pending. A following apply-accept or
            // suggested time refers to it.
            var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Success, PublishDataSetResponseErrorCode.NoError, default(long), (ushort)this.Handler.HandlerType);
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(publishDataSetResponse);

            // and everything is awesome
            currentDataSet.SetDataSetPending(true);
            currentDataSet.DataSet = message;
        }

        /// <summary>
        /// A <see cref="ENetSympholightPublishDataSet"/> was received but can not be applied due to a higher frequency.
        /// </summary>
        private void ProcessDataApplyTimeUnacceptableDueToFrequency(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message)
        {
            // Reports how far ahead the apply time is. With an apply time of 60000 and a clock of
            // 5000, 55000 exceeds 50000 and is sent. The set is still held as pending, so a later
            // SuggestTime can set a feasible time for it.
            var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Retry, PublishDataSetResponseErrorCode.ApplyTimeUnacceptableDueToFrequency, (long)message.ApplyTime - this.Handler.CooperationManager.GlobalClockTime, (ushort)this.Handler.HandlerType);
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(publishDataSetResponse);

            // Holding it pending also makes further publishes be refused until StateChanged runs.
            currentDataSet.SetDataSetPending(true);
            currentDataSet.DataSet = message;
        }

        /// <summary>
        /// A <see cref="ENetSympholightPublishDataSet"/> message was received with a malformed data set.
        /// </summary>
        private void ProcessMalformedDataSet(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message)
        {
            // Nothing is stored, so the master can send the same set again with a new transaction.
            var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Retry, PublishDataSetResponseErrorCode.DataIntegrity, default(long), (ushort)this.Handler.HandlerType);
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(publishDataSetResponse);
        }

        /// <summary>
        /// A <see cref="ENetSympholightPublishDataSet"/> message was received with a newer revision than the local one.
        /// </summary>
        private void ProcessDataBlackout(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message)
        {
            // The reply carries Success with the DataRevision code, and then this role is replaced
            // by recovery.
            var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Success, PublishDataSetResponseErrorCode.DataRevision, default(long), (ushort)this.Handler.HandlerType);
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(publishDataSetResponse);
            this.RecoverDataSet();
        }

        /// <summary>
        /// A <see cref="ENetSympholightPublishDataSet"/> message was received late or while already waiting for an apply time.
        /// </summary>
        private void ProcessExcessiveMasterLatency(LiveENet2InterfaceSympholight receivedOn, ENetSympholightPublishDataSet message, long masterLatencyTicks)
        {
            // The measured latency travels back in the reply; it can be small or negative when the
            // refusal is only due to a pending set.
            var publishDataSetResponse = ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse(this.Handler.CooperationManager.InstanceUid, message.SenderInstanceId, message.TransactionNumber, CooperationResponseStatus.Retry, PublishDataSetResponseErrorCode.MasterLatencyExcessive, masterLatencyTicks, (ushort)this.Handler.HandlerType);
            var endpoint = (receivedOn?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(publishDataSetResponse);
        }
        /// <summary>
        /// Processes a <see cref="ENetSympholightPushChangeResponse"/> message.
        /// </summary>
        private void ProcessMessage(ENetSympholightPushChangeResponse message)
        {
            // Every resend renumbers the push, so a late response to an earlier attempt no longer
            // matches and is dropped.
            if (this.unconfirmedPushChange == null || message.TransactionNumber != this.unconfirmedPushChange.PushChange.TransactionNumber)
            {
                return;
            }

            // A matching response ends the resend cycle, whatever its status.
            this.pushChangeTimer.Stop();

            // The master rejected the revision. The command is put back in the queue so it is not
            // lost, and a new master is elected.
            if (message.ResponseStatus == CooperationResponseStatus.Retry && message.ErrorCode == PushChangeResponseErrorCode.DataRevision)
            {
                this.Handler.MasterCommandsEnqueue(this.unconfirmedPushChange.Command);
                this.LetMasterElect();
                return;
            }

            // Treated like a timeout: resent at once with a new transaction number, and it counts
            // toward the 10 resends.
            if (message.ResponseStatus == CooperationResponseStatus.Retry && message.ErrorCode == PushChangeResponseErrorCode.DataOutdated)
            {
                this.PushChangeTimedOut();
                return;
            }

            // Only on success is the slot freed and the next queued command pushed. Any other
            // status or code leaves the push unconfirmed with the timer stopped.
            if (message.ResponseStatus == CooperationResponseStatus.Success)
            {
                this.unconfirmedPushChange = null;
                if (!this.Handler.MasterCommandsEmpty())
                {
                    this.TryPushChange();
                }
            }
        }

        #endregion

        #region +++++ Push change handling +++++

        /// <remarks>
        /// The (at the time of writing) only way to retry or abort this is through the timer interval, 
        /// because no exceptions are thrown.
        /// This was changed to queue up PersistentSynchronizationCommand objects so that the 
        /// queue can grow if the sending doesn't work, because otherwise the slave forgets the 
        /// changes.
        /// </remarks>
        private void TryPushChange()
        {
            // One push in flight at a time; the next is sent after Success.
            if (this.unconfirmedPushChange != null)
            {
                return;
            }

            // An entry without a command is taken from the queue and not pushed.
            var queuedCommand = this.Handler.MasterCommandsDequeue();
            if (queuedCommand?.Command == null)
            {
                return;
            }

            // Each push carries exactly one command, wrapped in a model.
            var dataSet = this.Serialize(queuedCommand.Command);

            // A fresh transaction number and the current Revision are sent along, together with
            // the payload's CRC32, which the master can check.
            var pushChange = ENet2MessageCreator.CreateENetSympholightPushChange(this.Handler.CooperationManager.InstanceUid, this.Handler.MasterId, this.Handler.DataTransactionNumberProvider.Next(), this.Handler.Revision, Crc32.Compute(dataSet), dataSet, (ushort)this.Handler.HandlerType);
            // With no master interface nothing is sent, but the push is still recorded and the
            // timer started, so the resend and give-up path runs.
            var endpoint = (this.Handler.MasterInterface?.Device as LiveENet2EndpointSympholight);
            endpoint?.SendMessage(pushChange);

            this.unconfirmedPushChange = new UnconfirmedPushChange { PushChange = pushChange, RetryCounter = 0, Command = queuedCommand };
            this.pushChangeTimer.Start();
        }

        /// <summary>
        /// The apply time must lie 4000 to 50000 ticks after the global clock, inclusive. For a
        /// clock of 5000: 12000 passes (7000 ahead), 6000 fails (1000 ahead). An apply time above
        /// long.MaxValue wraps negative when cast and fails.
        /// </summary>
        private bool ApplyTimeIsFeasible(ulong applyTime)
        {
            var timeDifference = (long)applyTime - this.Handler.CooperationManager.GlobalClockTime;
            return ((timeDifference >= 4000) && (timeDifference <= 50000));
        }

        /// <summary>
        /// Builds a single-command model with Version left at 0 and writes it as XML through the
        /// model manager.
        /// </summary>
        private byte[] Serialize(PersistentSynchronizationCommand command)
        {
            PersistentSynchronizationModel model = new PersistentSynchronizationModel()
            {
                Commands = new List<PersistentSynchronizationCommand>()
            };
            model.Commands.Add(command);

            // The stream is rewound after writing so that all of the XML bytes are read back.
            var memoryStream = new MemoryStream();
            this.Handler.CooperationManager.DataSynchronization.ModelManager.ToXml(model, memoryStream);
            memoryStream.Position = 0;
            Byte[] dataSet;
            using (var binaryReader = new BinaryReader(memoryStream))
            {
                dataSet = binaryReader.ReadBytes((int)memoryStream.Length);
            }

            return dataSet;
        }

        /// <summary>
        /// Decodes the payload as a model and hands each command to the feature registered for its
        /// runtime type. Commands with no feature are skipped, and ParseCommand's result is not
        /// checked.
        /// </summary>
        private void ApplyDataSet(byte[] serializedModel)
        {
            foreach (var cmd in this.Handler.CooperationManager.DataSynchronization.ModelManager.FromXml(new MemoryStream(serializedModel)).Commands)
            {
                PersistentSynchronizationCommandHandler feature;
                if (this.Handler.TryGetDataSynchronizationFeature(cmd.GetType(), out feature))
                {
                    feature.ParseCommand(cmd);
                    feature.ApplyCommand();
                }
            }
        }

        #endregion

        #region +++++ Push change timeout handling +++++

        /// <summary>
        /// The timer's event handler, forwarded to the resend logic shared with the DataOutdated
        /// reply.
        /// </summary>
        private void PushChangeTimedOut(object sender, ElapsedEventArgs e)
        {
            this.PushChangeTimedOut();
        }

        private void PushChangeTimedOut()
        {
            // RetryCounter starts at 0, so timeouts one through ten each resend and raise it to
            // 1..10. The eleventh timeout gives up.
            if (this.unconfirmedPushChange.RetryCounter < 10)
            {
                // increase retry counter
                unconfirmedPushChange.RetryCounter++;

                // update PushChange object with new transaction number
                unconfirmedPushChange.PushChange.TransactionNumber = this.Handler.DataTransactionNumberProvider.Next();

                // The same message object is renumbered and sent again to the current master.
                var endpoint = (this.Handler?.MasterInterface?.Device as LiveENet2EndpointSympholight);
                endpoint?.SendMessage(unconfirmedPushChange.PushChange);

                // start retry timer
                this.pushChangeTimer.Start();
                return;
            }

            Log.Error(string.Format("COOPER8.S Max ({1}) Exceeded: Unable To Send Push Changes To Master ({0}).", this.GetType().Name, Thread.CurrentThread.Name, 10));
            // The command goes back into the queue before the master is reported dead, then
            // election takes over.
            this.Handler.MasterCommandsEnqueue(unconfirmedPushChange.Command);
            this.Handler.CooperationManager.CooperationManagement.PeerDied(this.Handler.MasterId);

            // no longer retrying to push, abandon ship
            this.LetMasterElect();
        }

        #endregion
        #endregion
    }
}
