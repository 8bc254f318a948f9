using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This class represents the functionality of a GlassTouch device with twelve buttons.
    /// </summary>
    internal sealed class GlassTouch12ButtonRuntimeBlock : GlassTouchRuntimeBlock
    {
        #region Public Methods and Operators

        /// <summary>
        /// Creates a new <see cref="GlassTouch12ButtonRuntimeBlock"/> block.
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
        public GlassTouch12ButtonRuntimeBlock(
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
            // Buttons are added in order, so list index 0 holds button "1"; the base class maps
            // key bits to these list indexes.
            for (int i = 1; i <= 12; i++)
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

        #region Methods

        /// <summary>
        /// Determines the button index by returning a bitcode from a specific bit.
        /// </summary>
        /// <param name="pKeyBit">The key's bit.</param>
        /// <returns>The index of the button.</returns>
        protected override int GetButtonIndex(int pKeyBit)
        {
            // Bits 0x01 through 0x40 are handled by the base class; this class adds bits 0x80
            // through 0x1000.
            var index = base.GetButtonIndex(pKeyBit);

            if (index == -1)
            {
                switch (pKeyBit)
                {
                    case 0x80:
                        index = 7;
                        break;

                    case 0x100:
                        index = 8;
                        break;

                    case 0x200:
                        index = 9;
                        break;

                    case 0x400:
                        index = 10;
                        break;

                    case 0x800:
                        index = 11;
                        break;

                    case 0x1000:
                        // Index 12 is the thirteenth entry, but only twelve buttons (indexes 0 to
                        // 11) are added above.
                        index = 12;
                        break;
                }
            }

            return index;
        }

        #endregion
    }
}
