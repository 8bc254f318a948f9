/*
 * Runtime block factory for digital-input blocks, registered under VAK.arn. E looks up the
 * design-time block by id, requires a CAK, and builds an LIK bound to the digital-input interface
 * repository.
 */
namespace A
{
    using System;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;

    internal sealed class NIK : BIK<IDigitalInputInterface>
    {
        public NIK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<IDigitalInputInterface> interfaceRepository)
            : base(VAK.arn, devicesManager, workflowModel, interfaceProvider, interfaceRepository)
        {
        }

        /// <summary>
        /// Returns null when the id is unknown or the block is not a CAK, so callers must handle a
        /// missing runtime block.
        /// </summary>
        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId, object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            LIK result = null;
            CAK description = this._workflowModel.FindBlockByBlockId(blockId) as CAK;

            if (description != null)
            {
                // An empty TargetId yields Guid.Empty, and a malformed one throws FormatException.
                // ManufacturedType is passed on so the runtime block knows its block type.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                result = new LIK(runtimeModel, notifier, this.ManufacturedType, this._devicesManager, this._interfaceProvider, this._interfaceRepository, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }
}
