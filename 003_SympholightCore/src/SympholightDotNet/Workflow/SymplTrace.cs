/*
 * Holds two runtime factories, one for controller blocks and one for sensor blocks. Both find the
 * design-time block by ID, turn its target ID text into a Guid and construct the matching runtime
 * block, returning null when the block is missing or of another type. The controller factory is
 * bound to ISymplTraceController and passes the functional interface provider and controller
 * repository on. The sensor factory uses the non-generic base and gives its runtime block only the
 * device manager and the IDs.
 */
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    /// <summary>
    /// Controller factory; its functional interfaces come from the controller repository held by
    /// the base factory.
    /// </summary>
    internal sealed class EnumSymplTraceControllerBlock : DeviceRuntimeBlockFactory<ISymplTraceController>
    {
        /// <summary>
        /// The repository passed as vision2Repo goes to the base together with
        /// SymplTraceControllerBlock.Type, the block type this factory makes.
        /// </summary>
        public EnumSymplTraceControllerBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<ISymplTraceController> vision2Repo)
            : base(SymplTraceControllerBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, vision2Repo)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            SymplTraceControllerRuntimeBlock runtimeBlock = null;
            // Null here means the ID is unknown or names a block that is not a controller, and the
            // method then returns null.
            SymplTraceControllerDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as SymplTraceControllerDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId gives Guid.Empty; other text must be a valid Guid, or a
                // FormatException is thrown.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // The controller runtime block gets the interface provider and repository but no
                // manufactured type.
                runtimeBlock = new SymplTraceControllerRuntimeBlock(workflowModel,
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

    /// <summary>
    /// Sensor factory built on the non-generic base, so no functional interface repository is
    /// stored or passed on.
    /// </summary>
    internal sealed class EnumSymplTraceSensorBlock : DeviceRuntimeBlockFactory
    {
        /// <summary>
        /// Only SymplTraceSensorBlock.Type and the three shared services go to the base factory.
        /// </summary>
        public EnumSymplTraceSensorBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider)
            : base(SymplTraceSensorBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            SymplTraceSensorRuntimeBlock runtimeBlock = null;
            // An unknown ID or a block of another type gives null, and null is returned.
            SymplTraceSensorDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as SymplTraceSensorDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Same target ID rule as the controller factory: empty text becomes Guid.Empty,
                // and malformed text throws.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // The sensor runtime block gets the device manager and IDs only, with no
                // manufactured type, interface provider or repository.
                runtimeBlock = new SymplTraceSensorRuntimeBlock(workflowModel,
                                                                initializationNotifier,
                                                                devicesManager,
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
