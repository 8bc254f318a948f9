/*
 * Extends the device-switch factory base with a functional-interface repository for one interface
 * kind T, kept for subclasses that build blocks bound to physical interfaces of that kind. The
 * base constructor checks its own three dependencies first, so a null repository is reported as
 * ArgumentNullException only after those checks have passed.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
    internal abstract class AbstractPhysicalDeviceSwitchRuntimeBlockFactory<T> : AbstractDeviceSwitchRuntimeBlockFactory
        where T : IFunctionalInterface
    {
        protected readonly IFunctionalInterfaceRepository<T> m_functionalInterfaceRepository;

        protected AbstractPhysicalDeviceSwitchRuntimeBlockFactory(IBlockType blockType, IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeParentModel, FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<T> functionalInterfaceRepository)
            : base(blockType, devicesManager, designTimeParentModel, functionalInterfaceProvider)
        {
            if (functionalInterfaceRepository == null) throw new ArgumentNullException(nameof(functionalInterfaceRepository));

            this.m_functionalInterfaceRepository = functionalInterfaceRepository;
        }
    }
}
