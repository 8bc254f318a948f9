/*
 * Acts as the master side of a cooperation round: it publishes locally changed data to all
 * cooperation partners and then negotiates a common apply time with them. ActivateDataBase, or a
 * received push change, queues changes and calls PublishDataBase. PublishDataBase builds and
 * serializes the model, stores the pending round in _receivedActivationSquad, starts the
 * repetition timer and enqueues the publish message. Publish responses then lead either to a
 * suggest-time round (BeginDataBaseActivation) or straight to an apply-accept, and suggest-time
 * responses lead to an accept once every expected partner agrees with enough lead time. The
 * repetition timer resends the publish and drops silent partners, and the response timer restarts
 * the suggest-time round. Activate finally deactivates the engine states, bumps the revision and
 * switches to WaitingForChanges.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation.Management;
using Torverex.Devices.DeviceManagement;
using System.IO;
using Torverex.Base.Utils;
using System.Timers;

namespace SympholightCore.Cooperation
{
    internal class ReceivingDataBaseActivation : CooperationStateMachine.Master
    {
        #region Private Fields

        /// <summary>
        /// Guards Dispose so the timer handlers are unhooked and the event is disposed only once,
        /// even if Dispose is called repeatedly.
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// Time span fed into the apply-time suggestion in BeginDataBaseActivation. It is set from
        /// the elapsed publish time divided by 1000, from Timings.GetTimeout, or from the
        /// repetition timer interval when that timer fires.
        /// </summary>
        private double _timeout;
        /// <summary>
        /// Resends the publish data set to partners that still owe a publish response. Its interval
        /// comes from Timings.GetTimeout in PublishDataBase, or is 8000 after a
        /// time-not-synchronized wait.
        /// </summary>
        private System.Timers.Timer _repetitionTimer;
        /// <summary>
        /// Restarts the suggest-time round when the round does not finish before the interval
        /// computed in BeginDataBaseActivation.
        /// </summary>
        private System.Timers.Timer _responseTimer;
        /// <summary>
        /// Created unsignaled and never set in this class, so the WaitOne in Activate always runs
        /// the full 3 ms and works only as a short pause.
        /// </summary>
        private System.Threading.ManualResetEvent _threadAlive = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Record of the round in progress: partner lists, the publish and suggest-time messages,
        /// counters and the accept flag. It is created by PublishDataBase and cleared by Activate,
        /// and the handlers below assume it is set.
        /// </summary>
        private ProcureDataBaseActivationStruct _receivedActivationSquad = null;
        /// <summary>
        /// Per partner, the number of consecutive repetition-timer rounds without any message from
        /// it. ProcessMessage clears an entry whenever that partner sends anything, and a count of
        /// 10 removes the partner.
        /// </summary>
        Dictionary<Guid, int> _instancesWithoutResponse = new Dictionary<Guid, int>();
        #endregion

        #region Constructors
        public ReceivingDataBaseActivation(CooperationStateMachine stateMachine)
            : base(stateMachine)
        {
            // Both timers start at 200 ms but stay stopped until Start is called.
            // System.Timers.Timer raises Elapsed on thread-pool threads, so the handlers can run
            // alongside message processing.
            _repetitionTimer = new Timer() { Interval = 200 };
            _repetitionTimer.Elapsed += _repetitionTimer_Elapsed;
            _responseTimer = new Timer() { Interval = 200 };
            _responseTimer.Elapsed += _responseTimer_Elapsed;
        }
        #endregion

        public override void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._isDisposed)
            {
                if (disposing)
                {
                    // Each handler is unhooked before its timer stops, so an Elapsed already
                    // queued cannot reach this state after disposal.
                    _repetitionTimer.Elapsed -= _repetitionTimer_Elapsed;
                    _repetitionTimer.Stop();
                    _repetitionTimer = null;
                    _responseTimer.Elapsed -= _responseTimer_Elapsed;
                    _responseTimer.Stop();
                    _responseTimer = null;
                    _threadAlive.Dispose();
                }
                this._isDisposed = true;
            }
        }

        /// <summary>
        /// Requires a pending round. Each engine state that SetCommands loaded with a command is
        /// deactivated, and the revision is raised so the next publish carries a new one.
        /// </summary>
        public override void Activate()
        {

            foreach (ProcureDataBaseInstanceEngineState instance in _receivedActivationSquad.InstancesToBeActivated)
            {
                instance.Deactivate();
            }
            _instance.LocalInstance.Revision++;
            // Clearing the record ends the round before the state switches to WaitingForChanges.
            _receivedActivationSquad = null;
            _threadAlive.WaitOne(3); // so if someone is calling back to process a message, it wait a small time before it asks if the queue is empty ( for first )
            WakeCooperationEngine();
        }

        public override void ProcessMessage(LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            // Any Sympholight message from a partner resets its missed-round count, whatever its
            // type, so a partner that answers only suggest-time messages is not dropped either.
            ENetSympholight slMessage = message as ENetSympholight;

            if (slMessage != null && _instancesWithoutResponse.ContainsKey(slMessage.SenderInstanceId))
            {
                _instancesWithoutResponse.Remove(slMessage.SenderInstanceId);
            }

            ENetSympholightPublishDataSetResponse publishDataSetResponse = message as ENetSympholightPublishDataSetResponse;
            if (publishDataSetResponse != null)
            {
                ProcureDataBaseActivationResponse(sender, publishDataSetResponse);
                return;
            }

            ENetSympholightSuggestTimeResponse suggestTimeResponse = message as ENetSympholightSuggestTimeResponse;
            if (suggestTimeResponse != null)
            {
                ProcureDataBaseActivationResponse(sender, suggestTimeResponse);
                return;
            }

            ENetSympholightPushChange pushChange = message as ENetSympholightPushChange;
            if (pushChange != null)
            {
                ProcureDataBaseActivationResponse(pushChange);
                return;
            }

            // Only publish responses, suggest-time responses and push changes are valid in this
            // state, and any other message type throws.
            throw new InvalidOperationException("State " + message.GetType().Name + " is not expected in state " + GetType().Name + " on thread " + System.Threading.Thread.CurrentThread.Name);
        }



        /// <summary>
        /// will be called to syncronize the database after local changes to send it to cooperation partners on the network
        /// </summary>
        /// <param name="changes"></param>
        public override void ActivateDataBase(SortedList<ulong, Change> changes)
        {
            // SortedList.Values yields the changes in ascending key order, so they are queued in
            // that order before the round is published.
            _instance.LocalInstance.QueueChanges(new List<Change>(changes.Values));
            PublishDataBase();
        }

        public override void WakeCooperationEngine()
        {
            // Leaves this state for WaitingForChanges, which is Activate's final step.
            base.ChangeState(_instance, new WaitingForChanges(_instance));
        }

        /// <summary>
        /// Intentionally empty: cancelling has no effect on a round in progress here.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// This instance is busy as master, so a declare-master request is refused with Error/Busy
        /// directly to the sender. A prepare-handover with transaction number 0 is then enqueued
        /// for the requester, and the requester is recorded as waiting for handover. The current
        /// state is kept.
        /// </summary>
        public override void ProcessDeclareMaster(LiveENet2InterfaceSympholight sender, ENetSympholightDeclareMaster declareMaster)
        {
            ENetSympholightDeclareMasterResponse declareMasterResponse = ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(
                _instance.LocalInstance.CooperationManager.InstanceUid,
                declareMaster.SenderInstanceId,
                declareMaster.TransactionNumber,
                CooperationResponseStatus.Error,
                DeclareMasterResponseErrorCode.Busy,
                (ushort)_instance.LocalInstance.LocalSymphonyVersion);
            (sender.Device as SympholightDevice)?.SendMessage(declareMasterResponse, null);

            ENetSympholightPrepareHandover prepareHandover = ENet2MessageCreator.CreateENetSympholightPrepareHandover(
                _instance.LocalInstance.CooperationManager.InstanceUid,
                declareMaster.SenderInstanceId,
                0,
                (ushort)_instance.LocalInstance.LocalSymphonyVersion);
            _instance.LocalInstance.CooperationManager.ENetManager.EnqueueMessage(prepareHandover);

            _instance.InstanceWaitingForHandover.InstanceId = declareMaster.SenderInstanceId;
            _instance.InstanceWaitingForHandover.LiveInstance = sender;
        }

        /// <summary>
        /// For each command, the engine state registered for its runtime type takes the command and
        /// is added to InstancesToBeActivated so Activate can deactivate it later. A missing engine
        /// state, or one that refuses the command, throws. PublishDataBase creates the record
        /// before calling this, because the Add needs it.
        /// </summary>
        private void SetCommands(PersistentSynchronizationModel persistentModel)
        {
            for (int i = 0; i < persistentModel.Commands.Count; i++)
            {
                ProcureDataBaseInstanceEngineState engineState;
                if (_instance.LocalInstance.TryGetInstanceEngineState(persistentModel.Commands[i].GetType(), out engineState))
                {
                    if (!engineState.SetCommand(persistentModel.Commands[i]))
                    {
                        throw new InvalidOperationException(string.Format("{0} on thread {1}: engine state {2} did not take command {3}", GetType().Name, System.Threading.Thread.CurrentThread.Name, engineState.GetType(), persistentModel.Commands[i].GetType()));
                    }
                    _receivedActivationSquad.InstancesToBeActivated.Add(engineState);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("{0} on thread {1}: no engine state found for command {2}", GetType().Name, System.Threading.Thread.CurrentThread.Name, persistentModel.Commands[i].GetType()));
                }
            }
        }

        private void PublishDataBase()
        {
            PersistentSynchronizationModel PersistentModel = new PersistentSynchronizationModel { Commands = new List<PersistentSynchronizationCommand>() };
            // All queued changes are merged into a single command, so the published model always
            // holds exactly one command.
            PersistentModel.Commands.Add(_instance.LocalInstance.CombineQueuedChanges().Command);

            // Each partner list is a separate ToList copy, so removing an id from one list does
            // not change the other or the partner registry.
            _receivedActivationSquad = new ProcureDataBaseActivationStruct(
                null,
                0,
                0,
                _instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.ToList(),
                _instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.ToList());

            SetCommands(PersistentModel);

            byte[] persDataBase = SerializeDataBase(PersistentModel);

            // The serialized payload is limited to 1024 bytes. For example, 1025 bytes throws
            // here, before the timer starts or anything is enqueued.
            if (persDataBase.Length > 1024)
            {
                throw new InvalidOperationException(string.Format("Cooperation data set is too big, length is {0}", persDataBase.Length));
            }

            // The message carries the serialized model with its CRC32, the current revision, an
            // apply-time suggestion computed with zero rounds and zero timeout, and the current
            // time as publish time.
            ENetSympholightPublishDataSet message = ENet2MessageCreator.CreateENetSympholightPublishDataSet(
                _instance.LocalInstance.CooperationManager.InstanceUid,
                Guid.Empty,
                _instance.LocalInstance.DataTransactionNumberProvider.GetNextTransactionNumber(),
                persDataBase,
                Crc32.Compute(persDataBase),
                _instance.LocalInstance.Revision,
                Timings.GetApplyTimeSuggestion(0, 0, _instance.LocalInstance.CooperationManager.CurrentTime),
                (ulong)_instance.LocalInstance.CooperationManager.CurrentTime,
                (ushort)_instance.LocalInstance.LocalSymphonyVersion);

            // The repetition interval comes from the suggested apply time, the current time and
            // the partner count. It is started before the message is enqueued.
            _repetitionTimer.Interval = Timings.GetTimeout((long)message.ApplyTime, _instance.LocalInstance.CooperationManager.CurrentTime,
                                                           (uint)_instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.Length);
            _repetitionTimer.Start();


            // Stored so that responses can be matched by its transaction number and repetitions
            // resend the same message object.
            _receivedActivationSquad.ProcureDataBaseActivation = message;

            _instance.LocalInstance.CooperationManager.ENetManager.EnqueueMessage(message);


        }
        private byte[] SerializeDataBase(PersistentSynchronizationModel persistentModel)
        {
            // ModelManager writes into memory, the stream is rewound, and all bytes are read back.
            // Disposing the BinaryReader also closes the stream.
            MemoryStream stream = new MemoryStream();
            _instance.LocalInstance.CooperationManager.DataSynchronization.ModelManager.Save(persistentModel, stream);

            stream.Position = 0;
            byte[] test;
            using (BinaryReader reader = new BinaryReader(stream))
            {
                test = reader.ReadBytes((int)stream.Length);
            }
            return test;
        }
        /// <summary>
        /// A response to the active publish transaction first updates the partner bookkeeping. Then
        /// any response carrying the provider's current transaction number is routed by status:
        /// errors go to ReceivedDataBaseRepetitionWithNewerRevision and successes go to
        /// ProcureDataBaseActivationOutOfActiveTransaction.
        /// </summary>
        private void ProcureDataBaseActivationResponse(LiveENet2InterfaceSympholight sender, ENetSympholightPublishDataSetResponse message)
        {
            if (message.TransactionNumber == _receivedActivationSquad.ProcureDataBaseActivation.TransactionNumber)
            {
                bool sameRevision = false;

                // A TransactionNumberAlreadyUsed error counts like a success for this partner. The
                // response is kept as ReferenceInstance.
                if (message.ResponseStatus == CooperationResponseStatus.Error && message.ErrorCode == PublishDataSetResponseErrorCode.TransactionNumberAlreadyUsed)
                {
                    _receivedActivationSquad.ReferenceInstance = message;
                    sameRevision = true;
                }

                if (message.ResponseStatus == CooperationResponseStatus.Success || sameRevision)
                {
                    _receivedActivationSquad.InstancesWaitingForDataSetResponse.Remove(sender.Identifier);
                }

                // Once no partner still owes a publish response, and no suggest-time round has
                // started yet, the suggest-time negotiation begins.
                if (_receivedActivationSquad.InstancesWaitingForDataSetResponse.Count == 0 && _receivedActivationSquad.ProcureSuggestTime == null)
                {
                    // Elapsed time since publish divided by 1000. For example, now 10500 and
                    // publish 8000 gives 2.5. If the clock reads earlier than the publish time,
                    // the negative difference cast to ulong becomes huge and the range check below
                    // catches it, as it also does for 0.
                    _timeout = (ulong)(_instance.LocalInstance.CooperationManager.CurrentTime - (long)_receivedActivationSquad.ProcureDataBaseActivation.PublishTime) / 1000d;

                    if (_timeout <= 0 || _timeout > Int32.MaxValue)
                    {
                        // ProcureSuggestTime is always null inside this block, so the timeout is
                        // derived from the publish apply time.
                        long timeoutValue = (long)(_receivedActivationSquad.ProcureSuggestTime == null ? _receivedActivationSquad.ProcureDataBaseActivation.ApplyTime : _receivedActivationSquad.ProcureSuggestTime.ApplyTime);

                        _timeout = (Timings.GetTimeout(timeoutValue, _instance.LocalInstance.CooperationManager.CurrentTime,
                            ((uint)_instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.Length)));

                    }

                    // Starts the first suggest-time round with no offset and a fresh transaction
                    // number.
                    BeginDataBaseActivation(0, (uint)_instance.LocalInstance.DataTransactionNumberProvider.GetNextTransactionNumber());


                }

                // Stops here so the TransactionNumberAlreadyUsed error is not also handled as an
                // error response below.
                if (sameRevision)
                {
                    return;
                }
            }

            if (CheckTransactionNumberInApplyArea(message))
            {

                if (message.ResponseStatus == CooperationResponseStatus.Error)
                {
                    ReceivedDataBaseRepetitionWithNewerRevision(sender, message);
                    return;
                }

                if (message.ResponseStatus == CooperationResponseStatus.Success)
                {
                    ProcureDataBaseActivationOutOfActiveTransaction(message);
                }
            }
        }

        /// <summary>
        /// A success status must come with CooperationAccepted or ApplyTimeBehindDataSet, and any
        /// other error code throws. When the last partner owing a response answers, resending
        /// stops. An apply time more than 4000 ahead is accepted directly; otherwise a suggest-time
        /// round starts with the response's offset. For example, now 50000 and apply time 55000 is
        /// accepted, but 53000 starts a round.
        /// </summary>
        private void ProcureDataBaseActivationOutOfActiveTransaction(ENetSympholightPublishDataSetResponse publishDataSetResponse)
        {

            if (publishDataSetResponse.ErrorCode != PublishDataSetResponseErrorCode.CooperationAccepted && publishDataSetResponse.ErrorCode != PublishDataSetResponseErrorCode.ApplyTimeBehindDataSet)
            {
                throw new InvalidOperationException(string.Format("Error code {2} should lead into Respone Status ERROR, status is {3}. {0} on thread {1}. Transaction number: {4}", GetType().Name, System.Threading.Thread.CurrentThread.Name, publishDataSetResponse.ErrorCode, publishDataSetResponse.ResponseStatus, publishDataSetResponse.TransactionNumber));
            }
            _receivedActivationSquad.InstancesWaitingForErrorResponse.Remove(publishDataSetResponse.SenderInstanceId);
            if (_receivedActivationSquad.InstancesWaitingForErrorResponse.Count == 0)
            {
                _repetitionTimer.Stop();
                ulong applyTime = _receivedActivationSquad.ProcureDataBaseActivation.ApplyTime;

                if (applyTime > (ulong)(_instance.LocalInstance.CooperationManager.CurrentTime + 4000))
                {
                    ENetSympholightApplyAccept GODmessage = ENet2MessageCreator.CreateENetSympholightApplyAccept(
                        _instance.LocalInstance.CooperationManager.InstanceUid,
                        Guid.Empty,
                        publishDataSetResponse.TransactionNumber,
                        _instance.LocalInstance.Revision,
                        applyTime,
                        (ushort)_instance.LocalInstance.LocalSymphonyVersion);
                    // TimeoutDataBaseActivation makes the accept and the scheduled activation
                    // happen at most once per round. The suggest-time path sets the same flag, and
                    // the response timer checks it.
                    if (!_receivedActivationSquad.TimeoutDataBaseActivation)
                    {
                        _instance.LocalInstance.CooperationManager.ENetManager.EnqueueMessage(GODmessage);
                        _instance.LocalInstance.CooperationManager.CooperationEngineModule.EnqueueCooperatinEngineActivatingDataBase(applyTime, _instance.LocalInstance);
                        _receivedActivationSquad.TimeoutDataBaseActivation =true;
                    }
                }
                else
                {
                    BeginDataBaseActivation(publishDataSetResponse.Offset, _instance.LocalInstance.DataTransactionNumberProvider.GetCurrentTransactionNumber());
                }

                
            }

        }

        /// <summary>
        /// Handles error responses by error code. CooperationAccepted with an error status is
        /// contradictory and throws. ApplyTimeBehindDataSet requests a full synchronization.
        /// RevisionNumberMismatch resends the same publish to that sender. TimeNotSynchronized
        /// waits, then resends with fresh times. Every other code is ignored.
        /// </summary>
        private void ReceivedDataBaseRepetitionWithNewerRevision(LiveENet2InterfaceSympholight sender, ENetSympholightPublishDataSetResponse message)
        {
            switch (message.ErrorCode)
            {
                case PublishDataSetResponseErrorCode.CooperationAccepted:
                    throw new InvalidOperationException(string.Format("Error code {0} is not expected with response status {1}. Transaction number: {2}", message.ErrorCode, message.ResponseStatus, message.TransactionNumber));
                case PublishDataSetResponseErrorCode.ApplyTimeBehindDataSet:
                    _instance.RequestSynchronization();
                    return;
                case PublishDataSetResponseErrorCode.RevisionNumberMismatch:
                    _receivedActivationSquad.NumberOfRepetitions++;
                    (sender.Device as SympholightDevice)?.SendMessage(_receivedActivationSquad.ProcureDataBaseActivation, null);
                    return;
                case PublishDataSetResponseErrorCode.TimeNotSynchronized:
                    {
                        // Wait in milliseconds is |offset|/1000 + 1, capped at 100. For example,
                        // an offset of 3000 gives 4 ms, and 250000 gives 251, which is capped to
                        // 100.
                        int waitTime = (int)(Math.Abs(message.Offset) / 1000 + 1);
                        if (waitTime > 100)
                        {
                            waitTime = 100;
                        }
                        // The sleep runs on a worker so the calling thread is not blocked. Once it
                        // ends, the stored message gets a new apply time and publish time, is
                        // resent to the sender, and the repetition timer restarts at 8000 ms.
                        BackgroundWorker waitWorker = new BackgroundWorker();
                        waitWorker.RunWorkerCompleted += (workerSender, args) =>
                        {
                            _receivedActivationSquad.ProcureDataBaseActivation.ApplyTime = Timings.GetApplyTimeSuggestion(0, 0, _instance.LocalInstance.CooperationManager.CurrentTime);
                            _receivedActivationSquad.ProcureDataBaseActivation.PublishTime = (ulong)_instance.LocalInstance.CooperationManager.CurrentTime;
                            (sender?.Device as SympholightDevice)?.SendMessage(_receivedActivationSquad.ProcureDataBaseActivation, null);
                            _repetitionTimer.Interval = 8000;
                            _repetitionTimer.Start();
                        };
                        waitWorker.DoWork += (workerSender, args) => System.Threading.Thread.Sleep(waitTime);
                        waitWorker.RunWorkerAsync();
                        return;
                    }
                default:
                    return;
            }
        }

        /// <summary>
        /// Stops both timers and counts a new round. The waiting and expected lists are refilled
        /// with fresh copies of the current partners. With no partners left, nothing is sent and
        /// both timers stay stopped.
        /// </summary>
        private void BeginDataBaseActivation(long move, uint transactionNumberSerialized)
        {

            _repetitionTimer.Stop();
            _responseTimer.Stop();
            _receivedActivationSquad.NumberofTimeouts++;
            _receivedActivationSquad.InstancesWaitingForResponse = _instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.ToList();// the intances to whom to send the message
            _receivedActivationSquad.ExpectedInstanceIds = _instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.ToList();
            if (_receivedActivationSquad.InstancesWaitingForResponse.Count > 0)
            {
                ENetSympholightSuggestTime suggestTimeMessage = ENet2MessageCreator.CreateENetSympholightSuggestTime(
                _instance.LocalInstance.CooperationManager.InstanceUid,
                Guid.Empty,
                transactionNumberSerialized,
                _instance.LocalInstance.Revision,
                Timings.GetApplyTimeSuggestion(_receivedActivationSquad.NumberofTimeouts, (long)_timeout + move, _instance.LocalInstance.CooperationManager.CurrentTime),
                (ushort)_instance.LocalInstance.LocalSymphonyVersion);
                // Stored before enqueueing so that incoming responses can match its transaction
                // number.
                _receivedActivationSquad.ProcureSuggestTime = suggestTimeMessage;

                _responseTimer.Interval = Timings.GetTimeout((long)suggestTimeMessage.ApplyTime, _instance.LocalInstance.CooperationManager.CurrentTime,
                                                                               (uint)_instance.LocalInstance.CooperationManager.CooperationManagement.CooperationPartnerIds.Length);

                _responseTimer.Start();

                _instance.LocalInstance.CooperationManager.ENetManager.EnqueueMessage(suggestTimeMessage);
            }
        }
        /// <summary>
        /// Starts another round only if no accept has been sent. The round uses the offset of the
        /// last suggest-time response, or 0 if none arrived, and a new transaction number.
        /// BeginDataBaseActivation restarts this timer.
        /// </summary>
        private void _responseTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            if(!_receivedActivationSquad.TimeoutDataBaseActivation)
            {
                BeginDataBaseActivation(_receivedActivationSquad.SuggestTimeResponse?.Offset ?? 0, _instance.LocalInstance.DataTransactionNumberProvider.GetNextTransactionNumber());
            }
        }
        /// <summary>
        /// Each partner still owing a publish response gets its missed count raised, starting at 1.
        /// On the tenth consecutive silent round the partner is removed from cooperation and from
        /// both lists. Removal happens in a second loop so the first loop's indices do not shift.
        /// Afterwards the publish is resent to the remaining partners and the timer restarts.
        /// </summary>
        private void _repetitionTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            
            // The current interval becomes the timeout that a later suggest-time round builds on.
            _timeout = _repetitionTimer.Interval;
            _repetitionTimer.Stop();
            
            List<Guid> instancesToBeCorrected = new List<Guid>();
            for(int i = 0; i < _receivedActivationSquad.InstancesWaitingForErrorResponse.Count; i++)
            {
                if (_instancesWithoutResponse.ContainsKey(_receivedActivationSquad.InstancesWaitingForErrorResponse[i]))
                {
                    _instancesWithoutResponse[_receivedActivationSquad.InstancesWaitingForErrorResponse[i]] += 1;
                    if (_instancesWithoutResponse[_receivedActivationSquad.InstancesWaitingForErrorResponse[i]] >= 10)
                    {
                        _instance.LocalInstance.CooperationManager.CooperationManagement.RemoveCooperationPartner(_receivedActivationSquad.InstancesWaitingForErrorResponse[i]);
                        _instancesWithoutResponse.Remove(_receivedActivationSquad.InstancesWaitingForErrorResponse[i]);
                        instancesToBeCorrected.Add(_receivedActivationSquad.InstancesWaitingForErrorResponse[i]);
                    }
                }
                else
                {
                    _instancesWithoutResponse[_receivedActivationSquad.InstancesWaitingForErrorResponse[i]] = 1;
                }
            }
            for (int i = 0; i < instancesToBeCorrected.Count; i++)
            {
                _receivedActivationSquad.InstancesWaitingForErrorResponse.Remove(instancesToBeCorrected[i]);
                _receivedActivationSquad.InstancesWaitingForDataSetResponse.Remove(instancesToBeCorrected[i]);
            }

            SendActivationMessages(_receivedActivationSquad.InstancesWaitingForErrorResponse);
            _repetitionTimer.Start();
        }
        /// <summary>
        /// Partners without a live device are skipped. PublishTime on the shared message is
        /// refreshed before each send.
        /// </summary>
        private void SendActivationMessages(IReadOnlyList<Guid> missingInstances)
        {
            for (int i = 0; i < missingInstances.Count; i++)
            {
                LiveENet2InterfaceSympholight instance = _instance.LocalInstance.CooperationManager.InstancesManager.GetLiveDevice(missingInstances[i]);

                if (instance != null)
                {
                    _receivedActivationSquad.ProcureDataBaseActivation.PublishTime = (ulong)_instance.LocalInstance.CooperationManager.CurrentTime;

                    (instance.Device as SympholightDevice)?.SendMessage(_receivedActivationSquad.ProcureDataBaseActivation, null);
                }
            }
        }

        /// <summary>
        /// A partner's pushed changes are decoded and each command is queued as a change. The round
        /// is then republished, which replaces the pending record and includes these changes.
        /// </summary>
        private void ProcureDataBaseActivationResponse(ENetSympholightPushChange pushChange)
        {
            PersistentSynchronizationModel persistentSynchronizationModel = _instance.LocalInstance.CooperationManager.DataSynchronization.ModelManager.Load(new MemoryStream(pushChange.Data));

            for (int i = 0; i < persistentSynchronizationModel.Commands.Count; i++)
            {
                _instance.LocalInstance.AddQueuedChangeFromExternal(new Change(persistentSynchronizationModel.Commands[i], false));
                
            }
            PublishDataBase();
        }

        /// <summary>
        /// Ignored unless it answers the current suggest-time message. The sender no longer counts
        /// as waiting, and the response is kept so the response timer can reuse its offset.
        /// </summary>
        private void ProcureDataBaseActivationResponse(LiveENet2InterfaceSympholight sender, ENetSympholightSuggestTimeResponse message)
        {
            if (_receivedActivationSquad.ProcureSuggestTime == null || message.TransactionNumber != _receivedActivationSquad.ProcureSuggestTime.TransactionNumber)
            {
                return;
            }

            _receivedActivationSquad.InstancesWaitingForResponse.Remove(message.SenderInstanceId);
            _receivedActivationSquad.SuggestTimeResponse = message;
            if (message.ResponseStatus == CooperationResponseStatus.Success && message.ErrorCode == SuggestTimeResponseErrorCode.Accepted)
            {
                _receivedActivationSquad.ExpectedInstanceIds.Remove(message.SenderInstanceId);
                // When all expected partners accept, the apply time needs at least 3500 of lead.
                // For example, with now 20000, 23500 is accepted and 23499 starts a new round.
                if (_receivedActivationSquad.ExpectedInstanceIds.Count == 0)  // all instances could apply the cooperation suggested time -> send Accepted
                {
                    ulong applyTime = _receivedActivationSquad.ProcureSuggestTime.ApplyTime; // same time of application

                    if (applyTime >= (ulong)(_instance.LocalInstance.CooperationManager.CurrentTime + 3500))
                    {
                        _responseTimer.Stop();

                        // The accept carries the publish transaction number, not the suggest-time
                        // number.
                        ENetSympholightApplyAccept GODmessage = ENet2MessageCreator.CreateENetSympholightApplyAccept(
                         _instance.LocalInstance.CooperationManager.InstanceUid,
                         Guid.Empty,
                         _receivedActivationSquad.ProcureDataBaseActivation.TransactionNumber,
                         _instance.LocalInstance.Revision,
                         applyTime,
                         (ushort)_instance.LocalInstance.LocalSymphonyVersion);
                        if (!_receivedActivationSquad.TimeoutDataBaseActivation)
                        {

                            _instance.LocalInstance.CooperationManager.ENetManager.EnqueueMessage(GODmessage);
                            _instance.LocalInstance.CooperationManager.CooperationEngineModule.EnqueueCooperatinEngineActivatingDataBase(applyTime, _instance.LocalInstance);
                            _receivedActivationSquad.TimeoutDataBaseActivation = true;
                        }
                        return;
                    }
                    else
                    {
                        BeginDataBaseActivation(message.Offset, _instance.LocalInstance.DataTransactionNumberProvider.GetNextTransactionNumber());
                        return;
                    }
                }
            }
            // Reached when a partner did not accept, or when not every expected partner has
            // accepted yet. Once the last waiting partner has answered, a new round starts with
            // this response's offset.
            if (_receivedActivationSquad.InstancesWaitingForResponse.Count == 0) // resend requests or end transaction if last suggesttimeresponse was received
            {
                _responseTimer.Stop();
                BeginDataBaseActivation(message.Offset, (uint)_instance.LocalInstance.DataTransactionNumberProvider.GetNextTransactionNumber());
            }
        }

        #region Checks
        /// <summary>
        /// True only when the response carries the transaction number the provider currently holds.
        /// </summary>
        private bool CheckTransactionNumberInApplyArea(ENetSympholightPublishDataSetResponse message)
        {
            bool correctMessage = true;

            
            if (message.TransactionNumber != _instance.LocalInstance.DataTransactionNumberProvider.GetCurrentTransactionNumber())
            {
                correctMessage = false;
            }

            return correctMessage;
        }

        #endregion
    }
}
