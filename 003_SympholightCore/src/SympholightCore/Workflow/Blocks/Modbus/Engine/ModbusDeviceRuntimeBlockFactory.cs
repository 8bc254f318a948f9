/*
 * Creates ModbusDeviceRuntimeBlock instances that share one ExternalModbusManager. Each block
 * takes its target id from the design-time block that has the same id.
 */
using SympholightCore.Modbus;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using System;

namespace SympholightCore.Workflow.Blocks.Modbus.Engine
{
    /// <summary>
    /// A runtime block factory for creating instances of ModbusDeviceRuntimeBlock
    /// </summary>
    public class ModbusDeviceRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel m_designTimeWorkflow;
        private readonly ExternalModbusManager m_extModbusManager;

        public ModbusDeviceRuntimeBlockFactory(
            IDesignTimeWorkflowModel designTimeWorkflow,
            ExternalModbusManager extModbusManager)
            : base(ModbusDeviceBlock.Type)
        {
            this.m_designTimeWorkflow = designTimeWorkflow;
            this.m_extModbusManager = extModbusManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel owner,
            INotifyInitialized notifyInitialized,
            Guid blockInstanceId,
            object designTimeBlockIdentifier,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleInstance)
        {
            ModbusDeviceRuntimeBlock runtimeBlock = null;
            // Returns null when no design-time block with this id exists or when it is of another
            // type.
            var designTimeBlock = m_designTimeWorkflow.FindBlockByBlockId(blockInstanceId) as ModbusDeviceDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null target id is passed as "". The block's GUID parse turns that into
                // Guid.Empty, so no device is attached.
                runtimeBlock = new ModbusDeviceRuntimeBlock(owner, notifyInitialized, m_extModbusManager, blockInstanceId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, designTimeBlock?.TargetId ?? "");
            }

            return runtimeBlock;
        }
    }
}
