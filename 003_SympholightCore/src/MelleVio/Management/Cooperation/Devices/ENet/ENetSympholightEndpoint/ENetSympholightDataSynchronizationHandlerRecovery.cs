using System;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// A slave whose revision differs from the master's takes over the master's whole model,
    /// packet by packet, applies it, tells the master and goes on as slave.
    /// </summary>
    internal class ENetSympholightDataSynchronizationHandlerRecovery : ENetSympholightDataSynchronizationHandlerBase.Role
    {
        /// <summary>
        /// After so many unanswered requests the master is taken as gone.
        /// </summary>
        private const int MaximumRepetitions = 10;

        private readonly MemoryStream received = new MemoryStream();
        private System.Timers.Timer requestTimer;
        private ENetSympholightUpdateRequest request;
        private int repetitions;
        private bool disposed;

        public ENetSympholightDataSynchronizationHandlerRecovery(ENetSympholightDataSynchronizationHandlerBase handler)
            : base(handler)
        {
            this.requestTimer = new System.Timers.Timer(500) { AutoReset = false };
            this.requestTimer.Elapsed += this.RequestTimedOut;
        }

        public override void Dispose()
        {
            if (!this.disposed)
            {
                this.requestTimer.Elapsed -= this.RequestTimedOut;
                this.requestTimer.Stop();
                this.requestTimer.Dispose();
                this.received.Dispose();
                this.disposed = true;
            }
        }

        public override void Activate()
        {
            // revision and packet id -1: a new transfer of the master's current model
            this.Request(-1, -1);
        }

        public override void Deactivate()
        {
            this.requestTimer.Stop();
        }

        private void Request(int revision, int packetId)
        {
            this.request = ENet2MessageCreator.CreateENetSympholightUpdateRequest(this.Handler.CooperationManager.InstanceUid, this.Handler.MasterId, this.Handler.DataTransactionNumberProvider.Next(), revision, packetId, (ushort)this.Handler.HandlerType);
            ENetSympholightDataSynchronizationHandlerBase.Send(this.Handler.MasterInterface, this.request);
            this.requestTimer.Start();
        }

        private void RequestTimedOut(object sender, ElapsedEventArgs e)
        {
            lock (this.Handler.SyncRoot)
            {
                if (this.disposed || this.Handler.CurrentRole != this)
                {
                    return;
                }

                if (++this.repetitions >= MaximumRepetitions)
                {
                    this.Handler.CooperationManager.CooperationManagement.PeerDied(this.Handler.MasterId);
                    this.LetMasterElect();
                    return;
                }

                ENetSympholightDataSynchronizationHandlerBase.Send(this.Handler.MasterInterface, this.request);
                this.requestTimer.Start();
            }
        }

        public override void StateChanged(ulong ticksPosition)
        {
        }

        public override void DataAvailable(LiveENet2InterfaceSympholight receivedOn, IENet2Message message)
        {
            switch (message)
            {
                case ENetSympholightUpdateResponse response:
                    this.ProcessMessage(response);
                    return;
                case ENetSympholightStartMaster startMaster:
                    // another master: its model
                    this.Handler.MasterId = startMaster.SenderInstanceId;
                    this.Handler.MasterInterface = receivedOn;
                    this.received.SetLength(0);
                    this.repetitions = 0;
                    this.Request(-1, -1);
                    return;
                default:
                    // the master repeats its data sets until this instance follows as slave
                    return;
            }
        }

        private void ProcessMessage(ENetSympholightUpdateResponse response)
        {
            if (response.TransactionNumber != this.request.TransactionNumber)
            {
                return;
            }

            this.requestTimer.Stop();
            this.repetitions = 0;
            if (response.Checksum != Crc32.Compute(response.Data))
            {
                this.Request(this.request.Revision, this.request.PacketId);
                return;
            }

            if (response.PacketId == 0)
            {
                this.received.SetLength(0);
            }

            this.received.Write(response.Data, 0, response.Data.Length);
            if (response.PacketId + 1 < response.PacketCount)
            {
                this.Request(response.Revision, (int)response.PacketId + 1);
                return;
            }

            if (this.received.Length != response.TotalLength)
            {
                this.Request(-1, -1);
                return;
            }

            if (!this.Handler.ApplyModel(this.Handler.Deserialize(this.received.ToArray())))
            {
                Log.Error(string.Format("{0}: the model of revision {1} of master {2} could not be applied.", this.GetType().Name, response.Revision, this.Handler.MasterId));
            }

            this.Handler.Revision = (uint)response.Revision;
            ENetSympholightDataSynchronizationHandlerBase.Send(this.Handler.MasterInterface, ENet2MessageCreator.CreateENetSympholightUpdateComplete(this.Handler.CooperationManager.InstanceUid, this.Handler.MasterId,
                response.TransactionNumber, response.Revision, (ushort)this.Handler.HandlerType));
            this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerSlave(this.Handler));
        }

        public override void DataSetReceived(SortedList<ulong, QueuedSynchronizationCommand> persistentSynchronizationCommand)
        {
            // pushed once this instance is slave again
            this.Handler.AddSynchronizationCommands(new List<QueuedSynchronizationCommand>(persistentSynchronizationCommand.Values));
        }

        public override void PeerChanged(ListChangedEventArgs<Guid> args)
        {
            if (args.Action == ListAction.Remove && args.OldItems.Contains(this.Handler.MasterId))
            {
                this.LetMasterElect();
            }
        }

        public override void RecoverDataSet()
        {
        }

        public override void LetMasterElect()
        {
            this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerElection(this.Handler));
        }
    }
}
