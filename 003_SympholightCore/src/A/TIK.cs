/*
 * Runtime block factory for DMX blocks, registered under QAK.E. E looks up the design-time block
 * by id, requires an AAK, and builds a YIK wired to the devices manager, interface provider and
 * DMX interface repository.
 */
namespace A
{
    using System;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;

    internal sealed class TIK : BIK<IDmxInterface>
    {
        public TIK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<IDmxInterface> interfaceRepository)
            : base(QAK.E, devicesManager, workflowModel, interfaceProvider, interfaceRepository)
        {
        }

        /// <summary>
        /// Returns null when no design-time block has this id or the block found is not an AAK.
        /// </summary>
        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId, object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            YIK result = null;
            AAK description = this._workflowModel.FindBlockByBlockId(blockId) as AAK;

            if (description != null)
            {
                // An empty TargetId means Guid.Empty, and a non-GUID string throws here.
                // ManufacturedType is passed so YIK carries this factory's block type.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                result = new YIK(runtimeModel, notifier, this.ManufacturedType, this._devicesManager, this._interfaceProvider, this._interfaceRepository, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }
}
