/*
 * Runtime block that turns DALI push-button signals into a boolean On port and event ports for
 * press, release, short press, press-released, hold and stop-hold. OSM button signals carry one
 * push value that maps to one handler. Standard push-button signals are decoded into flags, and
 * each flag may call a handler in a fixed order. All handlers pass through
 * HandleButtonPressEvent(bool), which writes On only when its value changes.
 */
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Dali;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Dali.Engine;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliPushButtonBlock : AbstractTargetBlock
    {
        public DaliPushButtonBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized blockInitialization, IDevicesManager devicesManager,
            ExternalDaliManager externalDaliTransport, Guid blockId, object propertyScopeId,
            WorkflowScheduleModes scheduleMode, Guid codeModuleId, Guid targetId)
            : base(workflowModel, blockInitialization, DaliPushButtonBlockType.BlockType, devicesManager, externalDaliTransport, blockId, propertyScopeId,
             scheduleMode, codeModuleId, targetId)
        {
        }

        /// <summary>
        /// Accepts two device types, compared by reference: the OSM button and the standard
        /// push-button input.
        /// </summary>
        public override bool IsTargetType(ISystemDeviceType instanceType)
        {
            return ReferenceEquals(instanceType, DaliOsmInputTypes.DaliButton) || ReferenceEquals(instanceType, DaliStdInputTypes.DaliStdInputPushButton);
        }

        /// <summary>
        /// Execution does nothing; outputs come only from the signal handlers.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }
        protected override void HandleDaliOsmInputSignal(DaliOsmInputSignalEventArgs e)
        {
            // Each listed push value calls exactly one handler; any other value has no effect.
            switch (e.PushValue)
            {
                case DaliOsmInputSignalEventArgs.PushValueType.Press:
                    HandleButtonPressEvent();
                    break;
                case DaliOsmInputSignalEventArgs.PushValueType.Release:
                    HandleButtonReleaseEvent();
                    break;
                case DaliOsmInputSignalEventArgs.PushValueType.ShortPress:
                    HandleButtonShortPressEvent();
                    break;
                case DaliOsmInputSignalEventArgs.PushValueType.PressReleased:
                    HandleButtonPressReleasedEvent();
                    break;
                case DaliOsmInputSignalEventArgs.PushValueType.Hold:
                    HandleButtonHoldEvent();
                    break;
                case DaliOsmInputSignalEventArgs.PushValueType.StopHold:
                    HandleButtonStopHoldEvent();
                    break;

            }
        }

        protected override void HandleDaliStdInputSignal(DaliStdInputSignalEventArgs e)
        {
            // Only instance type 1 is handled. Other standard signals return without touching the
            // ports.
            if (e.InstanceType != 1)
            {
                return;
            }
            DaliGeneric.GetInputPushButtonEventValues(
                e.EventValue,
                out var pressed, out var pressReleased, out var shortPress, out var held, out var stopHeld, out var doubleClick, out var tripleClick, out var quadClick, out var shortClickFirst);
            // Flags are checked independently and in this order, so a value with several flags
            // runs several handlers. For example, with held and pressed both set, the
            // press-released handler runs first and leaves On false. The later call for pressed
            // then changes nothing.
            if (shortPress)
            {
                HandleButtonPressEvent();
            }
            if (stopHeld)
            {
                HandleButtonReleaseEvent();
            }
            if (tripleClick)
            {
                HandleButtonShortPressEvent();
            }
            if (held)
            {
                HandleButtonPressReleasedEvent();
            }
            // These two flags only drive On to true. The only event they can fire is the stop-hold
            // that the setter raises on a change.
            if (pressReleased)
            {
                HandleButtonPressEvent(true);
            }
            if (shortClickFirst)
            {
                HandleButtonPressEvent(true);
            }
            if (quadClick)
            {
                HandleButtonPressEvent(false);
            }
            if (pressed)
            {
                HandleButtonPressEvent(false);
            }
        }

        /// <summary>
        /// Does nothing if the port already holds the value, so repeated calls fire no extra
        /// events. For a standard push-button target, a change to true also fires stop-hold and a
        /// change to false fires hold. OSM button targets get only the port update.
        /// </summary>
        private void HandleButtonPressEvent(bool value)
        {
            var targetOnPort = GetPort<bool, bool>(DaliPushButtonBlockType.OnValuePort);
            if (targetOnPort.CurrentValue != value)
            {
                targetOnPort?.SetValueFromOwner(this, value);
                if (TargetDescriptor != null && ReferenceEquals(TargetDescriptor.DeviceType, DaliStdInputTypes.DaliStdInputPushButton))
                {
                    if (value == true)
                    {
                        HandleButtonStopHoldEvent();
                    }
                    else
                    {
                        HandleButtonHoldEvent();
                    }
                }
            }
        }
        /// <summary>
        /// Short pulse: On goes true, Press fires, then On returns to false. On a standard
        /// push-button target starting from false, this fires stop-hold, then press, then hold.
        /// </summary>
        private void HandleButtonPressEvent()
        {
            HandleButtonPressEvent(true);
            var pressPort = GetPort(DaliPushButtonBlockType.PressPort) as IRuntimeEventPort;
            pressPort?.TriggerEvent();

            HandleButtonPressEvent(false);
        }
        /// <summary>
        /// Leaves On at true after firing Release. Unlike the press handler, it does not reset the
        /// port.
        /// </summary>
        private void HandleButtonReleaseEvent()
        {
            HandleButtonPressEvent(true);
            var releasePort = GetPort(DaliPushButtonBlockType.ReleasePort) as IRuntimeEventPort;
            releasePort?.TriggerEvent();
        }
        /// <summary>
        /// Sets On to false before firing ShortPress.
        /// </summary>
        private void HandleButtonShortPressEvent()
        {
            HandleButtonPressEvent(false);
            var shortPressPort = GetPort(DaliPushButtonBlockType.ShortPressPort) as IRuntimeEventPort;
            shortPressPort?.TriggerEvent();
        }
        /// <summary>
        /// Same pulse shape as the press handler, with PressReleased firing between the true and
        /// false writes.
        /// </summary>
        private void HandleButtonPressReleasedEvent()
        {
            HandleButtonPressEvent(true);
            var pressReleasedPort = GetPort(DaliPushButtonBlockType.PressReleasedPort) as IRuntimeEventPort;
            pressReleasedPort?.TriggerEvent();
            HandleButtonPressEvent(false);
        }
        /// <summary>
        /// Fires only the event port and leaves On untouched. The On-port setter also calls it.
        /// </summary>
        private void HandleButtonStopHoldEvent()
        {
            var stopHoldPort = GetPort(DaliPushButtonBlockType.StopHoldPort) as IRuntimeEventPort;
            stopHoldPort?.TriggerEvent();
        }
        private void HandleButtonHoldEvent()
        {
            var holdPort = GetPort(DaliPushButtonBlockType.HoldPort) as IRuntimeEventPort;
            holdPort?.TriggerEvent();
        }
    }
}
