using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This class represents the functionality of a GlassTouch device with six buttons.
    /// </summary>
    internal sealed class GlassTouch6ButtonRuntimeBlock : GlassTouchRuntimeBlock
    {
        #region Public Methods and Operators

        /// <summary>
        /// Creates a new <see cref="GlassTouch6ButtonRuntimeBlock"/> block.
        /// </summary>
        /// <param name="runtimeWorkflowModel">The runtime workflow model.</param>
        /// <param name="notifyInitializedHandler">The initialization notification handler.</param>
        /// <param name="blockType">The block type.</param>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="functionInterfaceProvider">The function interface provider.</param>
        /// <param name="internalGuid">The Guid which identifies the block internally.</param>
        /// <param name="id">The id of the block.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="targetId">The target id where the block has been dropped in.</param>
        /// <param name="conditionalExecutionId">The Guid identifing the conditional execution.</param>
        public GlassTouch6ButtonRuntimeBlock(
            RuntimeWorkflowModel runtimeWorkflowModel,
            INotifyInitialized notifyInitializedHandler,
            IBlockType blockType,
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager deviceManager,
            Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionInterfaceProvider,
            System.Guid internalGuid,
            object id,
            WorkflowScheduleModes scheduleMode,
            System.Guid targetId,
            System.Guid conditionalExecutionId) 
            : base(
                     runtimeWorkflowModel,
                     notifyInitializedHandler,
                     blockType,
                     deviceManager,
                     functionInterfaceProvider,
                     internalGuid,
                     id,
                     scheduleMode,
                     targetId,
                     conditionalExecutionId)
        {
            // Six buttons fill indexes 0 to 5; the base class maps key bits 0x01 through 0x20 to
            // them, and a 0x40 key would index past the list.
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
        }


        #endregion
    }
}
