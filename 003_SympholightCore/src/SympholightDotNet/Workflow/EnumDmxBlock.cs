/*
 * Builds runtime DMX blocks from their design-time definitions. The design-time block is found by
 * ID, and its target ID text becomes a Guid. A DmxRuntimeBlock is then built with the manufactured
 * type, device manager, functional interface provider and DMX repository that the base factory
 * holds.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumDmxBlock : DeviceRuntimeBlockFactory<IDmxInterface>
    {
        /// <summary>
        /// DmxBlock.Type selects the block type made here, and the DMX repository is stored by the
        /// base factory for later runtime blocks.
        /// </summary>
        public EnumDmxBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<IDmxInterface> dmxRepository)
            : base(DmxBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, dmxRepository)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            DmxRuntimeBlock runtimeBlock = null;
            // A missing ID or a block of another type gives null here, so the method returns null
            // without creating anything.
            DmxDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as DmxDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Null or empty TargetId turns into Guid.Empty; other text must be a well-formed
                // Guid, or a FormatException is thrown.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                runtimeBlock = new DmxRuntimeBlock(workflowModel,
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
            // Callers must handle null, which marks a block that could not be matched.
            return runtimeBlock;
        }
    }
}
