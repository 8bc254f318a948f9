/*
 * Builds the runtime form of a block with six buttons. After the base constructor has set up the
 * block, it looks up each button's data port, event ports and two properties by their identifiers
 * and appends them to ri, one record per button.
 */
using System;

namespace A
{
    internal sealed class LRE : URE
    {
        public LRE(SympholightCore.Workflow.Engine.RuntimeWorkflowModel model, SympholightCore.Workflow.Engine.INotifyInitialized notifyInitialized, SympholightCore.Workflow.Model.IBlockType blockType, Torverex.Devices.DeviceManagement.DevicesManager devicesManager, Torverex.Devices.Interfaces.FunctionalInterfaceProvider interfaceProvider, Guid id, object tag, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid parentId, Guid referenceId) : base(model, notifyInitialized, blockType, devicesManager, interfaceProvider, id, tag, scheduleMode, parentId, referenceId)
        {
            // Buttons are numbered from 1, not 0, so the identifier helpers receive the strings
            // "1" through "6".
            for (int i = 1; i <= 6; i++)
            {
                string buttonNumber = i.ToString();
                // Every lookup uses a direct cast. A port of a different runtime type throws
                // InvalidCastException and aborts construction, while a null lookup result passes
                // through as null.
                ri.Add(new URE.GRE(){dlb = (SympholightCore.Workflow.Engine.RuntimeDataPort<bool>)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonIsPressedIdentifier(buttonNumber)), dlc = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonShortPushIdentifier(buttonNumber)), E = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonLongPushStartIdentifier(buttonNumber)), I = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonLongPushStopIdentifier(buttonNumber)), K = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonDoublePressIdentifier(buttonNumber)), F = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonToggleOnIdentifier(buttonNumber)), U = (SympholightCore.Workflow.Engine.RuntimeEventOutPort)GetPort(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetButtonToggleOffIdentifier(buttonNumber)), dld = (SympholightCore.Workflow.Engine.RuntimeBlockProperty<bool>)GetProperty(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetIsToggleButtonIdentifier(buttonNumber)), dle = (SympholightCore.Workflow.Engine.RuntimeBlockProperty<bool>)GetProperty(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier(buttonNumber))});
            }
        }
    }
}
