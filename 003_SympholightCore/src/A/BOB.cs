/*
 * Runs the master election for one feature type while no master is known. The constructor clears
 * the recorded master and, if this instance is time synchronization master, starts a round. Each
 * round in HandlePriorityChanged compares this instance with every online peer: if some peer
 * outranks it, it multicasts an identify request, otherwise it multicasts a declare-master and
 * arms a 5 s timer. A peer's StartMaster or IdentifyMasterResponse records that peer as master and
 * moves to YOB, while an unanswered 5 s wait makes this instance master and moves to SJB. The 10 s
 * identify timer repeats the round, and both timers and the master fields are shared between timer
 * threads and the message handlers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Model;

namespace A
{
    /// <summary>
    /// State object used by LOB while no master is known; EOB comes back here through
    /// MoveToStateForwarding once its download finishes.
    /// </summary>
    internal class BOB : LOB.WOB
    {
        /// <summary>
        /// Per-instance delay in 0..14, passed to ENetSend for declare-master replies. Its seed is
        /// the instance Uid hash, so one instance always gets the same value and different
        /// instances usually get different ones, which offsets their replies to the same multicast.
        /// </summary>
        private readonly Int32 sendDelay;

        /// <summary>
        /// Armed after this instance multicasts a declare-master. If it elapses before any matching
        /// response stops it, this instance takes the master role.
        /// </summary>
        private System.Timers.Timer declareMasterTimer;
        /// <summary>
        /// Restarted at the start of every round; each 10 s expiry runs HandlePriorityChanged
        /// again, so an unanswered round is retried until a master is found.
        /// </summary>
        private System.Timers.Timer identifyMasterTimer;

        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private Boolean disposed;

        public BOB( LOB _TransactionManager )
            : base( _TransactionManager )
        {
            sendDelay = new Random(_TransactionManager.CooperationManager.InstanceUid.GetHashCode()).Next( 0, 15 );

            this.identifyMasterTimer = new System.Timers.Timer( 10000 );
            this.declareMasterTimer = new System.Timers.Timer( 5000 );
            this.declareMasterTimer.Elapsed += this.HandleTimerDeclareMaster;
            this.identifyMasterTimer.Elapsed += this.HandleTimerIdentifyMaster;
            // Lets this instance start a round when it later becomes time synchronization master;
            // Dispose removes the handler again.
            TransactionManager.CooperationManager.TimeSynchronization.PropertyChanged += this.HandleTSSChanged;

            // Entering this state forgets any previous master; the receive handlers set these
            // fields again once one is identified.
            TransactionManager.MasterInterface = null;
            TransactionManager.MasterId        = Guid.Empty;

            // Only a time synchronization master starts a round at once. Other instances wait for
            // a list change, a handover notice or the TimeSynchronization event.
            if( TransactionManager.CooperationManager.TimeSynchronization.IsTimeSynchronizationMaster )
            {
                HandlePriorityChanged();
            }
        }

        #region Protected Methods

        public override void Dispose()
        {
            Dispose( true );
        }

        /// <summary>
        /// Detaches all three handlers first, then stops both timers and drops them; the flag keeps
        /// later calls from repeating this.
        /// </summary>
        protected virtual void Dispose( Boolean _Disposing )
        {
            if( !this.disposed )
            {
                if( _Disposing )
                {
                    this.declareMasterTimer.Elapsed -= this.HandleTimerDeclareMaster;
                    this.identifyMasterTimer.Elapsed -= this.HandleTimerIdentifyMaster;
                    TransactionManager.CooperationManager.TimeSynchronization.PropertyChanged -= this.HandleTSSChanged;

                    this.identifyMasterTimer.Stop();
                    this.declareMasterTimer.Stop();

                    this.identifyMasterTimer = null;
                    this.declareMasterTimer = null;
                }

                this.disposed = true;
            }
        }

        #endregion

        public override void HandleStateTime( UInt64 _Time )
        {
            // This state is driven by its own timers and messages, so a state-time call is treated
            // as a caller error.
            throw new InvalidOperationException( nameof(BOB) + " should have no state time" );
        }

        /// <summary>
        /// A cooperation message of another feature type throws NotSupportedException before any
        /// dispatch; after that the message is routed by its concrete type, and an unlisted type
        /// throws InvalidOperationException.
        /// </summary>
        public override void HandleReceivedMessage( LiveENet2InterfaceSympholight _FinalDestination, IENet2Message _ENetMessage )
        {
            ENetSympholightCooperation lvENet2Sympholight = _ENetMessage as ENetSympholightCooperation;

            if( lvENet2Sympholight != null )
                if( lvENet2Sympholight.FeatureHandlerType != (ushort)this.TransactionManager.FeatureType )
                    throw new NotSupportedException( "Message contains wrong FeatureType. Received: " +
                                                     lvENet2Sympholight.FeatureHandlerType.ToString() + "\r\n" +
                                                     "Expected: " + this.TransactionManager.FeatureType );

            ENetSympholightDeclareMaster lvDeclareMaster = _ENetMessage as ENetSympholightDeclareMaster;

            if( lvDeclareMaster != null )
            {
                Handle( _FinalDestination, lvDeclareMaster );
                return;
            }

            ENetSympholightDeclareMasterResponse lvDeclareMasterResponse = _ENetMessage as ENetSympholightDeclareMasterResponse;

            if( lvDeclareMasterResponse != null )
            {
                Handle( _FinalDestination, lvDeclareMasterResponse );
                return;
            }

            ENetSympholightIdentifyMasterResponse lvIdentifyMaster = _ENetMessage as ENetSympholightIdentifyMasterResponse;

            if( lvIdentifyMaster != null )
            {
                Handle( _FinalDestination, lvIdentifyMaster );
                return;
            }

            ENetSympholightStartMaster lvStartMaster = _ENetMessage as ENetSympholightStartMaster;

            if( lvStartMaster != null )
            {
                Handle( _FinalDestination, lvStartMaster );
                return;
            }

            // A handover notice makes this instance declare itself again (see the parameterless
            // Handle).
            if( _ENetMessage is ENetSympholightReadyForHandover )
            {
                Handle();
                return;
            }

            // With no master known there is nothing to answer, so peers' identify requests are
            // dropped.
            if( _ENetMessage is ENetSympholightIdentifyMasterRequest ) return;

            ENetSympholightPushChange lvPushChange = _ENetMessage as ENetSympholightPushChange;

            if( lvPushChange != null )
            {
                Handle( _FinalDestination, lvPushChange );
                return;
            }

            throw new InvalidOperationException( "Received MessageType: " + _ENetMessage.GetType().Name + $"\r\nNot expected in State {GetType().Name} in Thread '{Thread.CurrentThread.Name}'." );
        }

        /// <summary>
        /// Copies the pending timeout events into a new list, in the SortedList's ascending key
        /// order, and lets the transaction manager process all of them at once.
        /// </summary>
        public override void HandleTimerTicked( SortedList<UInt64, OOB> _timeoutEvents )
        {
            TransactionManager.JustInTime( new List<OOB>( _timeoutEvents.Values ) );
        }

        /// <summary>
        /// Any change to the watched Guid list runs the election again; being sealed, derived
        /// states can't change this.
        /// </summary>
        public sealed override void HandleListChangedEvent( ListChangedEventArgs<Guid> _args )
        {
            this.HandlePriorityChanged();
        }

        /// <summary>
        /// EOB's constructor throws unless MasterInterface has a device, and this state's
        /// constructor clears MasterInterface. This move therefore only works after a handler has
        /// recorded a remote master.
        /// </summary>
        public override void CooperationStart()
        {
            MoveToState( this.TransactionManager, new EOB( this.TransactionManager ) );
        }


        #region State Move Methods

        /// <summary>
        /// EOB reaches forwarding by creating a BOB, so in this state the move has nothing to do.
        /// </summary>
        public override void MoveToStateForwarding()
        {
        }

        public override void MoveToStateScheduling()
        {
            MoveToState( this.TransactionManager, new SJB( this.TransactionManager ) );
        }

        public override void MoveToStateData()
        {
            MoveToState( this.TransactionManager, new YOB( this.TransactionManager ) );
        }

        #endregion


        #region ENet2 Message Creation

        /// <summary>
        /// One election round. The identify timer is restarted before anything can fail. If the
        /// device lookup throws, or a peer lookup throws and the method returns after logging, a
        /// new round still follows after 10 s.
        /// </summary>
        internal void HandlePriorityChanged()
        {
            // Stopping both timers first keeps a declaration from an earlier round from winning by
            // timeout while this round runs.
            this.identifyMasterTimer.Stop();
            this.declareMasterTimer.Stop();

            this.identifyMasterTimer.Start();

            CooperationDevice lvSelfDevice = this.TransactionManager.CooperationManager.ManagedCooperationDevice.CooperationDevice;

            if( lvSelfDevice == null )
                throw new InvalidOperationException( "CooperationManager.CooperationDevice.CooperationDevice has not been initialized." );

            HJB lvTimeSynchronizationDesiredMasterRequest;

            if( !lvSelfDevice.TryGetStartCooperationMessage( this.TransactionManager.FeatureType.ToString(), out lvTimeSynchronizationDesiredMasterRequest ) )
                throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' can't find Message for FeatureType '{this.TransactionManager.FeatureType}'." );

            // Set to true as soon as one peer outranks this instance, that is, when SelfIsBetter
            // returns true for it. Peers that are offline, are not show elements, are this
            // instance, or have no start message for this feature are skipped.
            Boolean lvCheckDesiredMasters = false;

            foreach( ManagedCooperationDevice lvManagedDevice in this.TransactionManager.CooperationManager.InstancesManager.GetSympholightInstances() )
                if( lvManagedDevice.IsOnline && lvManagedDevice.IsShowElement && !lvManagedDevice.IsSelf )
                {
                    try
                    {
                        HJB lvProfile;

                        if( lvManagedDevice.CooperationDevice.TryGetStartCooperationMessage( this.TransactionManager.FeatureType.ToString(), out lvProfile ) )
                            if( SelfIsBetter( lvTimeSynchronizationDesiredMasterRequest.Priority, lvSelfDevice.RevisionNumber,
                                              lvSelfDevice.Guid,
                                              lvProfile.Priority,
                                              lvManagedDevice.CooperationDevice.RevisionNumber,
                                              lvManagedDevice.CooperationDevice.HardwareId,
                                              lvManagedDevice.CooperationDevice.Name ) )
                                lvCheckDesiredMasters = true;
                    }
                    catch( InvalidOperationException e )
                    {
                        logger.Error( e );

                        // Gives up the round without sending anything; the restarted identify
                        // timer retries it.
                        return;
                    }
                }

            // An outranked instance asks on multicast who the master is. Otherwise it declares
            // itself with its priority, device revision and data revision, and waits 5 s for
            // objections.
            if( lvCheckDesiredMasters )
            {
                ENetSympholightIdentifyMasterRequest lvIdentifyMasterReq =
                    ENet2MessageCreator.CreateENetSympholightIdentifyMasterRequest( this.TransactionManager.CooperationManager.InstanceUid,
                                                                                    Guid.Empty,
                                                                                    this.TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(), (ushort)this.TransactionManager.FeatureType );

                this.TransactionManager.CooperationManager.ENetManager.SendMulticast( lvIdentifyMasterReq );
            }
            else
            {
                ENetSympholightDeclareMaster lvDeclareMaster =
                    ENet2MessageCreator.CreateENetSympholightDeclareMaster( this.TransactionManager.CooperationManager.InstanceUid,
                                                                            Guid.Empty,
                                                                            this.TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(),
                                                                            lvTimeSynchronizationDesiredMasterRequest.Priority,
                                                                            this.TransactionManager.CooperationManager.ManagedCooperationDevice.CooperationDevice.RevisionNumber,
                                                                            this.TransactionManager.Revision, (ushort)this.TransactionManager.FeatureType );

                this.TransactionManager.CooperationManager.ENetManager.SendMulticast( lvDeclareMaster );

                // Only this path arms the declare timer, and its expiry is what makes this
                // instance master.
                this.declareMasterTimer.Start();
            }
        }

        #endregion


        #region Eventing

        /// <summary>
        /// Runs on a timer thread. Stopping the identify timer keeps a further round from
        /// restarting the election after this instance has claimed the role.
        /// </summary>
        private void HandleTimerDeclareMaster( Object sender, System.Timers.ElapsedEventArgs e )
        {
            this.identifyMasterTimer.Stop();

            //
            // Declare Timeout reached. We win.
            //

            this.TransactionManager.MasterId        = this.TransactionManager.CooperationManager.InstanceUid;
            // MasterInterface stays null because the master is this instance itself, not a remote
            // interface.
            this.TransactionManager.MasterInterface = null;
            // StartMaster reuses the last sent transaction number, normally the one carried by the
            // declaration that just went unanswered, instead of drawing a new one.
            this.TransactionManager.CooperationManager.ENetManager.SendMulticast( ENet2MessageCreator.CreateENetSympholightStartMaster( this.TransactionManager.CooperationManager.InstanceUid, Guid.Empty, this.TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber(), (ushort)this.TransactionManager.FeatureType ) );
            MoveToStateScheduling();
        }

        //
        // IdentifyMaster Request Timeout reached 
        //
        private void HandleTimerIdentifyMaster( Object sender, System.Timers.ElapsedEventArgs e )
        {
            HandlePriorityChanged();
        }

        //
        // Time Synchronization Manager enabled ( Time Synchronization Master from Scheduler or Simulation )
        //
        private void HandleTSSChanged( Object sender, EventArgs e )
        {
            if( TransactionManager.CooperationManager.TimeSynchronization.IsTimeSynchronizationMaster )
            {
                HandlePriorityChanged();
            }
        }

        #endregion


        #region Receive Handlers

        /// <summary>
        /// Without a master, no change can be accepted, so every push gets Error/NoMaster. Sender
        /// and target are swapped and the transaction number is echoed so the pusher can match the
        /// reply. Nothing is sent when the destination has no SympholightRemoteENet2Device.
        /// </summary>
        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightPushChange _ENetSympholightPushChange )
        {
            ENetSympholightPushChangeResponse lvPushChangeResponse =
                ENet2MessageCreator.CreateENetSympholightPushChangeResponse( _ENetSympholightPushChange.TargetInstanceId,
                                                                             _ENetSympholightPushChange.SenderInstanceId,
                                                                             _ENetSympholightPushChange.TransactionNumber,
                                                                             CooperationResponseStatus.Error,
                                                                             PushChangeResponseErrorCode.NoMaster, (ushort)this.TransactionManager.FeatureType );

            (_FinalDestination?.Device as SympholightRemoteENet2Device)?.SendMessage( lvPushChangeResponse, null );
        }

        //
        // The most complicated process inside this method. In this function we decide who wins and who looses the 
        // role of the time synchronization master.
        //
        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightDeclareMaster _ENetSympholightDeclareMaster )
        {
            if( TransactionManager.CooperationManager.ManagedCooperationDevice == null )
                throw new NullReferenceException( "CooperationManager.CooperationDevice has not been initialized." );

            CooperationDevice lvDevice = TransactionManager.CooperationManager.ManagedCooperationDevice.CooperationDevice;

            if( lvDevice == null )
                throw new NullReferenceException( "CooperationManager.CooperationDevice.CooperationDevice has not been initialized." );

            // The local side is this instance's priority, device revision and Uid; the remote side
            // is the declaration's Priority, PerformanceIndicator and SenderInstanceId. A true
            // result means the sender outranks this instance.
            if( !lvDevice.TryGetStartCooperationMessage( this.TransactionManager.FeatureType.ToString(), out HJB lvHJB ) )
                throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' can't find Message for FeatureType '{this.TransactionManager.FeatureType}'." );

            // Check if we win or if the sender wins.
            if( SelfIsBetter( lvHJB.Priority, lvDevice.RevisionNumber, TransactionManager.CooperationManager.InstanceUid, _ENetSympholightDeclareMaster.Priority, _ENetSympholightDeclareMaster.PerformanceIndicator, _ENetSympholightDeclareMaster.SenderInstanceId, _FinalDestination.Name ) )
            {
                // If the sender outranks this instance but carries an older data revision, it is
                // told data is missing. With an equal or newer revision no reply is sent, so the
                // sender's declare timer can expire and make it master. Example: own Revision 12
                // against a declared 9 gives DataTransactionMissing.
                if( this.TransactionManager.Revision > _ENetSympholightDeclareMaster.Revision )
                {
                    // The sender wins but our data is more recent -> Reset DataTransaction negotiation.
                    ENetSympholightDeclareMasterResponse lvResponse =
                        ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse( TransactionManager.CooperationManager.InstanceUid, _ENetSympholightDeclareMaster.SenderInstanceId,
                                                                                        _ENetSympholightDeclareMaster.TransactionNumber,
                                                                                        CooperationResponseStatus.Error,
                                                                                        DeclareMasterResponseErrorCode.DataTransactionMissing, (ushort)this.TransactionManager.FeatureType );

                    this.TransactionManager.ENetSend( _FinalDestination, lvResponse, this.sendDelay );
                }
            }
            else
            {
                // we win - cancel DataTransaction Negotiation.
                ENetSympholightDeclareMasterResponse lvResponse =
                    ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse( TransactionManager.CooperationManager.InstanceUid, _ENetSympholightDeclareMaster.SenderInstanceId,
                                                                                    _ENetSympholightDeclareMaster.TransactionNumber,
                                                                                    CooperationResponseStatus.Error,
                                                                                    DeclareMasterResponseErrorCode.NotAuthorized, (ushort)this.TransactionManager.FeatureType );

                // A receiver running this state stops its declare timer when this reply matches
                // its transaction, so it can no longer win against this instance by timeout.
                this.TransactionManager.ENetSend( _FinalDestination, lvResponse, this.sendDelay );
            }
        }

        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightDeclareMasterResponse _ENetSympholightDeclareMasterResponse )
        {
            // Only replies to this instance's latest transaction count; stale replies are logged
            // and dropped. A matching reply of any code stops the declare timer, and the identify
            // timer still runs a new round after 10 s unless a master is found first.
            // NotAuthorized triggers nothing more.
            if( _ENetSympholightDeclareMasterResponse.TransactionNumber != TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber() )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_ENetSympholightDeclareMasterResponse.GetType()} in respond to a wrong transaction. " +
                              $"Recveived '{_ENetSympholightDeclareMasterResponse.TransactionNumber}' expected '{TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber()}'." );
                return;
            }

            this.declareMasterTimer.Stop();

            if( _ENetSympholightDeclareMasterResponse.ErrorCode != DeclareMasterResponseErrorCode.NotAuthorized )
            {
                // A responder with newer data objected, so this instance asks who the master is,
                // under a new transaction number.
                if( _ENetSympholightDeclareMasterResponse.ErrorCode == DeclareMasterResponseErrorCode.DataTransactionMissing )
                {
                    ENetSympholightIdentifyMasterRequest lvIdentifyMaster =
                        ENet2MessageCreator.CreateENetSympholightIdentifyMasterRequest( TransactionManager.CooperationManager.InstanceUid,
                                                                                        Guid.Empty,
                                                                                        TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(),
                                                                                        (ushort)this.TransactionManager.FeatureType );

                    this.TransactionManager.CooperationManager.ENetManager.SendMulticast( lvIdentifyMaster );
                }
                else
                {
                    // MasterExists records the responder as master but stays in this state; other
                    // error codes are ignored.
                    if( _ENetSympholightDeclareMasterResponse.ErrorCode == DeclareMasterResponseErrorCode.MasterExists )
                    {
                        TransactionManager.MasterId        = _ENetSympholightDeclareMasterResponse.SenderInstanceId;
                        TransactionManager.MasterInterface = _FinalDestination;
                    }
                }
            }
        }

        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightIdentifyMasterResponse _ENetSympholightIdentifyMasterResponse )
        {
            // Both timers stop even when the transaction number does not match. The mismatch is
            // only logged, and the sender is still taken as master before the move to YOB.
            this.identifyMasterTimer.Stop();
            this.declareMasterTimer.Stop();

            if( _ENetSympholightIdentifyMasterResponse.TransactionNumber != TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber() )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_ENetSympholightIdentifyMasterResponse.GetType()} in respond to a wrong transaction. " +
                              $"Recveived '{_ENetSympholightIdentifyMasterResponse.TransactionNumber}' expected '{TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber()}'." );
            }

            TransactionManager.MasterId        = _ENetSympholightIdentifyMasterResponse.SenderInstanceId;
            TransactionManager.MasterInterface = _FinalDestination;
            MoveToStateData();
        }

        /// <summary>
        /// Another instance claimed the role; it is recorded as master and the move to YOB follows.
        /// </summary>
        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightStartMaster _ENetSympholightStartMaster )
        {
            this.identifyMasterTimer.Stop();
            this.identifyMasterTimer.Stop();

            TransactionManager.MasterId        = _ENetSympholightStartMaster.SenderInstanceId;
            TransactionManager.MasterInterface = _FinalDestination;
            MoveToStateData();
        }

        /// <summary>
        /// Answer to a handover notice: multicasts a fresh declaration under a new transaction
        /// number and starts the identify timer rather than the declare timer.
        /// </summary>
        private void Handle()
        {
            HJB lvTimeSynchronizationDesiredMasterRequest;

            if( !TransactionManager.CooperationManager.ManagedCooperationDevice.CooperationDevice.TryGetStartCooperationMessage( this.TransactionManager.FeatureType.ToString(), out lvTimeSynchronizationDesiredMasterRequest ) )
                throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' can't find Message for FeatureType '{this.TransactionManager.FeatureType}'." );

            ENetSympholightDeclareMaster lvDeclareMaster =
                ENet2MessageCreator.CreateENetSympholightDeclareMaster( TransactionManager.CooperationManager.InstanceUid,
                                                                        Guid.Empty,
                                                                        TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(),
                                                                        lvTimeSynchronizationDesiredMasterRequest.Priority,
                                                                        TransactionManager.CooperationManager.ManagedCooperationDevice.CooperationDevice.RevisionNumber,
                                                                        TransactionManager.Revision, (ushort)this.TransactionManager.FeatureType );
            TransactionManager.CooperationManager.ENetManager.SendMulticast( lvDeclareMaster );

            this.identifyMasterTimer.Start();
        }

        //
        // Determine if we or the remote interface wins.
        //
        private Boolean SelfIsBetter(uint _LocalPriority, uint _LocalRevision, Guid _LocalHardwareId, uint _RemotePriority, uint _RemoteRevision, Guid _RemoteHardwareId, String _RemoteName)
        {
            // Returns true when the remote side ranks higher. A larger priority wins, then a
            // larger revision, then a larger Guid hash, and equal hashes also go to the remote
            // side. Examples: priorities 3 vs 5 give true; priorities both 4 with revisions 7 vs 2
            // give false; all equal with hashes 10 vs 20 give true.
            if( _LocalPriority > _RemotePriority )
                return false;
            if( _LocalPriority < _RemotePriority )
                return true;
            
            if( _LocalPriority.Equals( _RemotePriority ) )
            {
                if( _LocalRevision > _RemoteRevision )
                    return false;
                if( _LocalRevision < _RemoteRevision )
                    return true;
                if( _LocalRevision == _RemoteRevision )
                {
                    if( _LocalHardwareId.GetHashCode() > _RemoteHardwareId.GetHashCode() ) return false;
                    return true;
                }
            }

            throw new InvalidOperationException( GetType().Name + " " + "in Thread '" + Thread.CurrentThread.Name + "' DeterminePriority fails." );
        }

        #endregion
    }
}
