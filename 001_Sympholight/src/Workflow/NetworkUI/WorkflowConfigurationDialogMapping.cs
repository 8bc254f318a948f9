/*
 * Maps each workflow block type to the window type used to configure it, so callers can look up
 * which dialog to create for a block. A static constructor fills one shared dictionary once,
 * before first use, and GetBlockConfigurationDialog only reads it. Block types with no entry get
 * null, which callers must treat as having no dialog.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Collections;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Model;
using Sympholight.Workflow.View;
using A;

namespace Sympholight.Workflow.NetworkUI
{
    public static class WorkflowConfigurationDialogMapping
    {
        /// <summary>
        /// Lookup relies on the Equals and GetHashCode of the IBlockType keys.
        /// </summary>
        private static readonly Dictionary<IBlockType, System.Type> BlockDialogTypes;

        static WorkflowConfigurationDialogMapping()
        {
            // Dictionary.Add throws on a repeated key, which would fail type initialization and
            // make every later use of this class throw.
            BlockDialogTypes = new Dictionary<IBlockType, System.Type>();
            // Misc
            BlockDialogTypes.Add(AstronomicTriggerBlock.Type, typeof(AstronomicConditionConfigurationWindow));
            // The trigger and condition variants share one window type, as do the two time blocks
            // below.
            BlockDialogTypes.Add(AstronomicConditionBlock.Type, typeof(AstronomicConditionConfigurationWindow));
            BlockDialogTypes.Add(TimeTriggerBlock.Type, typeof(TimeConfigurationWindow));
            BlockDialogTypes.Add(TimeConditionBlock.Type, typeof(TimeConfigurationWindow));

            // Dali
            BlockDialogTypes.Add(DaliGroupBlock.Type, typeof(DaliGroupConfigurationWindow));

            // Endpoints
            BlockDialogTypes.Add(GlassTouchT6RBlock.Type, typeof(DialogConfigurationT6R));
            BlockDialogTypes.Add(GlassTouchT6Block.Type, typeof(DialogConfigurationT6));
            BlockDialogTypes.Add(GlassTouchT12Block.Type, typeof(DialogConfigurationT12));
            BlockDialogTypes.Add(GlassTouchInfraredBlock.Type, typeof(GlassTouchInfraredConfigurationWindow));

            // Misc
            BlockDialogTypes.Add(MultiDelayBlock.Type, typeof(MultiDelayBlockConfigurationWindow));
            BlockDialogTypes.Add(SwitchCaseBlock.Type, typeof(SwitchCaseConfigurationWindow));
            BlockDialogTypes.Add(NetworkSenderBlock.Type, typeof(NetworkTransferConfigurationWindow));
            // The sender and receiver share one window, unlike the MQTT pair below, which use
            // separate windows.
            BlockDialogTypes.Add(NetworkReceiverBlock.Type, typeof(NetworkTransferConfigurationWindow));

            // Modbus
            BlockDialogTypes.Add(ModbusDeviceBlock.Type, typeof(ModbusDeviceConfigurationWindow));

            BlockDialogTypes.Add(MqttSenderBlock.Type, typeof(MqttSendBlockConfigurationWindow));
            BlockDialogTypes.Add(MqttReceiverBlock.Type, typeof(MqttReceiveBlockConfigurationWindow));
        }

        public static System.Type GetBlockConfigurationDialog(IBlockType type)
        {
            Type dictValue;
            // A null type throws here because dictionary keys cannot be null; an unmapped type
            // returns null instead.
            if (!BlockDialogTypes.TryGetValue(type, out dictValue))
            {
                return null;
            }
            return dictValue;
        }
    }
}
