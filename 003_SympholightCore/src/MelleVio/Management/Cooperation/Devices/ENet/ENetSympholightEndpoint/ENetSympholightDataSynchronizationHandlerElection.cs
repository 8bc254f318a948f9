using System;
using System.Collections.Generic;
using System.Timers;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// The instances elect the master of a feature: each declares itself to the partners; a
    /// partner better suited (priority of its affinity, then performance, then id) refuses the
    /// declaration. An instance that no one refused within the election time becomes master and
    /// says so; the others follow the master that starts.
    /// </summary>
    internal class ENetSympholightDataSynchronizationHandlerElection : ENetSympholightDataSynchronizationHandlerBase.Role
    {
        /// <summary>
        /// How long an instance waits for refusals of its declaration, in ms.
        /// </summary>
        private const int ElectionTime = 300;

        /// <summary>
        /// How many election times a refused instance waits for the master to start before it
        /// declares itself again.
        /// </summary>
        private const int MaximumWaits = 10;

        private readonly ENetSympholightDeclareMaster betterDeclaration;
        private System.Timers.Timer electionTimer;
        private uint transactionNumber;
        private bool refused;
        private int waits;
        private bool disposed;

        public ENetSympholightDataSynchronizationHandlerElection(ENetSympholightDataSynchronizationHandlerBase handler)
            : this(handler, null)
        {
        }

        /// <summary>
        /// An election this instance already lost to the given declaration.
        /// </summary>
        public ENetSympholightDataSynchronizationHandlerElection(ENetSympholightDataSynchronizationHandlerBase handler, ENetSympholightDeclareMaster betterDeclaration)
            : base(handler)
        {
            this.betterDeclaration = betterDeclaration;
            this.electionTimer = new System.Timers.Timer(ElectionTime) { AutoReset = false };
            this.electionTimer.Elapsed += this.ElectionTimeElapsed;
        }

        public override void Dispose()
        {
            if (!this.disposed)
            {
                this.electionTimer.Elapsed -= this.ElectionTimeElapsed;
                this.electionTimer.Stop();
                this.electionTimer.Dispose();
                this.disposed = true;
            }
        }

        public override void Activate()
        {
            this.Handler.MasterId = Guid.Empty;
            this.Handler.MasterInterface = null;
            if (this.betterDeclaration != null)
            {
                this.refused = true;
                this.electionTimer.Start();
                return;
            }

            this.Declare();
        }

        public override void Deactivate()
        {
            this.electionTimer.Stop();
        }

        private void Declare()
        {
            this.refused = false;
            this.waits = 0;
            this.transactionNumber = this.Handler.DataTransactionNumberProvider.Next();
            foreach (var partner in this.Handler.GetPartners())
            {
                ENetSympholightDataSynchronizationHandlerBase.Send(partner.Value, ENet2MessageCreator.CreateENetSympholightDeclareMaster(this.Handler.CooperationManager.InstanceUid, partner.Key, this.transactionNumber,
                    this.Handler.Revision, this.Handler.LocalPriority, this.Handler.LocalPerformanceIndicator, (ushort)this.Handler.HandlerType));
            }

            this.electionTimer.Start();
        }

        private void ElectionTimeElapsed(object sender, ElapsedEventArgs e)
        {
            lock (this.Handler.SyncRoot)
            {
                if (this.disposed || this.Handler.CurrentRole != this)
                {
                    return;
                }

                if (!this.refused)
                {
                    this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerMaster(this.Handler));
                    return;
                }

                // refused: the better instance starts as master; if it does not, elect again
                if (++this.waits >= MaximumWaits)
                {
                    this.Declare();
                    return;
                }

                this.electionTimer.Start();
            }
        }

        /// <inheritdoc />
        public override void StateChanged(ulong ticksPosition)
        {
        }

        public override void DataAvailable(LiveENet2InterfaceSympholight receivedOn, IENet2Message message)
        {
            switch (message)
            {
                case ENetSympholightDeclareMasterResponse response:
                    if (response.TransactionNumber == this.transactionNumber && response.ResponseStatus != CooperationResponseStatus.Success)
                    {
                        this.refused = true;
                    }

                    return;
                case ENetSympholightDeclareMaster declaration:
                    if (this.Handler.WinsAgainst(declaration))
                    {
                        ENetSympholightDataSynchronizationHandlerBase.Send(receivedOn, ENet2MessageCreator.CreateENetSympholightDeclareMasterResponse(this.Handler.CooperationManager.InstanceUid, declaration.SenderInstanceId,
                            declaration.TransactionNumber, CooperationResponseStatus.Error, DeclareMasterResponseErrorCode.LowerPriority, (ushort)this.Handler.HandlerType));
                    }
                    else
                    {
                        this.refused = true;
                    }

                    return;
                case ENetSympholightStartMaster startMaster:
                    this.Follow(receivedOn, startMaster.SenderInstanceId, startMaster.Revision, null);
                    return;
                case ENetSympholightPublishDataSet publishDataSet:
                    // a master is at work already
                    this.Follow(receivedOn, publishDataSet.SenderInstanceId, publishDataSet.Revision, message);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Follows the master: as slave when both hold the same revision, else it first recovers
        /// the master's model.
        /// </summary>
        private void Follow(LiveENet2InterfaceSympholight receivedOn, Guid masterId, uint revision, IENet2Message pending)
        {
            this.Handler.MasterId = masterId;
            this.Handler.MasterInterface = receivedOn;
            if (revision == this.Handler.Revision)
            {
                var slave = new ENetSympholightDataSynchronizationHandlerSlave(this.Handler);
                this.SwitchRole(this.Handler, slave);
                if (pending != null)
                {
                    slave.DataAvailable(receivedOn, pending);
                }
            }
            else
            {
                this.RecoverDataSet();
            }
        }

        public override void DataSetReceived(SortedList<ulong, QueuedSynchronizationCommand> persistentSynchronizationCommand)
        {
            // kept until there is a master
            this.Handler.AddSynchronizationCommands(new List<QueuedSynchronizationCommand>(persistentSynchronizationCommand.Values));
        }

        public override void PeerChanged(ListChangedEventArgs<Guid> args)
        {
            if (args.Action == ListAction.Add && !this.refused)
            {
                this.Declare();
            }
        }

        public override void RecoverDataSet()
        {
            this.SwitchRole(this.Handler, new ENetSympholightDataSynchronizationHandlerRecovery(this.Handler));
        }

        public override void LetMasterElect()
        {
            this.Declare();
        }
    }
}
