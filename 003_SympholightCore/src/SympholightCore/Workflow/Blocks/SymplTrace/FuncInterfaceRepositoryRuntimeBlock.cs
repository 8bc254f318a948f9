using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace
{
    /// <summary>
    /// Base of the SymplTrace blocks that drive one functional interface of their target device:
    /// <see cref="PhysicalDeviceSwitchRuntimeBlock{T}"/> under the names these blocks use. The
    /// bound interface is <see cref="GetTargetDevice"/>; when the interface repository reports the
    /// target's interface it is bound, registered for input and <see cref="OnBindDevice"/> runs;
    /// when it is removed it is unregistered.
    /// </summary>
    internal abstract class FuncInterfaceRepositoryRuntimeBlock<T> : PhysicalDeviceSwitchRuntimeBlock<T>
        where T : IFunctionalInterface
    {
        protected FuncInterfaceRepositoryRuntimeBlock(RuntimeWorkflowModel parentModel,
                                                      INotifyInitialized notifyInitialized,
                                                      IBlockType blockType,
                                                      IDevicesManager devicesManager,
                                                      FunctionalInterfaceProvider functionalInterfaceProvider,
                                                      IFunctionalInterfaceRepository<T> functionalInterfaceRepository,
                                                      Guid viewId,
                                                      object modelId,
                                                      WorkflowScheduleModes scheduleMode,
                                                      Guid instanceId,
                                                      Guid typeId)
            : base(parentModel, notifyInitialized, blockType, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, viewId, modelId, scheduleMode, instanceId, typeId)
        {
        }

        protected FunctionalInterfaceProvider FunctionalInterfaceProvider => this.m_functionalInterfaceProvider;

        /// <summary>
        /// The bound functional interface of the target device; default when none is bound.
        /// </summary>
        protected T GetTargetDevice()
        {
            return Interface;
        }

        protected void SetTargetDevice(T functionalInterface)
        {
            SetInterface(functionalInterface);
        }

        protected override void OnInterfaceAdded(T targetInterface)
        {
            base.OnInterfaceAdded(targetInterface);
            OnRegisterForInput(targetInterface);
            OnBindDevice(targetInterface);
        }

        protected override void OnInterfaceRemoved(T targetInterface)
        {
            base.OnInterfaceRemoved(targetInterface);
            OnUnregisterForInput(targetInterface);
        }

        protected virtual void OnBindDevice(T functionalInterface)
        {
        }

        protected virtual void OnRegisterForInput(T functionalInterface)
        {
        }

        protected virtual void OnUnregisterForInput(T functionalInterface)
        {
        }
    }
}
