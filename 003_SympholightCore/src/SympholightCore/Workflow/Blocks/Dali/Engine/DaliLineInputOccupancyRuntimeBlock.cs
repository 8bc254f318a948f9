/*
 * Decodes an occupancy sensor's DALI event value into boolean state outputs and event triggers.
 * The base DaliLineInputRuntimeBlock filters line signals and stores the accepted event value in
 * _eventValue before calling ProcessInputSignal, so this override reads that stored field and not
 * its eventArgs parameter. Each decoded flag is written to one state port, selected flags then
 * fire event ports, and the generic event output fires last when sendEvent is set.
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

    class DaliLineInputOccupancyRuntimeBlock : DaliLineInputRuntimeBlock {

        public DaliLineInputOccupancyRuntimeBlock(RuntimeWorkflowModel context, INotifyInitialized
            notifier, Guid id, object groupObject, WorkflowScheduleModes scheduleMode, Guid guid, Guid target, ExternalDaliManager daliManager)
            : base(context, notifier, DaliLineInputOccupancyBlock.BlockDefinition, id, groupObject, scheduleMode, guid, target,daliManager) {
        }

        public override void ProcessInputSignal(DaliStdInputSignalEventArgs
           eventArgs,
        bool sendEvent) {
            // The helper splits the 16-bit _eventValue into seven flags; eventArgs is not
            // consulted.
            DaliGeneric.GetInputOccupancyEventValues(_eventValue,
                out bool daliOccupancy_IsOccupied, out bool daliOccupancy_StatusFunctional, out bool
                daliOccupancy_StatusLampFailure, out bool daliOccupancy_StatusBallastFailure, out bool
                daliOccupancy_StatusMissingShortAddress, out bool daliOccupancy_StatusNotPresent, out bool
                daliOccupancy_IgnoredHoldTime);
            // All state ports are written before any event port is triggered; a port the block
            // lacks is skipped by the ?. operator.
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.OccupiedStatePort)?.SetValueFromOwner(this, daliOccupancy_IsOccupied);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.VacantStatePort)?.SetValueFromOwner(this, daliOccupancy_StatusFunctional);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.OnlineStatePort)?.SetValueFromOwner(this, daliOccupancy_StatusLampFailure);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.OfflineStatePort)?.SetValueFromOwner(this, daliOccupancy_StatusBallastFailure);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.MovementStatePort)?.SetValueFromOwner(this, daliOccupancy_StatusMissingShortAddress);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.ErrorStatePort)?.SetValueFromOwner(this, daliOccupancy_StatusNotPresent);
            GetPort < bool, bool > (DaliLineInputOccupancyBlock.WarningStatePort)?.SetValueFromOwner(this, daliOccupancy_IgnoredHoldTime);
            // Exactly one of the occupied or movement events fires on every call, chosen by the
            // occupied flag; e.g. occupied false triggers MovementEventPort.
            if (daliOccupancy_IsOccupied) {
                (GetPort(DaliLineInputOccupancyBlock.OccupiedEventPort) as RuntimeEventOutPort)?.Trigger();
            }
            else {
                (GetPort(DaliLineInputOccupancyBlock.MovementEventPort) as RuntimeEventOutPort)?.Trigger();
            }
            // The ballast-failure and functional checks are independent, so both events can fire
            // in the same call after the occupied or movement event.
            if (daliOccupancy_StatusBallastFailure) {
                (GetPort(DaliLineInputOccupancyBlock.OfflineEventPort) as RuntimeEventOutPort)?.Trigger();
            }
            if (daliOccupancy_StatusFunctional) {
                (GetPort(DaliLineInputOccupancyBlock.VacantEventPort) as RuntimeEventOutPort)?.Trigger();
            }
            // The non-short-circuit | evaluates both flags; either one set triggers the repeat
            // event once, not twice.
            if (daliOccupancy_StatusMissingShortAddress | daliOccupancy_StatusLampFailure) {
                (GetPort(DaliLineInputOccupancyBlock.RepeatEventPort) as RuntimeEventOutPort)?.Trigger();
            }
            // The base class passes true for sendEvent, so the generic event output fires on each
            // accepted signal.
            if (sendEvent)
                _eventPort?.Trigger();
        }
    }
}
