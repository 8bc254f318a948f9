namespace A
{
    using System;

    using SympholightCore.Workflow.Blocks.SymplTrace.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;

    /// <summary>
    /// Block factory for SymplTrace sensor blocks.
    /// </summary>
    internal sealed class YMK : CIK
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="YMK" /> class for SymplTrace sensor blocks.
        /// </summary>
        /// <param name="devicesManager">The <see cref="IDevicesManager" /> that represents the devices manager for the current engine instance.</param>
        /// <param name="workflowModel">The <see cref="IDesignTimeWorkflowModel" /> that represents the current design-time workflow model.</param>
        /// <param name="interfaceProvider">The <see cref="FunctionalInterfaceProvider" /> that provides functional interfaces.</param>
        public YMK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider)
            : base(SymplTraceSensorBlock.Type, devicesManager, workflowModel, interfaceProvider)
        {
        }

        /// <summary>
        /// Creates a SymplTrace sensor <see cref="RuntimeBlock"/> for the design-time block with the given identifier.
        /// </summary>
        /// <returns>The created <see cref="RuntimeBlock" />, or <c>null</c> if no matching design-time block exists.</returns>
        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId,
            object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            HMK result = null;
            // A missing id, or a block that is not an AMK, yields null.
            AMK description = this._workflowModel.FindBlockByBlockId(blockId) as AMK;

            if (description != null)
            {
                // Null or empty TargetId becomes Guid.Empty; a malformed value throws
                // FormatException.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                // Unlike the controller block, the sensor block is given only the devices manager,
                // with no interface provider or repository.
                result = new HMK(runtimeModel, notifier, this._devicesManager, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }
}
