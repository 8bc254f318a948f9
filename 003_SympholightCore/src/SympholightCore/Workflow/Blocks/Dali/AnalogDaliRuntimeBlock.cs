/*
 * Turns analog DALI light-sensor input signals into a percentage published on the block's
 * Percentage port. The base class delivers signals from the target device to OnInputSignal. That
 * method stores a new percentage and schedules the block, and the next run writes the stored value
 * to the port.
 */
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.OldRenderEngine.Dali;
using Torverex.Dali;
using Torverex.Dali.Engine;
using Torverex.Dali.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Base;
using SympholightCore.Workflow.Dali.Model.Analog;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Dali
{
    using Math = System.Math;

    internal sealed class AnalogDaliRuntimeBlock :
        DaliBaseDataRuntimeBlock
    {
        /// <summary>
        /// Resolved once in the constructor; if the block type lacks a double Percentage port,
        /// construction throws InvalidOperationException.
        /// </summary>
        private readonly RuntimeDataPort<double> _percentagePort;
        
        /// <summary>
        /// Last computed value; it is 0 until the first signal, so a run before any signal
        /// publishes 0.
        /// </summary>
        private double _percentage;

        /// <summary>
        /// The base class subscribes only when the target live device reports this same type.
        /// </summary>
        public override SystemDeviceType Type
        {
            get
            {
                return DaliInputTypes.DaliLightSensor;
            }
        }

        public AnalogDaliRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized nofityInitialized,
            DevicesManager devicesManager,
            ExternalDaliManager externalDaliManager,
            Guid workflowId,
            object context,
            WorkflowScheduleModes scheduleMode,
            Guid workflowScheduleId, 
            Guid targetId) :
            base(workflowModel, nofityInitialized, AnalogDaliBlock.Type, devicesManager, externalDaliManager, workflowId, context, scheduleMode, workflowScheduleId, targetId)
        {
            _percentagePort = this.GetPort<double, double>(AnalogDaliBlock.Percentage);
            if (_percentagePort == null)
            {
                throw new InvalidOperationException("500helpandsupport Could not get the port.");
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            // The run only publishes; the percentage is computed in OnInputSignal.
            _percentagePort.SetValueFromOwner(this, _percentage);

            return true;
        }

        protected override void OnInputSignal(DaliInputSignalEventArgs e)
        {
            // Example: ValueMin 0, ValueMax 200, Value 50 gives delta 50, interval 200 and a
            // percentage of 25. Nothing clamps the result, so a value outside the range yields
            // more than 100. When ValueMax equals ValueMin, the division is a floating-point
            // division by zero, giving infinity or NaN rather than an exception.
            var delta = Math.Abs(e.Value - e.ValueMin);
            var interval = e.ValueMax - e.ValueMin;
            _percentage = ((delta * 100.0) / (interval));

            // The block is scheduled after the percentage is computed, so the run publishes it.
            Owner.ScheduleBlock(this);
        }
    }
}
