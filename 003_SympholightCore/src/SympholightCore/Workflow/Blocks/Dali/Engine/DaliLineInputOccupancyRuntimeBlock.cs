using A;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine {

    /// <summary>
    /// Occupancy sensor block, filtered to instance type 3, that splits the stored event value into
    /// status flags and fires one event port per active condition.
    /// </summary>
    class DaliLineInputOccupancyRuntimeBlock : DaliLineInputRuntimeBlock {

        public DaliLineInputOccupancyRuntimeBlock(RuntimeWorkflowModel context, INotifyInitialized
            notifier, Guid id, object groupObject, WorkflowScheduleModes scheduleMode, Guid guid, Guid target, ExternalDaliManager daliManager)
            : base(context, notifier, YOS.azs, id, groupObject, scheduleMode, guid, target,daliManager) {
        }

        public override void ProcessInputSignal(DaliStdInputSignalEventArgs
           eventArgs,
        bool sendEvent) {
            // Decodes _eventValue, which was just updated by the base handler, so the flags always
            // reflect the latest matching signal.
            DaliGeneric.GetInputOccupancyEventValues(_eventValue,
                out bool daliOccupancy_IsOccupied, out bool daliOccupancy_StatusFunctional, out bool
                daliOccupancy_StatusLampFailure, out bool daliOccupancy_StatusBallastFailure, out bool
                daliOccupancy_StatusMissingShortAddress, out bool daliOccupancy_StatusNotPresent, out bool
                daliOccupancy_IgnoredHoldTime);
            this.OY < bool, bool > (YOS.azy, daliOccupancy_IsOccupied);
            this.OY < bool, bool > (YOS.azz, daliOccupancy_StatusFunctional);
            this.OY < bool, bool > (YOS.baa, daliOccupancy_StatusLampFailure);
            this.OY < bool, bool > (YOS.bab, daliOccupancy_StatusBallastFailure);
            this.OY < bool, bool > (YOS.bac, daliOccupancy_StatusMissingShortAddress);
            this.OY < bool, bool > (YOS.bad, daliOccupancy_StatusNotPresent);
            this.OY < bool, bool > (YOS.bae, daliOccupancy_IgnoredHoldTime);
            // Exactly one of the occupied or vacant events fires for every signal.
            if (daliOccupancy_IsOccupied) {
                (GetPort(YOS.azu) as IEM)?.K();
            }
            else {
                (GetPort(YOS.azt) as IEM)?.K();
            }
            if (daliOccupancy_StatusBallastFailure) {
                (GetPort(YOS.azx) as IEM)?.K();
            }
            if (daliOccupancy_StatusFunctional) {
                (GetPort(YOS.azv) as IEM)?.K();
            }
            // The same event covers both missing short address and lamp failure, so either flag
            // fires it once.
            if (daliOccupancy_StatusMissingShortAddress | daliOccupancy_StatusLampFailure) {
                (GetPort(YOS.azw) as IEM)?.K();
            }
            if (sendEvent)
                _eventPort?.K();
        }
    }
}
