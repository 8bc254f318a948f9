/*
 * Builds runtime glass touch infrared blocks. The design-time block is found by ID and its target
 * ID text is turned into a Guid. That Guid, the manufactured type, the device manager and the
 * design-time block itself are passed to a new GlassTouchInfraredRuntimeBlock. The factory derives
 * from the non-generic base, so no functional interface repository is passed on.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumGlassTouchInfraredBlock : DeviceRuntimeBlockFactory
    {
        /// <summary>
        /// GlassTouchInfraredBlock.Type fixes the block type, and the three shared services go to
        /// the base factory.
        /// </summary>
        public EnumGlassTouchInfraredBlock(IDevicesManager devicesManager, 
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider) : base(GlassTouchInfraredBlock.Type
                                           , devicesManager
                                           , workflowModel
                                           , functionalInterfaceProvider)

        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            GlassTouchInfraredRuntimeBlock runtimeBlock = null;
            // Null results from an unknown ID or from a block that is not a
            // GlassTouchInfraredDesignTimeBlock, and then null is returned.
            GlassTouchInfraredDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as GlassTouchInfraredDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Empty or null TargetId maps to Guid.Empty; other text must parse as a Guid, or a
                // FormatException is thrown.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // Alone among these device factories, it passes the design-time block as the last
                // argument, so the runtime block receives the design-time object itself and not
                // only its ID.
                runtimeBlock = new GlassTouchInfraredRuntimeBlock(workflowModel,
                                                                  initializationNotifier,
                                                                  ManufacturedType,
                                                                  devicesManager,
                                                                  blockId,
                                                                  state,
                                                                  scheduleMode,
                                                                  endpointId,
                                                                  targetId,
                                                                  designTimeBlock);
            }
            return runtimeBlock;
        }
    }
}
