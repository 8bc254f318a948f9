/*
 * Builds runtime analog IO blocks from their design-time counterparts. CreateRuntimeBlock finds
 * the design-time block by ID in the design-time workflow model held by the base factory. It turns
 * the block's stored target ID text into a Guid and passes it, with the base class's device
 * manager, functional interface provider and analog IO repository, to a new AnalogIoRuntimeBlock.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumAnalogIoBlock : DeviceRuntimeBlockFactory<IAnalogIoInterface>
    {
        /// <summary>
        /// AnalogIoBlock.Type fixes which block type this factory makes, and the analog IO
        /// repository goes to the base factory along with the other device services.
        /// </summary>
        public EnumAnalogIoBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<IAnalogIoInterface> analogIoRepository)
            : base(AnalogIoBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, analogIoRepository)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            AnalogIoRuntimeBlock runtimeBlock = null;
            // The as-cast gives null both when no block has this ID and when the block found is of
            // another type, so either case makes the method return null.
            AnalogIoDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as AnalogIoDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId becomes Guid.Empty; any other text must parse as a
                // Guid, or the Guid constructor throws a FormatException.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // ManufacturedType and functionalInterfaceRepository come from the base factory,
                // so every runtime block made here shares the same type and repository.
                runtimeBlock = new AnalogIoRuntimeBlock(workflowModel,
                                                        initializationNotifier,
                                                        ManufacturedType,
                                                        devicesManager,
                                                        functionalInterfaceProvider,
                                                        functionalInterfaceRepository,
                                                        blockId,
                                                        state,
                                                        scheduleMode,
                                                        endpointId,
                                                        targetId);
            }
            return runtimeBlock;
        }
    }
}
