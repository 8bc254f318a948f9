using System;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// The constructor half of the GlassTouch T6R runtime block: buttons 1 to 6 after the on/off
    /// button, the play/pause button at index 7 (key bit 0x2000), and the jog wheel's ports and
    /// range properties.
    /// </summary>
    internal sealed partial class GlassTouchT6RRuntimeBlock
    {
        /// <summary>
        /// The play/pause button has no LED input: its LED shows the button's state.
        /// </summary>
        private static readonly BoolBlockPropertyDescriptor PlayPauseLedRepresentsInternalButtonState =
            GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor("PlayPause");

        public GlassTouchT6RRuntimeBlock(
            RuntimeWorkflowModel runtimeWorkflowModel,
            INotifyInitialized notifyInitializedHandler,
            IBlockType blockType,
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager deviceManager,
            Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionInterfaceProvider,
            Guid internalGuid,
            object id,
            WorkflowScheduleModes scheduleMode,
            Guid targetId,
            Guid conditionalExecutionId)
            : base(runtimeWorkflowModel, notifyInitializedHandler, blockType, deviceManager, functionInterfaceProvider, internalGuid, id, scheduleMode, targetId, conditionalExecutionId)
        {
            for (int i = 1; i <= 6; i++)
            {
                var index = i.ToString();
                Buttons.Add(
                    new ButtonContext
                        {
                            IsPressedPort = (RuntimeDataPort<bool>)GetPort(GlassTouchBlock.GetButtonIsPressedIdentifier(index)),
                            ShortPushPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonShortPushIdentifier(index)),
                            LongPushStartPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStartIdentifier(index)),
                            LongPushStopPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStopIdentifier(index)),
                            DoublePressPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonDoublePressIdentifier(index)),
                            ToggleOnPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOnIdentifier(index)),
                            ToggleOffPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOffIdentifier(index)),
                            IsToggleButton = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.GetIsToggleButtonIdentifier(index)),
                            LedRepresentsInternalState = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier(index))
                        });
            }

            var playPauseIsToggle = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton.Identifier);
            var toggles = playPauseIsToggle != null && playPauseIsToggle.Value;
            Buttons.Add(
                new ButtonContext
                    {
                        IsPressedPort = (RuntimeDataPort<bool>)GetPort(GlassTouchT6RBlock.ButtonPlayPauseIsPressed.Identifier),
                        ShortPushPort = toggles ? null : (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseShortPush.Identifier),
                        LongPushStartPort = toggles ? null : (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart.Identifier),
                        LongPushStopPort = toggles ? null : (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop.Identifier),
                        DoublePressPort = toggles ? null : (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseDoublePress.Identifier),
                        ToggleOnPort = toggles ? (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOn.Identifier) : null,
                        ToggleOffPort = toggles ? (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOff.Identifier) : null,
                        IsToggleButton = playPauseIsToggle,
                        LedRepresentsInternalState = (RuntimeBlockProperty<bool>)PlayPauseLedRepresentsInternalButtonState.CreateRuntimeInstance(this)
                    });

            _mJogValuePort = (RuntimeDataPort<double>)GetPort(GlassTouchT6RBlock.PortJogPosition.Identifier);
            _mJogAbsoluteOffsetPort = (RuntimeDataPort<double>)GetPort(GlassTouchT6RBlock.PortJogIncrementAbsolute.Identifier);
            _mJogIncrementPort = (RuntimeDataPort<double>)GetPort(GlassTouchT6RBlock.PortJogIncrementRelative.Identifier);
            _mJogEnterPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.PortJogPush.Identifier);
            _mMinimumValueProperty = (RuntimeBlockProperty<double>)GetProperty(GlassTouchT6RBlock.PropertyJogIncrementMinValue.Identifier);
            _mMaximumValueProperty = (RuntimeBlockProperty<double>)GetProperty(GlassTouchT6RBlock.PropertyJogIncrementMaxValue.Identifier);
            // No jog reference yet: the first jog event takes the offset from the bound absolute
            // value (or 0).
            _mLastRawVal = double.NaN;
        }
    }
}
