/*
 * Decodes a push-button DALI event value into two state outputs and a set of press event triggers.
 * The base block stores the accepted signal's event value in _eventValue before calling
 * ProcessInputSignal, so this override decodes that field and not its eventArgs parameter. States
 * are written first, then each set flag triggers its own event port independently, and the generic
 * event output fires last when sendEvent is true.
 */
using A;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;


namespace SympholightCore.Workflow.Blocks.Dali.Engine {

    class DaliLineInputPushButtonRuntimeBlock : DaliLineInputRuntimeBlock {

        public DaliLineInputPushButtonRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized
            notifier, Guid
            id, object groupObject, WorkflowScheduleModes scheduleMode, Guid
            guid, Guid
            target, ExternalDaliManager daliManager)
            : base(model, notifier, DaliLineInputPushButtonBlock.BlockDefinition, id, groupObject, scheduleMode, guid, target, daliManager) {
        }

        public override void ProcessInputSignal(DaliStdInputSignalEventArgs
           eventArgs,
        bool
           sendEvent) {
            // The helper splits the 16-bit _eventValue into nine flags; one signal can set several
            // of them, so several event ports may fire in a single call.
            DaliGeneric.GetInputPushButtonEventValues(_eventValue,
                out bool daliPushButtonType_IsActive, out bool daliPushButtonType_IsToggleMode, out bool
                daliPushButtonType_IsDoubleClickDetected, out bool daliPushButtonType_IsShortPressDetected, out bool
                daliPushButtonType_IsLongPressDetected, out bool daliPushButtonType_IsLongPressFinished, out bool
                daliPushButtonType_IsLongRepeatTimerExpired, out bool daliPushButtonType_IsFreeProgrammableExpired,
                out bool daliPushButtonType_IsPresent);


            // StuckStatePort carries the toggle-mode flag and PressedStatePort the active flag;
            // both are set before any event fires, and a port the block lacks is skipped by ?.
            GetPort < bool, bool > (DaliLineInputPushButtonBlock.StuckStatePort)?.SetValueFromOwner(this, daliPushButtonType_IsToggleMode);
            GetPort < bool, bool > (DaliLineInputPushButtonBlock.PressedStatePort)?.SetValueFromOwner(this, daliPushButtonType_IsActive);
            // These are independent ifs, not else-ifs: e.g. with both long-press-detected and
            // long-repeat-expired set, LongPressStartPort fires and then LongPressRepeatPort, in
            // source order.
            if (daliPushButtonType_IsDoubleClickDetected) {
                (GetPort(DaliLineInputPushButtonBlock.DoublePressPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsShortPressDetected) {
                (GetPort(DaliLineInputPushButtonBlock.ShortPressPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsLongPressDetected) {
                (GetPort(DaliLineInputPushButtonBlock.LongPressStartPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsLongPressFinished) {
                (GetPort(DaliLineInputPushButtonBlock.LongPressStopPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsLongRepeatTimerExpired) {
                (GetPort(DaliLineInputPushButtonBlock.LongPressRepeatPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsFreeProgrammableExpired) {
                (GetPort(DaliLineInputPushButtonBlock.ReleasedPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliPushButtonType_IsPresent) {
                (GetPort(DaliLineInputPushButtonBlock.PressedPort) as RuntimeEventOutPort)?.Trigger();
            }
            // The base class passes true here, so every accepted signal ends by triggering the
            // generic event output.
            if (sendEvent)
                _eventPort?.Trigger();
        }
    }
}
