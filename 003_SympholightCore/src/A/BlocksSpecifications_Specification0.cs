/*
 * Registers the BooleanComparer block with the workflow designer. The group type hands
 * BooleanComparerBlockSpecification.BlockDefinition and a fixed hierarchy entry to its WYS base,
 * and its D override creates a BooleanComparerBlock on each call. Both types read the same static
 * BlockDefinition, so the first use of either one runs the specification's static constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace A
{
    internal sealed class BooleanComparerBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Passes every argument through to TargetBasedDesignTimeBlock unchanged, adding the shared
        /// BooleanComparer definition and the constant 80d.
        /// </summary>
        public BooleanComparerBlock(
            IDesignTimeWorkflowModel model,
            string blockType,
            string layoutInfo,
            double x,
            double y,
            Guid location,
            Guid id,
            WorkflowScheduleModes scheduleMode,
            Guid targetSystemPhysicalDevice)
            : base(model, BooleanComparerBlockSpecification.BlockDefinition, blockType, layoutInfo, x, y, location, id, scheduleMode, targetSystemPhysicalDevice, 80d)
        {
        }
    }


    internal sealed class BooleanComparerGroupType : WYS
    {
        /// <summary>
        /// Built once and shared by every BooleanComparerGroupType instance. Its first argument is
        /// the same as in ToneSensorGroupType's hierarchy, and it differs from that one in the
        /// fourth argument (2 here, 3 there).
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            OPS.K(122427),
            OPS.K(116993),
            90,
            2,
            string.Empty,
            OPS.K(122944),
            true,
            true,
            false);

        public BooleanComparerGroupType(
            IDevicesManager devicesManager,
            SAM sam,
            IEnumerable<ISystemDeviceType> systemPhysicalDevices,
            IDesignTimeWorkflowModel domainModel,
            ISynchronizationTarget synchronizationTarget)
            : base(BooleanComparerBlockSpecification.BlockDefinition, devicesManager, sam, systemPhysicalDevices, domainModel, synchronizationTarget, BooleanComparerGroupType.Hierarchy)
        {
        }

        protected override IDesignTimeBlock D(IDesignTimeWorkflowModel model, string blockType, double x, double y, Guid location, Guid id, WorkflowScheduleModes scheduleMode, Guid targetSystemPhysicalDevice)
        {
            // The string N returns for blockType becomes the new block's layoutInfo, and the other
            // arguments pass straight through.
            String layoutInfo = N(blockType);
            return new BooleanComparerBlock(model, blockType, layoutInfo, x, y, location, id, scheduleMode, targetSystemPhysicalDevice);
        }
    }
}
