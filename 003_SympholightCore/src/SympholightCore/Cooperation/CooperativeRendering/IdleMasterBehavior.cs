using System;
using System.Collections.Generic;
using System.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.CooperativeRendering
{
    /// <summary>
    /// Class represents the behavior of a configuration synchronization master.
    /// </summary>
    internal class IdleMasterBehavior : MasterMode.MasterBehavior
    {
        private bool disposed;

        /// <summary>
        /// Creates a new object of the class.
        /// </summary>
        /// <param name="manager">The synchronization manager.</param>
        public IdleMasterBehavior(MasterMode manager) : base(manager)
        {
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
                disposed = true;
            }
        }

        /// <summary>
        /// Indicates a synchronization cycle has just been completed.
        /// </summary>
        public void NotifyPostSynchronization(MasterMode manager)
        {
            // A slave or non-current revision after a finished cycle restarts work by enqueuing an
            // empty event list, which switches this behavior to the active master.
            if (!manager.Manager.IsCurrent())
            {
                EnqueueOutdatedCooperationEvent(new SortedList<ulong, CooperationEvent>());
            }
        }

        /// <summary>
        /// Processes the local cooperation events.
        /// </summary>
        public override void ProcessLocalCooperationEvents()
        {
            // Local events are processed only while the active master behavior is set, so reaching
            // this in the idle state means the mode dispatch went wrong.
            throw new InvalidOperationException("Master cannot receive local cooperation events. Type: " +
                                                GetType().Name);
        }

        /// <summary>
        /// Notifies a message from a cooperation-capable device in the device association.
        /// </summary>
        /// <param name="interface">The device that sent the notification.</param>
        /// <param name="message">The message that was received.</param>
        public override void NotifyMessage(LiveENet2InterfaceSympholight @interface, IENet2Message message)
        {
            // A declare-master response is the only message tolerated here; anything else that
            // reaches the idle behavior throws.
            if (message is ENetSympholightDeclareMasterResponse)
            {
                return;
            }

            throw new InvalidOperationException("Unexpected message " + message.GetType().Name + " received while in " +
                                                GetType().Name + " state. Thread-ID: " +
                                                Thread.CurrentThread.Name);
        }

        /// <summary>
        /// Notifies a master declaration message from a cooperation-capable device in the device association.
        /// </summary>
        /// <param name="interface">The device that sent the notification.</param>
        /// <param name="message">The message that was received.</param>
        public override void NotifyMasterDeclarationMessage(LiveENet2InterfaceSympholight @interface, ENetSympholightDeclareMaster message)
        {
            // A competing master won the declaration checks, so any pending handover is dropped
            // before the mode becomes slave.
            owner.InstanceWaitingForHandover = null;
            owner.SetModeToSlave();
        }

        /// <summary>
        /// Enqueues a list of local cooperation events.
        /// </summary>
        /// <param name="updatingEvents">List of update events.</param>
        public override void EnqueueOutdatedCooperationEvent(SortedList<ulong, CooperationEvent> updatingEvents)
        {
            // The behavior switch must come first so the owner forwards the events to the new
            // active behavior rather than back to this one.
            SetModeToMaster();
            owner.EnqueueOutdatedCooperationEvent(updatingEvents);
        }

        /// <summary>
        /// Triggers the behavior of the mode.
        /// </summary>
        public override void OnActivate()
        {
        }

        /// <summary>
        /// Switches to the active master behavior.
        /// </summary>
        public override void SetModeToMaster()
        {
            // Replacing the behavior disposes this instance, so nothing may touch its state after
            // this call.
            SetMode(owner, new ActiveMasterBehavior(owner));
        }
    }
}
