/*
 * Two runtime block factories: each turns a design-time block, looked up by id in the design-time
 * workflow model, into a runtime block bound to a target. E looks the block up, casts it to the
 * descriptor type it expects and turns its TargetId string into a Guid before building the runtime
 * block. An unknown id or a block of another descriptor type gives null. AIK also holds one
 * editable device-access cache selected by M, and every runtime block it builds receives the cache
 * current at that moment.
 */
namespace A
{
    using System;

    using SympholightCore.Cache;
    using SympholightCore.Cache.DeviceAccessBlock;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces;
    using Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo;

    internal sealed class WIK : BIK<IAnalogIoInterface>
    {
        public WIK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, IFunctionalInterfaceRepository<IAnalogIoInterface> interfaceRepository)
            : base(XAK.E, devicesManager, workflowModel, interfaceProvider, interfaceRepository)
        {
        }

        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId, object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            OIK result = null;
            KAK description = this._workflowModel.FindBlockByBlockId(blockId) as KAK;

            if (description != null)
            {
                // A null or empty TargetId becomes Guid.Empty. A non-empty string that is not a
                // valid GUID makes new Guid throw FormatException, so E fails instead of returning
                // null.
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                result = new OIK(runtimeModel, notifier, this.ManufacturedType, this._devicesManager, this._interfaceProvider, this._interfaceRepository, blockId, data, modes, ownerId, targetId);
            }

            return result;
        }
    }

    internal sealed class AIK : CIK
    {
        private readonly CacheManager cacheManager;

        private string cacheIdentifier;

        public AIK(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider interfaceProvider, CacheManager cacheManager)
            : base(UAK.E, devicesManager, workflowModel, interfaceProvider)
        {
            this.cacheManager = cacheManager;
        }

        public DeviceAccessBlockEditableCache DeviceAccessBlockEditableCache { get; private set; }

        public string M
        {
            get
            {
                return this.cacheIdentifier;
            }

            set
            {
                // Assigning the identifier already held, including null when none is set, returns
                // at once, so the current cache is neither saved nor replaced.
                if (value == this.cacheIdentifier)
                {
                    return;
                }

                this.cacheIdentifier = value;

                // Before it is replaced, the previous cache is written to disk and unregistered
                // from the shared cache manager, then the property is cleared.
                if (this.DeviceAccessBlockEditableCache != null)
                {
                    this.DeviceAccessBlockEditableCache.WriteToDisk();
                    this.cacheManager.UnRegisterCache(this.DeviceAccessBlockEditableCache);
                    this.DeviceAccessBlockEditableCache = null;
                }

                this.DeviceAccessBlockEditableCache = new DeviceAccessBlockEditableCache(this.cacheManager, this.cacheIdentifier);
            }
        }

        internal override RuntimeBlock E(RuntimeWorkflowModel runtimeModel, INotifyInitialized notifier, Guid blockId, object data, WorkflowScheduleModes modes, Guid ownerId)
        {
            QIK result = null;
            GAK description = this._workflowModel.FindBlockByBlockId(blockId) as GAK;

            if (description != null)
            {
                Guid targetId = string.IsNullOrEmpty(description.TargetId) ? Guid.Empty : new Guid(description.TargetId);
                // The block keeps the cache reference it is given here: null if M was never set,
                // and unaffected by later changes of M.
                result = new QIK(runtimeModel, notifier, this._devicesManager, blockId, data, modes, ownerId, targetId, this.DeviceAccessBlockEditableCache);
            }

            return result;
        }
    }
}
