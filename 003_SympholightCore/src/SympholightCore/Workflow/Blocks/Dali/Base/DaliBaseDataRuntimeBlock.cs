/*
 * Base class for DALI input blocks bound to a single target device. It routes input signals from
 * the target's DALI line engine to the subclass through OnInputSignal. The constructor subscribes,
 * target and live-data changes subscribe again, a target-id change unsubscribes and updates the id
 * filter, and destroy unsubscribes. A subscription is made only when the target's live device is a
 * LiveDaliDevice whose Type equals the subclass's Type. A line engine raises signals for every
 * device on its line, so OnExternalInputSignal passes on only those whose DeviceId matches
 * _externalDeviceId.
 */
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Dali;
using Torverex.Dali.Engine;
using Torverex.Dali.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Base
{
    internal abstract class DaliBaseDataRuntimeBlock :
        SingleTargetRuntimeBlock
    {
        /// <summary>
        /// Supplies line engines by LineEngineId; it must not be null.
        /// </summary>
        private readonly ExternalDaliManager _externalDaliMgr;
        /// <summary>
        /// The id that incoming signals must match; it starts as the constructor's targetId and is
        /// replaced on each target-id change.
        /// </summary>
        private Guid _externalDeviceId;

        public abstract SystemDeviceType Type
        {
            get;
        }

        protected abstract void OnInputSignal(DaliInputSignalEventArgs e);

        protected DaliBaseDataRuntimeBlock(
            RuntimeWorkflowModel workflowModel, 
            INotifyInitialized nofityInitialized,
            IBlockType type, 
            DevicesManager devicesManager,
            ExternalDaliManager externalDaliManager,
            Guid workflowId,
            object context,
            WorkflowScheduleModes scheduleMode, 
            Guid workflowScheduleId, 
            Guid targetId) : 
            base(workflowModel, nofityInitialized, type, devicesManager, workflowId, context, scheduleMode, workflowScheduleId, targetId)
        {
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException(nameof(externalDaliManager));
            }
            _externalDeviceId = targetId;
            _externalDaliMgr = externalDaliManager;
            // If Target or its live device is not available yet, nothing is attached; OnTarget and
            // OnDataChanged try again later.
            SubscribeToEvents();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnsubscribeFromEvents();
        }

        protected override void OnTarget(ManagedDevice newTarget, ManagedDevice oldTarget)
        {
            // Detaches and reattaches the handler against whatever line engine the current Target
            // resolves to.
            UnsubscribeFromEvents();
            SubscribeToEvents();
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // Runs before the base handler, so it works with Target as it was before the new id is
            // processed.
            UnsubscribeFromEvents();

            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // Update the daliId, so as not to mess up the events we are subscribed to...
            _externalDeviceId = string.IsNullOrEmpty(newTargetId) ? Guid.Empty : new Guid(newTargetId);

            // An empty id leaves the block with no subscription.
            if (_externalDeviceId != Guid.Empty)
            {
                SubscribeToEvents();
            }
        }


        protected void SubscribeToEvents()
        {
            var target = this.Target?.LiveDevice as LiveDaliDevice;
            if (target != null)
            {
                // A device of another type leaves the block unsubscribed, so it never receives
                // signals.
                if (target.Type == this.Type)
                {
                    SubscribeToEvents(target);
                }
            }
        }

        protected void SubscribeToEvents(LiveDaliDevice daliDevice)
        {
            var daliLine = this._externalDaliMgr?.GetDaliEngine(daliDevice.Identifier.LineEngineId);
            if (daliLine != null)
            {
                // Removing before adding means repeated calls attach the handler at most once per
                // line engine.
                daliLine.DeviceInputSignal -= OnExternalInputSignal;
                daliLine.DeviceInputSignal += OnExternalInputSignal;
            }
        }

        protected void UnsubscribeFromEvents()
        {
            if (_externalDaliMgr != null)
            {
                var target = this.Target?.LiveDevice as LiveDaliDevice;
                if (target != null)
                {
                    var daliLine = _externalDaliMgr.GetDaliEngine(target.Identifier.LineEngineId);
                    if (daliLine != null)
                    {
                        daliLine.DeviceInputSignal -= OnExternalInputSignal;
                    }
                }
            }
        }

        protected override void OnDataChanged(ILiveDevice newData, ILiveDevice oldData)
        {
            // Subscribes without detaching first; the remove-then-add in SubscribeToEvents
            // prevents a duplicate handler on the same engine.
            SubscribeToEvents();
        }

        private void OnExternalInputSignal(object sender, DaliInputSignalEventArgs e)
        {
            // Filters out signals from other devices that share the same line engine.
            if (e.DeviceId == _externalDeviceId)
            {
                OnInputSignal(e);
            }
        }
    }
}
