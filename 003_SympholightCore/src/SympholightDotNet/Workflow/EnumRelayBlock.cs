/*
 * Builds runtime relay blocks from design-time relay blocks. CreateRuntimeBlock finds the
 * design-time block by ID and converts its target ID text to a Guid. It then makes a
 * RelayRuntimeBlock with the device manager, functional interface provider and relay repository
 * held by the base factory.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Relay;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumRelayBlock : DeviceRuntimeBlockFactory<IRelayInterface>
    {
        /// <summary>
        /// RelayBlock.Type sets the produced block type, and the relay repository goes to the base
        /// factory.
        /// </summary>
        public EnumRelayBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<IRelayInterface> relayRepository)
            : base(RelayBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, relayRepository)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            RelayRuntimeBlock runtimeBlock = null;
            // An unknown ID, or a block that is not a RelayDesignTimeBlock, gives null, and the
            // method then returns null.
            RelayDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as RelayDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Null or empty target text gives Guid.Empty; non-empty text must be a valid Guid,
                // or a FormatException is thrown.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // Unlike the analog IO, digital input and DMX factories, this runtime block gets
                // no manufactured type.
                runtimeBlock = new RelayRuntimeBlock(workflowModel,
                                                     initializationNotifier,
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
