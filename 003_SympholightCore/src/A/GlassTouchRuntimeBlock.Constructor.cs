using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// The constructor half of the GlassTouch runtime block: the block follows the panel (an EBus
    /// endpoint) of its target device, starts with every LED and the buzzer off, and takes its beep
    /// and long push settings from its properties.
    /// </summary>
    internal abstract partial class GlassTouchRuntimeBlock
    {
        /// <summary>
        /// The LED slots sent to the panel: one per button, the last (31) is the buzzer.
        /// </summary>
        private const int LedSlotCount = 32;

        /// <summary>
        /// The on/off button is a toggle button: every GlassTouch block type gives it only its
        /// toggle ports and no setting to change that.
        /// </summary>
        private static readonly BoolBlockPropertyDescriptor ButtonOnOffIsToggleButton = new BoolBlockPropertyDescriptor(
            GlassTouchBlock.GetIsToggleButtonIdentifier("ButtonOnOff"), "ButtonOnOff Toggles", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The on/off button toggles");

        protected GlassTouchRuntimeBlock(
            RuntimeWorkflowModel runtimeWorkflowModel,
            INotifyInitialized notifyInitializedHandler,
            IBlockType blockType,
            IDevicesManager deviceManager,
            FunctionalInterfaceProvider functionInterfaceProvider,
            Guid internalGuid,
            object id,
            WorkflowScheduleModes scheduleMode,
            Guid targetId,
            Guid conditionalExecutionId)
            : base(runtimeWorkflowModel, notifyInitializedHandler, blockType, deviceManager, internalGuid, id, scheduleMode, targetId, conditionalExecutionId)
        {
            Buttons = new List<ButtonContext>();
            // Index 0 is the on/off button (key bit 0x01, LED slot 0); the blocks add their
            // buttons 1 to n after it, so a button's index is its number.
            Buttons.Add(new ButtonContext
                {
                    IsPressedPort = (RuntimeDataPort<bool>)GetPort(GlassTouchBlock.ButtonOnOffIsPressed.Identifier),
                    ToggleOnPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.ButtonOnOffToggleOn.Identifier),
                    ToggleOffPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.ButtonOnOffToggleOff.Identifier),
                    IsToggleButton = (RuntimeBlockProperty<bool>)ButtonOnOffIsToggleButton.CreateRuntimeInstance(this),
                    LedRepresentsInternalState = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.LedOnOffRepresentsInternalButtonState.Identifier)
                });
            _mLedStates = new EBusLedState[LedSlotCount];
            _mBeepOnChange = ((RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.BeepOnChange.Identifier))?.Value ?? false;
            // The property is in milliseconds, the block counts in microseconds.
            _mLongPushThreshold = (((RuntimeBlockProperty<long>)GetProperty(GlassTouchBlock.LongPushThreshold.Identifier))?.Value ?? 500L) * 1000L;
            CurrentEndpoint = SourceDevice?.LiveDevice as IEBusEndpoint;
            RegisterEndpoint(CurrentEndpoint);
        }
    }
}
