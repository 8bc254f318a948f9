// The SymplTrace controller block's runtime factory, as SympholightDotNet.Workflow.EnumSymplTraceControllerBlock
// has it (that file stays out of the build with the sensor factory beside it): for each controller block of
// the workflow a SymplTraceControllerRuntimeBlock bound to the controller interface of its target device.
using System;
using System.Linq;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Engine
{
    internal sealed class SymplTraceControllerRuntimeBlockFactory : DeviceRuntimeBlockFactory<ISymplTraceController>
    {
        /// <summary>
        /// Takes the repository of all SymplTrace interfaces; the blocks see its controllers.
        /// </summary>
        public SymplTraceControllerRuntimeBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, FunctionalInterfaceProvider functionalInterfaceProvider, IFunctionalInterfaceRepository<ISymplTraceInterface> symplTraceInterfaces)
            : base(SymplTraceControllerBlock.Type, devicesManager, workflowModel, functionalInterfaceProvider, new ControllerRepository(symplTraceInterfaces))
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationNotifier, Guid blockId, object state, WorkflowScheduleModes scheduleMode, Guid endpointId)
        {
            // Null when the workflow holds no controller block with this id.
            var designTimeBlock = designTimeWorkflowModel.FindBlockByBlockId(blockId) as SymplTraceControllerDesignTimeBlock;
            if (designTimeBlock == null)
            {
                return null;
            }

            var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
            return new SymplTraceControllerRuntimeBlock(workflowModel, initializationNotifier, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, blockId, state, scheduleMode, endpointId, targetId);
        }

        /// <summary>
        /// The controllers among the SymplTrace interfaces.
        /// </summary>
        private sealed class ControllerRepository : IFunctionalInterfaceRepository<ISymplTraceController>
        {
            private readonly IFunctionalInterfaceRepository<ISymplTraceInterface> m_interfaces;

            public ControllerRepository(IFunctionalInterfaceRepository<ISymplTraceInterface> interfaces)
            {
                if (interfaces == null) throw new ArgumentNullException(nameof(interfaces));

                this.m_interfaces = interfaces;
                interfaces.InterfaceAdded += (sender, e) => Raise(InterfaceAdded, e.Value);
                interfaces.InterfaceRemoved += (sender, e) => Raise(InterfaceRemoved, e.Value);
            }

            public event EventHandler<ValueEventArgs<ISymplTraceController>> InterfaceAdded;

            public event EventHandler<ValueEventArgs<ISymplTraceController>> InterfaceRemoved;

            public ISymplTraceController[] Interfaces => this.m_interfaces.Interfaces.OfType<ISymplTraceController>().ToArray();

            private void Raise(EventHandler<ValueEventArgs<ISymplTraceController>> handler, ISymplTraceInterface value)
            {
                if (value is ISymplTraceController controller)
                {
                    handler?.Invoke(this, new ValueEventArgs<ISymplTraceController>(controller));
                }
            }
        }
    }
}
