using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.SharedMemory;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Devices.Interfaces.Serial;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Basics
{
    /// <summary>
    /// Holds the port and property descriptors and the block type of the system timing block.
    /// </summary>
    internal static partial class SystemTimingDescriptors
    {
        public static readonly IBlockType BlockType;
        public static readonly DoubleBlockPropertyDescriptor PeriodProperty;

        static SystemTimingDescriptors()
        {
            // Created with PortDirection.In and passive mode even though its identifier reads as
            // an output port; the identifier string is what gets persisted and matched.
            InputPort = new StringPortDescriptor(
                "OUTPUT_PORT",
                NamedStringAccessorKey.SystemTiming_OutputPort,
                PortDirection.In,
                AllowedPortModes.Passive,
                null,
                1, 1);

            // Period default is 5; no value range attribute is attached, so any double is
            // accepted.
            PeriodProperty = new DoubleBlockPropertyDescriptor(
                "PERIOD",
                NamedStringAccessorKey.SystemTiming_Period,
                5d,
                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                NamedStringAccessorKey.SystemTiming_PeriodDescription,
                null);

            IPortDescriptor[] ports = new IPortDescriptor[] { InputPort };
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[] { PeriodProperty };

            // The block type is built in the static constructor after both descriptors, so the
            // port and property arrays hold no null entries.
            BlockType = new SystemTimingType(
                NamedStringAccessorKey.SystemTiming_Name,
                NamedStringAccessorKey.SystemTiming_Description,
                false,
                ports,
                properties,
                null);
        }
    }

    /// <summary>
    /// Represents a workflow block of the system timing block type.
    /// </summary>
    internal sealed class SystemTiming : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Creates a new system timing workflow block instance.
        /// </summary>
        /// <param name="owningWorkflowModel">The workflow model which will own this workflow block.</param>
        /// <param name="targetId">The unique ID of the device the block targets.</param>
        /// <param name="targetTypes">The device types of the targeted device.</param>
        /// <param name="leftX">The left coordinate of the block.</param>
        /// <param name="topY">The top coordinate of the block.</param>
        /// <param name="workflowId">The ID of the workflow that the block belongs to.</param>
        /// <param name="rootId">The ID of the root that the block is mounted on.</param>
        /// <param name="scheduleMode">Determines what mode of scheduling the block is using to execute it's backend functionality.</param>
        /// <param name="scheduleModePeriodId">If scheduling is period based, the property integer id of the block's period property.</param>
        public SystemTiming(IDesignTimeWorkflowModel owningWorkflowModel, String targetId, String targetTypes, Double leftX, Double topY, Guid workflowId, Guid rootId, WorkflowScheduleModes scheduleMode, Guid scheduleModePeriodId)
            : base(owningWorkflowModel, SystemTimingDescriptors.BlockType, targetId, targetTypes, leftX, topY, workflowId, rootId, scheduleMode, scheduleModePeriodId, 80d)
        {
        }
    }

    /// <summary>
    /// Aggregate management class which creates system timing blocks for a device.
    /// </summary>
    internal sealed class SystemTimingController : SerialDeviceManager
    {
        public SystemTimingController(IDevicesManager devicesManager, ISharedMemoryManager sharedMemoryManager, IEnumerable<ISystemDeviceType> systemDeviceTypes, IDesignTimeWorkflowModel owningWorkflowModel, ISynchronizationTarget synchronizationTarget)
            : base(SystemTimingDescriptors.BlockType, devicesManager, sharedMemoryManager, systemDeviceTypes, owningWorkflowModel, synchronizationTarget, ParentElement)
        {
        }

        /// <summary>
        /// Sort value 100 places this parent ahead of the serial decoder parent, which uses 110.
        /// </summary>
        private static readonly HierarchyElement ParentElement = new HierarchyElement(
            "BlockParent_SystemTiming",
            NamedStringAccessorKey.SystemTiming_Description,
            100,
            16,
            String.Empty,
            TorverexFrameworkStrings.SelectableElement_Image_SystemTiming,
            true,
            true,
            false);

        protected override IDesignTimeBlock CreateDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, String deviceUniqueId, Double x, Double y, Guid workflowId, Guid rootId, WorkflowScheduleModes scheduleMode, Guid scheduleModePeriodId)
        {
            // Unlike the decoder controller, no bus interfaces are looked up; the block only needs
            // the target id and its device types.
            return new SystemTiming(workflowModel, deviceUniqueId, GetDeviceTypes(deviceUniqueId), x, y, workflowId, rootId, scheduleMode, scheduleModePeriodId);
        }
    }
}
