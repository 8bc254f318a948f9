/*
 * Downloads the current data set from the known master and applies it before forwarding resumes.
 * The constructor requests the first packet. Each update response is checked, stored in order and
 * answered with a request for the next packet. After the last packet, this state confirms
 * completion, rebuilds the model from the joined packets, applies it and moves to BOB. Data sets
 * published during the download are acknowledged and held, and each one the master then accepts is
 * queued and applied after the downloaded snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace A
{
    /// <summary>
    /// State entered from BOB.CooperationStart; it needs LOB's MasterInterface to point at the
    /// master already.
    /// </summary>
    internal class EOB : LOB.WOB
    {
        #region Private Attributes

        /// <summary>
        /// Models parsed from published data sets that the master accepted during the download,
        /// applied in arrival order after the snapshot.
        /// </summary>
        private readonly List<PersistentSynchronizationModel> acceptedModels;

        /// <summary>
        /// Latest published data set that passed its checksum. A newer one replaces it, and an
        /// ApplyAccept only takes effect when its transaction number matches this set's.
        /// </summary>
        private ENetSympholightPublishDataSet pendingPublishDataSet;

        /// <summary>
        /// Stays null until the first update response arrives; entry i then holds packet i.
        /// </summary>
        private List<byte[]> receivedPackets;

        /// <summary>
        /// Id of the packet expected next. Check rejects any other id, and the next or repeated
        /// request asks for this id.
        /// </summary>
        private int nextPacketId;

        private bool disposed;

        /// <summary>
        /// Stays -1 until the first update response sets it, so the publish handler's age filter
        /// accepts any non-negative revision before then.
        /// </summary>
        private int revision = -1;

        #endregion


        /// <summary>
        /// Throws unless a master interface with a device is known. The first request sends -1 for
        /// both revision and packet id, since neither is known yet. It goes straight to the
        /// master's device under a new transaction number, which the first response must echo.
        /// </summary>
        public EOB( LOB _TransactionManager )
            : base( _TransactionManager )
        {
            if( _TransactionManager.MasterInterface?.Device == null )
                throw new InvalidOperationException( $"Thread '{Thread.CurrentThread.Name}': {GetType()} has no MasterInterface." );

            this.nextPacketId = 0;

            this.acceptedModels = new List<PersistentSynchronizationModel>();

            ENetSympholightUpdateRequest lvUpdateRequest =
                ENet2MessageCreator.CreateENetSympholightUpdateRequest( _TransactionManager.CooperationManager.InstanceUid,
                                                                        _TransactionManager.MasterId,
                                                                        _TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(),
                                                                        -1,
                                                                        -1, (ushort)_TransactionManager.FeatureType );

            ( _TransactionManager.MasterInterface.Device as SympholightRemoteENet2Device )?.SendMessage( lvUpdateRequest, null );
        }


        #region Protected Methods

        public override void Dispose()
        {
            Dispose( true );
        }

        /// <summary>
        /// Only sets the flag; this state holds no handlers or timers to release.
        /// </summary>
        protected virtual void Dispose( Boolean _Disposing )
        {
            if( !this.disposed )
            {
                this.disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// State time plays no part in the download, so it is ignored.
        /// </summary>
        public override void HandleStateTime( ulong _Time ) { }

        /// <summary>
        /// Time suggestions and push-change replies are dropped during the download; any other
        /// unlisted type throws NotSupportedException.
        /// </summary>
        public override void HandleReceivedMessage( LiveENet2InterfaceSympholight _FinalDestination, IENet2Message _ENetMessage )
        {
            if( _ENetMessage is ENetSympholightSuggestTime ) return;

            if( _ENetMessage is ENetSympholightPushChangeResponse ) return;

            ENetSympholightUpdateResponse lvUpdateResponse = _ENetMessage as ENetSympholightUpdateResponse;

            if( lvUpdateResponse != null )
            {
                Handle( _FinalDestination, lvUpdateResponse );
                return;
            }

            ENetSympholightPublishDataSet lvPublishDataSet = _ENetMessage as ENetSympholightPublishDataSet;

            if( lvPublishDataSet != null )
            {
                Handle( _FinalDestination, lvPublishDataSet );
                return;
            }

            ENetSympholightApplyAccept lvApplyAccept = _ENetMessage as ENetSympholightApplyAccept;

            if( lvApplyAccept != null )
            {
                Handle( lvApplyAccept );
                return;
            }


            throw new NotSupportedException( "Received MessageType: " + _ENetMessage.GetType().Name + $"\r\nNot expected in State {GetType().Name} in Thread '{Thread.CurrentThread.Name}'." );
        }

        /// <summary>
        /// Timeouts, list changes and cooperation start are ignored while downloading;
        /// ProcessTimeoutEvents is called once the download completes.
        /// </summary>
        public override void HandleTimerTicked( SortedList<UInt64, OOB> _timeoutEvents )
        {
        }

        public override void HandleListChangedEvent( ListChangedEventArgs<Guid> _args )
        {
        }

        public override void CooperationStart()
        {
        }


        #region State Move Methods

        public override void MoveToStateForwarding()
        {
            MoveToState( this.TransactionManager, new BOB( this.TransactionManager ) );
        }

        public override void MoveToStateScheduling()
        {
            // From this state only the forwarding state can be reached.
            throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' has no relation to {GetType()}." );
        }

        public override void MoveToStateData()
        {
            throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' has no relation to {GetType()}." );
        }

        #endregion


        #region Receive Handlers

        private void Handle( ENetSympholightApplyAccept _ENetSympholightApplyAccept )
        {
            // The held data set is parsed into a model only when the master's accept carries its
            // transaction number. If nothing is held, the null comparison is false and the accept
            // is ignored.
            if( _ENetSympholightApplyAccept.TransactionNumber == this.pendingPublishDataSet?.TransactionNumber )
            {
                this.acceptedModels.Add( this.TransactionManager.CooperationManager.DataSynchronization.ModelManager.CreateModelFromStream( new MemoryStream( this.pendingPublishDataSet.DataSet ) ) );
            }
        }

        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightUpdateResponse _ENetSympholightUpdateResponse )
        {
            // The first response starts the collection and adopts the master's revision, which
            // every later packet must match.
            if( this.receivedPackets == null )
            {
                this.receivedPackets = new List<byte[]>();
                this.revision = _ENetSympholightUpdateResponse.Revision;
            }

            if( Check( _ENetSympholightUpdateResponse ) )
            {
                // Check requires PacketId to equal nextPacketId, so the id normally equals the
                // count and the packet is appended; the index path overwrites a slot that already
                // exists.
                if( _ENetSympholightUpdateResponse.PacketId < this.receivedPackets.Count )
                    this.receivedPackets[(int)_ENetSympholightUpdateResponse.PacketId] = _ENetSympholightUpdateResponse.Data;
                else
                    this.receivedPackets.Add( _ENetSympholightUpdateResponse.Data );

                this.nextPacketId++;

                // Example: with PacketCount 3, packets 0 and 1 each trigger a request for the next
                // id, and packet 2 completes the download.
                if( _ENetSympholightUpdateResponse.PacketId == _ENetSympholightUpdateResponse.PacketCount - 1 )
                {
                    // The completion message echoes the last transaction number and the revision.
                    // It is sent before the models are built, so the master is told even when
                    // joining the packets fails and is only logged.
                    ENetSympholightUpdateComplete lvUpdateComplete =
                        ENet2MessageCreator.CreateENetSympholightUpdateComplete( _ENetSympholightUpdateResponse.TargetInstanceId,
                                                                                 _ENetSympholightUpdateResponse.SenderInstanceId,
                                                                                 this.TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber(),
                                                                                 this.revision, (ushort)this.TransactionManager.FeatureType );

                    (_FinalDestination.Device as SympholightRemoteENet2Device)?.SendMessage( lvUpdateComplete, null );

                    this.CreateModels( _ENetSympholightUpdateResponse.TotalLength );

                    // Accepted published sets are applied after the snapshot, so their changes
                    // land on top of it.
                    this.ApplyChangesToWorkingDataSet();

                    this.MoveToStateForwarding();

                    this.TransactionManager.ProcessTimeoutEvents( null );
                }
                else
                {
                    // Each new packet request draws a fresh transaction number, which the next
                    // response must carry.
                    ENetSympholightUpdateRequest lvUpdateRequest =
                        ENet2MessageCreator.CreateENetSympholightUpdateRequest( _ENetSympholightUpdateResponse.TargetInstanceId,
                                                                                _ENetSympholightUpdateResponse.SenderInstanceId,
                                                                                this.TransactionManager.DataTransactionNumberProvider.NextTransactionNumber(), this.revision, this.nextPacketId, (ushort)this.TransactionManager.FeatureType );

                    (_FinalDestination.Device as SympholightRemoteENet2Device)?.SendMessage( lvUpdateRequest, null );
                }
            }
            else
            {
                // A rejected packet is requested again with the same transaction number and packet
                // id, so a correct resend passes Check's transaction test.
                ENetSympholightUpdateRequest lvRepeatRequest =
                    ENet2MessageCreator.CreateENetSympholightUpdateRequest( _ENetSympholightUpdateResponse.TargetInstanceId,
                                                                            _ENetSympholightUpdateResponse.SenderInstanceId,
                                                                            this.TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber(), this.revision, this.nextPacketId, (ushort)this.TransactionManager.FeatureType );

                (_FinalDestination.Device as SympholightRemoteENet2Device)?.SendMessage( lvRepeatRequest, null );
            }
        }

        private void Handle( LiveENet2InterfaceSympholight _FinalDestination, ENetSympholightPublishDataSet _ENetSympholightPublishDataSet )
        {
            // Sets older than the downloaded revision are dropped without a reply. Every other set
            // gets an answer: DataCheckSumWrong when its CRC32 does not match, otherwise Success,
            // after which it becomes the held set.
            if( _ENetSympholightPublishDataSet.Revision < this.revision )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received old ENetSympholightPublishDataSet. Revision  '{_ENetSympholightPublishDataSet.Revision}' doesn't fit '{this.revision}'." );
                return;
            }

            if( _ENetSympholightPublishDataSet.Checksum != Crc32.Compute( _ENetSympholightPublishDataSet.DataSet ) )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received corrupted ENetSympholightPublishDataSet." );

                ENetSympholightPublishDataSetResponse resp =
                    ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse( this.TransactionManager.CooperationManager.InstanceUid,
                                                                                     _ENetSympholightPublishDataSet.SenderInstanceId,
                                                                                     _ENetSympholightPublishDataSet.TransactionNumber,
                                                                                     CooperationResponseStatus.Error,
                                                                                     PublishDataSetResponseErrorCode.DataCheckSumWrong,
                                                                                     0, (ushort)this.TransactionManager.FeatureType );

                (_FinalDestination.Device as SympholightRemoteENet2Device)?.SendMessage( resp, null );
            }
            else
            {
                ENetSympholightPublishDataSetResponse lvPublishDataSetResp =
                    ENet2MessageCreator.CreateENetSympholightPublishDataSetResponse( this.TransactionManager.CooperationManager.InstanceUid,
                                                                                     _ENetSympholightPublishDataSet.SenderInstanceId,
                                                                                     _ENetSympholightPublishDataSet.TransactionNumber,
                                                                                     CooperationResponseStatus.Success,
                                                                                     PublishDataSetResponseErrorCode.None, 0, (ushort)this.TransactionManager.FeatureType );

                (_FinalDestination.Device as SympholightRemoteENet2Device)?.SendMessage( lvPublishDataSetResp, null );

                this.pendingPublishDataSet = _ENetSympholightPublishDataSet;
            }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Applies the accepted models in the order they were accepted.
        /// </summary>
        private void ApplyChangesToWorkingDataSet()
        {
            foreach( PersistentSynchronizationModel lvModel in this.acceptedModels ) ApplyModelToModel( lvModel.Commands );
        }

        /// <summary>
        /// Joins the packets in id order and applies the result only if every slot is filled and
        /// the byte total equals _TotalLength; otherwise it logs and returns with nothing applied.
        /// Example: packets of 1000, 1000 and 412 bytes need a _TotalLength of 2412.
        /// </summary>
        private void CreateModels( UInt32 _TotalLength )
        {
            Int64 lvReceivedLength = 0;

            foreach( byte[] lvBuffer in this.receivedPackets )
            {
                if( lvBuffer == null )
                {
                    logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received incomplete data set." );
                    return;
                }

                lvReceivedLength += lvBuffer.Length;
            }

            if( lvReceivedLength != _TotalLength )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received data set of wrong length. " +
                              $"Received '{lvReceivedLength}' expected '{_TotalLength}'." );
                return;
            }

            byte[] lvModelBuffer = new byte[lvReceivedLength];

            Int32 lvCurrentPosition = 0;

            foreach( byte[] lvBuffer in this.receivedPackets )
            {
                Buffer.BlockCopy( lvBuffer, 0, lvModelBuffer, lvCurrentPosition, lvBuffer.Length );

                lvCurrentPosition += lvBuffer.Length;
            }

            PersistentSynchronizationModel lvTimeSynchronizationModel =
                this.TransactionManager.CooperationManager.DataSynchronization.ModelManager.CreateModelFromStream( new MemoryStream( lvModelBuffer ) );

            ApplyModelToModel( lvTimeSynchronizationModel.Commands );
        }

        /// <summary>
        /// Each command goes to the applier that TimeSync finds for its runtime type. A missing
        /// applier or a failed EvaluateModel throws, and commands applied earlier in the list stay
        /// applied.
        /// </summary>
        private void ApplyModelToModel( List<PersistentSynchronizationCommand> _Commands )
        {
            foreach( PersistentSynchronizationCommand command in _Commands )
            {
                if( this.TransactionManager.TimeSync( command.GetType(), out TOB lvCurrApplier ) )
                {
                    if( lvCurrApplier.EvaluateModel( command ) )
                        lvCurrApplier.ApplyModel();
                    else
                        throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' has no relation to {lvCurrApplier.GetType()} \r\nCommand Type {command.GetType()}." );
                }
                else
                    throw new InvalidOperationException( $"{GetType().Name} for Thread '{Thread.CurrentThread.Name}' can't handle commad type {command.GetType()}." );
            }
        }

        /// <summary>
        /// A wrong transaction number fails the packet at once. The other five checks all run, so
        /// each problem is logged, and any one of them fails the packet.
        /// </summary>
        private Boolean Check( ENetSympholightUpdateResponse _UpdateResponse )
        {
            Boolean lvRetVal = true;

            if( _UpdateResponse.TransactionNumber != this.TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber() )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_UpdateResponse.GetType()} in respond to a wrong transaction. " +
                              $"Recveived '{_UpdateResponse.TransactionNumber}' expected '{this.TransactionManager.DataTransactionNumberProvider.LastSendTransactionNumber()}'." );
                return false;
            }

            if( _UpdateResponse.Data.Length != _UpdateResponse.Length )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received ENetSympholightUpdateResponse of wrong length." );
                lvRetVal = false;
            }

            if( _UpdateResponse.Checksum != Crc32.Compute( _UpdateResponse.Data ) )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received corrupted {_UpdateResponse.GetType()}." );
                lvRetVal = false;
            }

            if( _UpdateResponse.Revision != this.revision )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_UpdateResponse.GetType()} containing wrong revision." );
                lvRetVal = false;
            }

            if( _UpdateResponse.PacketId >= _UpdateResponse.PacketCount )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_UpdateResponse.GetType()} containing wrong PacketId." );
                lvRetVal = false;
            }

            if( _UpdateResponse.PacketId != this.nextPacketId )
            {
                logger.Error( $"Thread '{Thread.CurrentThread.Name}': {GetType().Name} received {_UpdateResponse.GetType()} wrongly sequenced." +
                              $"Received '{_UpdateResponse.PacketId}' expected '{this.nextPacketId}'." );
                lvRetVal = false;
            }

            return lvRetVal;
        }

        #endregion
    }
}
