using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    /// <summary>
    /// Factory for the GlassTouchT12Block
    /// </summary>
    internal sealed class GlassTouchT12BlockFactory : DeviceRuntimeBlockFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GlassTouchT12BlockFactory"/> class.
        /// </summary>
        /// <param name="deviceManager">The device manager.</param>
        /// <param name="workflowModel">The workflow model.</param>
        /// <param name="functionalInterfaceProvider">The functional interface provider.</param>
        public GlassTouchT12BlockFactory(IDevicesManager deviceManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider functionalInterfaceProvider)
            : base(GlassTouchT12Block.Type, deviceManager, workflowModel, functionalInterfaceProvider)
        {
        }

        /// <summary>
        /// Creates the block.
        /// </summary>
        /// <param name="runtimeWorkflowModel">The runtime model.</param>
        /// <param name="owner">The register/unregister block.</param>
        /// <param name="blockId">The block identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="spawnMode">The spawn mode.</param>
        /// <param name="spawnId">The spawn identifier.</param>
        /// <returns>
        /// The runtime block.
        /// </returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized owner, Guid blockId, Object settings, WorkflowScheduleModes spawnMode, Guid spawnId)
        {
            // Stays null when no matching design block exists, so callers must handle a null
            // result.
            GlassTouch12ButtonRuntimeBlock block = null;

            // The "as" cast gives null both when the id is unknown and when the block is of
            // another design type, so both cases end in a null return.
            GlassTouchT12DesignTimeBlock designBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as GlassTouchT12DesignTimeBlock;
            if (designBlock != null)
            {
                // An empty or null TargetId becomes Guid.Empty. Any other text must be a valid
                // Guid string, or the Guid constructor throws a FormatException out of this
                // method.
                Guid targetId = string.IsNullOrEmpty(designBlock.TargetId) ? Guid.Empty : new Guid(designBlock.TargetId);

                // The runtime block gets the same blockId as its design block, so the two can be
                // matched later. The target comes from the design block, not from settings.
                block = new GlassTouch12ButtonRuntimeBlock(runtimeWorkflowModel, owner, ManufacturedType, devicesManager, functionalInterfaceProvider, blockId, settings, spawnMode, spawnId, targetId);
            }

            // Returns null unless the design block was found and had the expected type.
            return block;
        }
    }
}
