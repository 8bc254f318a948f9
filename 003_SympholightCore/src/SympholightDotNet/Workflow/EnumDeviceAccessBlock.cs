/*
 * Builds runtime device access blocks and owns the editable cache handed to them. Setting
 * CacheName swaps that cache: the old one is written to disk and unregistered from the cache
 * manager, then a new one is made for the new name. CreateRuntimeBlock passes whatever cache is
 * current at that moment to each DeviceAccessRuntimeBlock it builds. Until CacheName is first set
 * to a new value the cache is null, and runtime blocks receive null.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Cache;
using SympholightCore.Cache.DeviceAccessBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumDeviceAccessBlock : DeviceRuntimeBlockFactory
    {
        /// <summary>
        /// Cache manager that each DeviceAccessBlockEditableCache is created with and later
        /// unregistered from.
        /// </summary>
        private readonly CacheManager cacheManager;
        private string cacheName;

        public EnumDeviceAccessBlock(IDevicesManager devicesManager,
            IDesignTimeWorkflowModel workflowModel,
            FunctionalInterfaceProvider functionalInterfaceProvider,
            CacheManager cacheManager)
            : base(DeviceAccessBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider)
        {
            this.cacheManager = cacheManager;
        }

        /// <summary>
        /// Null until CacheName is first changed, then replaced on every later name change.
        /// </summary>
        public DeviceAccessBlockEditableCache DeviceAccessBlockEditableCache { get; private set; }

        public string CacheName
        {
            get
            {
                return cacheName;
            }
            set
            {
                // Setting the current name again does nothing, so the cache is not flushed and
                // rebuilt. Because cacheName starts as null, setting null first also leaves the
                // cache null.
                if (value == cacheName)
                {
                    return;
                }
                cacheName = value;
                // The old cache is saved and unregistered before the reference is dropped, so its
                // edits are written out and the manager no longer tracks it.
                if (DeviceAccessBlockEditableCache != null)
                {
                    DeviceAccessBlockEditableCache.WriteToDisk();
                    cacheManager.UnRegisterCache(DeviceAccessBlockEditableCache);
                    DeviceAccessBlockEditableCache = null;
                }
                // A new cache is made for any new name, including null or empty.
                DeviceAccessBlockEditableCache = new DeviceAccessBlockEditableCache(cacheManager, cacheName);
            }
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                                          INotifyInitialized initializationNotifier,
                                                          Guid blockId,
                                                          object state,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid endpointId)
        {
            DeviceAccessRuntimeBlock runtimeBlock = null;
            // A missing block or one of another type yields null, and the method then returns
            // null.
            DeviceAccessDesignTimeBlock designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as DeviceAccessDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // A null or empty TargetId maps to Guid.Empty; other text must be a valid Guid, or
                // a FormatException is thrown.
                Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                // Unlike the interface-based factories, this runtime block gets no manufactured
                // type or functional interface provider. It gets the current editable cache
                // instead, which is null if CacheName was never set.
                runtimeBlock = new DeviceAccessRuntimeBlock(workflowModel,
                                                            initializationNotifier,
                                                            devicesManager,
                                                            blockId,
                                                            state,
                                                            scheduleMode,
                                                            endpointId,
                                                            targetId,
                                                            DeviceAccessBlockEditableCache);
            }
            return runtimeBlock;
        }
    }
}
