/*
 * Turns DALI push-button input signals into workflow port updates. AA maps each push value of a
 * DaliInputSignalEventArgs to a boolean port write and an event-port trigger, while RunInternal
 * does no work and finishes at once. The block is built by DaliInputButtonRuntimeBlockFactory,
 * which takes the target id from the design-time block.
 */
using A;
using Torverex.Dali;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.OldRenderEngine.Dali;
using SympholightCore;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal sealed class DaliInputButtonRuntimeBlock : YGB
    {
        public DaliInputButtonRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier,
            DevicesManager devicesManager, ExternalDaliManager daliManager,
            Guid blockId, object blockData, WorkflowScheduleModes scheduleMode, Guid instanceId, Guid targetId)
            : base(workflowModel, initializedNotifier, KYB.H, devicesManager, daliManager, blockId, blockData,
                scheduleMode, instanceId, targetId)
        {
        }

        public override SystemDeviceType HA => DaliInputTypes.DaliButton;

        /// <summary>
        /// Finishes immediately with no blocks to wait for, because the outputs are produced in AA
        /// rather than when the scheduler runs the block.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks,
            ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        /// <summary>
        /// Push values not listed in the switch leave every port untouched.
        /// </summary>
        protected override void AA(DaliInputSignalEventArgs e)
        {
            switch (e.PushValue)
            {
                case DaliInputSignalEventArgs.PushValueType.Clicked:
                {
                    // A click pulses the boolean port: it is set true, the event fires, then it is
                    // set false. Handlers run by the trigger read true, and the port ends false.
                    var pressedPort = this.GetPort<bool, bool>(KYB.aze);
                    pressedPort?.SetValueFromOwner(this, true);
                    (GetPort(KYB.azf) as RuntimeEventOutPort)?.Trigger();
                    pressedPort?.SetValueFromOwner(this, false);
                    break;
                }
                case DaliInputSignalEventArgs.PushValueType.KeyDown:
                {
                    // A key-down leaves the boolean port true until a later KeyUp or StuckLong
                    // sets it false.
                    this.GetPort<bool, bool>(KYB.aze)?.SetValueFromOwner(this, true);
                    (GetPort(KYB.E) as RuntimeEventOutPort)?.Trigger();
                    break;
                }
                case DaliInputSignalEventArgs.PushValueType.KeyUp:
                {
                    this.GetPort<bool, bool>(KYB.aze)?.SetValueFromOwner(this, false);
                    (GetPort(KYB.I) as RuntimeEventOutPort)?.Trigger();
                    break;
                }
                case DaliInputSignalEventArgs.PushValueType.DoubleClicked:
                {
                    // A double click uses the same true, trigger, false pulse as a single click
                    // but fires a different event port.
                    var pressedPort = this.GetPort<bool, bool>(KYB.aze);
                    pressedPort?.SetValueFromOwner(this, true);
                    (GetPort(KYB.K) as RuntimeEventOutPort)?.Trigger();
                    pressedPort?.SetValueFromOwner(this, false);
                    break;
                }
                case DaliInputSignalEventArgs.PushValueType.StuckLong:
                {
                    // StuckLong ends in false and StuckShort in true, and each fires its own event
                    // port.
                    this.GetPort<bool, bool>(KYB.aze)?.SetValueFromOwner(this, false);
                    (GetPort(KYB.U) as RuntimeEventOutPort)?.Trigger();
                    break;
                }
                case DaliInputSignalEventArgs.PushValueType.StuckShort:
                {
                    this.GetPort<bool, bool>(KYB.aze)?.SetValueFromOwner(this, true);
                    (GetPort(KYB.F) as RuntimeEventOutPort)?.Trigger();
                    break;
                }
            }
        }
    }
}
