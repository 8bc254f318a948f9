using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Runtime factory of blocks bound to a device; hands the device services and the design-time
    /// model (where the block's target is looked up) to the blocks it creates.
    /// </summary>
    internal abstract class DeviceRuntimeBlockFactory : RuntimeBlockFactory
    {
        protected readonly IDevicesManager devicesManager;

        protected readonly IDesignTimeWorkflowModel designTimeWorkflowModel;

        protected readonly FunctionalInterfaceProvider functionalInterfaceProvider;

        protected DeviceRuntimeBlockFactory(IBlockType manufacturedType, IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, FunctionalInterfaceProvider functionalInterfaceProvider)
            : base(manufacturedType)
        {
            this.devicesManager = devicesManager;
            this.designTimeWorkflowModel = designTimeWorkflowModel;
            this.functionalInterfaceProvider = functionalInterfaceProvider;
        }
    }

    /// <summary>
    /// Runtime factory of blocks bound to one kind of functional interface of a device.
    /// </summary>
    internal abstract class DeviceRuntimeBlockFactory<TInterface> : DeviceRuntimeBlockFactory
        where TInterface : IFunctionalInterface
    {
        protected readonly IFunctionalInterfaceRepository<TInterface> functionalInterfaceRepository;

        protected DeviceRuntimeBlockFactory(IBlockType manufacturedType, IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<TInterface> functionalInterfaceRepository)
            : base(manufacturedType, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
        {
            this.functionalInterfaceRepository = functionalInterfaceRepository;
        }
    }
}
