/*
 * Builds runtime digital input blocks from design-time ones. CreateRuntimeBlock finds the
 * design-time block by ID and converts its target ID text to a Guid. It then builds a
 * DigitalInputRuntimeBlock that receives the manufactured type, device manager, functional
 * interface provider and digital input repository kept by the base factory, so all blocks made
 * here share those services.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumDigitalInputBlock : DeviceRuntimeBlockFactory<IDigitalInputInterface>
    {
        /// <summary>
        /// The digital input repository is handed to the base factory together with
        /// DigitalInputBlock.Type, the block type this factory produces.
        /// </summary>
        public EnumDigitalInputBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<IDigitalInputInterface> digitalInputRepository)
            : base(DigitalInputBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, digitalInputRepository)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            DigitalInputRuntimeBlock runtimeBlock = null;
            // The result is null when the ID is unknown or belongs to a block that is not a
            // DigitalInputDesignTimeBlock; in that case no runtime block is made and null is
            // returned.
            DigitalInputDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as DigitalInputDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Empty or null target text becomes Guid.Empty, while malformed non-empty text
                // makes the Guid constructor throw.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // Block, schedule and endpoint IDs are passed through unchanged from the caller.
                runtimeBlock = new DigitalInputRuntimeBlock(workflowModel,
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
