using A;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;


namespace SympholightCore.Workflow.Blocks.Dali.Engine {

    /// <summary>
    /// Push-button block, filtered to instance type 1, that decodes the event value into button
    /// state flags and fires one event port per detected action.
    /// </summary>
    class DaliLineInputPushButtonRuntimeBlock : DaliLineInputRuntimeBlock {

        public DaliLineInputPushButtonRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized
            notifier, Guid
            id, object groupObject, WorkflowScheduleModes scheduleMode, Guid
            guid, Guid
            target, ExternalDaliManager daliManager)
            : base(model, notifier, DaliLineInputPushButtonBlock.bai, id, groupObject, scheduleMode, guid, target, daliManager) {
        }

        public override void ProcessInputSignal(DaliStdInputSignalEventArgs
           eventArgs,
        bool
           sendEvent) {
            // Each signal can set several flags at once, so more than one action event may fire,
            // in the order written below.
            DaliGeneric.GetInputPushButtonEventValues(_eventValue,
                out bool daliPushButtonType_IsActive, out bool daliPushButtonType_IsToggleMode, out bool
                daliPushButtonType_IsDoubleClickDetected, out bool daliPushButtonType_IsShortPressDetected, out bool
                daliPushButtonType_IsLongPressDetected, out bool daliPushButtonType_IsLongPressFinished, out bool
                daliPushButtonType_IsLongRepeatTimerExpired, out bool daliPushButtonType_IsFreeProgrammableExpired,
                out bool daliPushButtonType_IsPresent);


            // Toggle mode and active state are published as level values on every signal; press
            // actions are only published as events.
            this.OY < bool, bool > (DaliLineInputPushButtonBlock.bak, daliPushButtonType_IsToggleMode);
            this.OY < bool, bool > (DaliLineInputPushButtonBlock.baj, daliPushButtonType_IsActive);
            if (daliPushButtonType_IsDoubleClickDetected) {
                (GetPort(DaliLineInputPushButtonBlock.bal) as IEM)?.K();
            }
            if (daliPushButtonType_IsShortPressDetected) {
                (GetPort(DaliLineInputPushButtonBlock.bam) as IEM)?.K();
            }
            if (daliPushButtonType_IsLongPressDetected) {
                (GetPort(DaliLineInputPushButtonBlock.ban) as IEM)?.K();
            }
            if (daliPushButtonType_IsLongPressFinished) {
                (GetPort(DaliLineInputPushButtonBlock.bao) as IEM)?.K();
            }
            if (daliPushButtonType_IsLongRepeatTimerExpired) {
                (GetPort(DaliLineInputPushButtonBlock.bap) as IEM)?.K();
            }
            if (daliPushButtonType_IsFreeProgrammableExpired) {
                (GetPort(DaliLineInputPushButtonBlock.baq) as IEM)?.K();
            }
            if (daliPushButtonType_IsPresent) {
                (GetPort(DaliLineInputPushButtonBlock.bar) as IEM)?.K();
            }
            // The generic event fires last, after the specific action events and level ports are
            // updated.
            if (sendEvent)
                _eventPort?.K();
        }
    }
}
