namespace A
{
    using System;

    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.Interfaces;

    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Base block type for blocks that use a repository of functional interfaces.
    /// </summary>
    /// <typeparam name="TInterface">The type of functional interface handled.</typeparam>
    internal abstract class ZKB<TInterface> : GFB where TInterface : IFunctionalInterface
    {
        /// <summary>
        /// Contains cached references to functional interfaces.
        /// </summary>
        protected readonly FunctionalInterfaceRepository<TInterface> functionalInterfaceRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZKB{TInterface}" /> class.
        /// </summary>
        /// <param name="blockType">The type of block handled by the current instance.</param>
        /// <param name="devicesManager">A library of devices that exist on the system.</param>
        /// <param name="designTimeModel">The design time workflow model.</param>
        /// <param name="functionalInterfaceProvider">An object that knows how to get functional interfaces.</param>
        /// <param name="repository">An object that contains cached references to functional interfaces.</param>
        protected ZKB(IBlockType blockType, DevicesManager devicesManager, IDesignTimeWorkflowModel designTimeModel, FunctionalInterfaceProvider functionalInterfaceProvider, FunctionalInterfaceRepository<TInterface> repository)
            : base(blockType, devicesManager, designTimeModel, functionalInterfaceProvider)
        {
            // The repository is required; null is rejected here instead of failing later when an
            // interface is looked up.
            if (repository == null)
            {
                throw new ArgumentNullException(EHC.H(4325));
            }
            this.functionalInterfaceRepository = repository;
        }
    }
}
