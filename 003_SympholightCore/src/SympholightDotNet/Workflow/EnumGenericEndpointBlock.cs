/*
 * Builds runtime generic endpoint blocks. It uses the non-generic base factory, so no functional
 * interface repository is involved. CreateRuntimeBlock finds the design-time block by ID and
 * converts its target ID to a Guid. It then builds a GenericEndpointRuntimeBlock from the
 * manufactured type, the device manager and the given IDs.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumGenericEndpointBlock : DeviceRuntimeBlockFactory
    {
        /// <summary>
        /// Only GenericEndpointBlock.Type and the three shared services go to the base factory;
        /// there is no repository argument.
        /// </summary>
        public EnumGenericEndpointBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider)
            : base(GenericEndpointBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            GenericEndpointRuntimeBlock runtimeBlock = null;
            // The cast result is null for an unknown ID or a block of a different type, and the
            // method then returns null.
            GenericEndpointDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as GenericEndpointDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId gives Guid.Empty; non-empty text that is not a Guid
                // makes the constructor throw.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // This runtime block gets the manufactured type and device manager but no
                // functional interface provider.
                runtimeBlock = new GenericEndpointRuntimeBlock(workflowModel,
                                                               initializationNotifier,
                                                               ManufacturedType,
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
