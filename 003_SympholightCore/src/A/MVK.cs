/*
 * Runtime block factory for relay blocks, registered under HAK.E. E looks up the design-time block
 * by id and requires it to be a YAK, then builds an EVK with the devices manager, interface
 * provider and relay interface repository. An unknown id or another block type gives null.
 */
namespace A
{
    using System;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces.Relay;
    using Torverex.Devices.Contracts.Internal.Interfaces;

    internal sealed class MVK : BIK<IRelayInterface>
    {
        public MVK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<IRelayInterface> interfaceRepository)
          : base(HAK.E, devicesManager, workflowModel, interfaceProvider, interfaceRepository)
        {
        }

        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId, object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            EVK result = null;
            YAK description = this._workflowModel.FindBlockByBlockId(blockId) as YAK;

            if (description != null)
            {
                // An empty TargetId maps to Guid.Empty, while a malformed one makes new Guid
                // throw. Unlike the analog, digital-input and DMX factories here, EVK is not given
                // ManufacturedType.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                result = new EVK(runtimeModel, notifier, this._devicesManager, this._interfaceProvider, this._interfaceRepository, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }
}
