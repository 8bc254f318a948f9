namespace A
{
    using System;

    using SympholightCore.Workflow.Blocks.SymplTrace.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;

    /// <summary>
    /// Block factory for SymplTrace controller blocks.
    /// </summary>
    internal sealed class RMK : BIK<ISymplTraceController>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RMK" /> class for SymplTrace controller blocks.
        /// </summary>
        /// <param name="devicesManager">The <see cref="IDevicesManager" /> that represents the devices manager for the current engine instance.</param>
        /// <param name="workflowModel">The <see cref="IDesignTimeWorkflowModel" /> that represents the current design-time workflow model.</param>
        /// <param name="interfaceProvider">The <see cref="FunctionalInterfaceProvider" /> that provides functional interfaces.</param>
        /// <param name="interfaceRepository">The <see cref="IFunctionalInterfaceRepository{T}" /> of <see cref="ISymplTraceController" />.</param>
        public RMK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<ISymplTraceController> interfaceRepository)
            : base(SymplTraceControllerBlock.Type, devicesManager, workflowModel, interfaceProvider, interfaceRepository)
        {
        }

        /// <summary>
        /// Creates a SymplTrace controller <see cref="RuntimeBlock"/> for the design-time block with the given identifier.
        /// </summary>
        /// <returns>The created <see cref="RuntimeBlock" />, or <c>null</c> if no matching design-time block exists.</returns>
        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId,
            object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            SMK result = null;
            // A missing id, or a block that is not a WMK, leaves result null.
            WMK description = this._workflowModel.FindBlockByBlockId(blockId) as WMK;

            if (description != null)
            {
                // Null or empty TargetId means no target (Guid.Empty). A malformed string throws
                // FormatException instead of returning null.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);

                // The controller block gets the interface provider and the repository, so it can
                // resolve its controller interface.
                result = new SMK(runtimeModel, notifier, this._devicesManager, this._interfaceProvider, this._interfaceRepository, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }
}
