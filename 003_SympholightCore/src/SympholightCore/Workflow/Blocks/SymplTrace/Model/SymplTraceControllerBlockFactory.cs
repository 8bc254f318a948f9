/*
 * Design-time factory for controller blocks that are bound to a device. It hands the device
 * manager, the model observer, the accepted device types and the synchronization target to
 * DeviceTargetBlockFactory. For each chosen target it creates a
 * SymplTraceControllerDesignTimeBlock labelled with that target's display name.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    internal sealed class SymplTraceControllerBlockFactory : DeviceTargetBlockFactory
    {
        public SymplTraceControllerBlockFactory(
            IDevicesManager devicesManager,
            WorkflowModelReferenceObserver deviceModelProvider,
            IEnumerable<ISystemDeviceType> deviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget synchronizationTarget)
            : base(SymplTraceControllerBlock.Type, devicesManager, deviceModelProvider, deviceTypes, model,
                synchronizationTarget, hierarchy)
        {
        }

        /// <summary>
        /// This field is static, so it is initialized before any instance constructor passes it to
        /// the base class.
        /// </summary>
        private static readonly HierarchyElement hierarchy = new HierarchyElement(
            "SymplTrace",
            "SymplTrace Controller",
            100, 26,
            string.Empty, "SymplTrace Controller",
            true, true, false);

        protected override IDesignTimeBlock CreateTargetBlock(
            IDesignTimeWorkflowModel model,
            string target,
            double modelX,
            double modelY,
            Guid registrationModelIdentifier,
            Guid cloningToken,
            WorkflowScheduleModes scheduleMode,
            Guid id)
        {
            // The block receives both the raw target and its display name, which is looked up
            // through the base factory.
            return new SymplTraceControllerDesignTimeBlock(model, target, GetTargetDisplayName(target), modelX, modelY,
                registrationModelIdentifier, cloningToken, scheduleMode, id);
        }
    }
}
