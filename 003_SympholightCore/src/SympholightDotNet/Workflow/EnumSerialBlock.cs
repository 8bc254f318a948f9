/*
 * Builds runtime serial blocks from design-time serial blocks. The design-time block is found by
 * ID and its target ID becomes a Guid. A SerialRuntimeBlock is then built with the base factory's
 * manufactured type and services and the serial repository. It also receives the design-time
 * block's port descriptor sets, so the runtime block is built from the ports the design-time block
 * currently defines.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumSerialBlock : DeviceRuntimeBlockFactory<ISerialInterface>
    {
        /// <summary>
        /// SerialBlock.Type sets the produced block type, and the serial repository goes to the
        /// base factory.
        /// </summary>
        public EnumSerialBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<ISerialInterface> serialRepository)
            : base(SerialBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, serialRepository)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            SerialRuntimeBlock runtimeBlock = null;
            // Null here means the ID is unknown or names a block of another type, and the method
            // then returns null.
            SerialDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as SerialDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId gives Guid.Empty; malformed non-empty text makes the
                // Guid constructor throw.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // Only this factory passes PortDescriptorSets, which the design-time block
                // supplies at the moment the runtime block is created.
                runtimeBlock = new SerialRuntimeBlock(workflowModel,
                                                      initializationNotifier,
                                                      ManufacturedType,
                                                      devicesManager,
                                                      functionalInterfaceProvider,
                                                      functionalInterfaceRepository,
                                                      blockId,
                                                      state,
                                                      designTimeBlock.PortDescriptorSets,
                                                      scheduleMode,
                                                      endpointId,
                                                      targetId);
            }
            return runtimeBlock;
        }
    }
}
