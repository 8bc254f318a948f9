/*
 * Base for factories that build device-switch runtime blocks. It hands the block type to
 * RuntimeBlockFactory and keeps the devices manager, the parent design-time workflow model and the
 * functional-interface provider as protected fields, which subclasses pass into the blocks they
 * create. A null for any of the three throws before any field is set.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
    internal abstract class AbstractDeviceSwitchRuntimeBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Shared with subclasses and not null after construction, because the constructor checks
        /// each dependency first.
        /// </summary>
        protected readonly IDevicesManager m_devicesManager;
        protected readonly IDesignTimeWorkflowModel m_designTimeParentModel;
        protected readonly FunctionalInterfaceProvider m_functionalInterfaceProvider;

        protected AbstractDeviceSwitchRuntimeBlockFactory(IBlockType blockType, IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeParentModel, FunctionalInterfaceProvider functionalInterfaceProvider)
            : base(blockType)
        {
            if (devicesManager == null) throw new ArgumentException(nameof(devicesManager));
            if (designTimeParentModel == null) throw new ArgumentException(nameof(designTimeParentModel));
            if (functionalInterfaceProvider == null) throw new ArgumentException(nameof(functionalInterfaceProvider));

            this.m_devicesManager = devicesManager;
            this.m_designTimeParentModel = designTimeParentModel;
            this.m_functionalInterfaceProvider = functionalInterfaceProvider;
        }
    }
}
