/*
 * Registers a design-time workflow block type, together with the block class and the manager that
 * creates its instances. The type has one passive string input port and one double property that
 * defaults to 5. The static constructor of the descriptor class builds the port and property
 * descriptors first and then the BlockType. The block and the manager both hand that same
 * BlockType to their base constructors, so every instance shares one set of descriptors. The
 * manager's CreateBlock override builds each block and names it through GetBlockInstanceName.
 */
using System;
using System.Collections.Generic;

using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.AnalogIo.Topology;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.InterchangeableInputs;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.ServiceBlocks
{
    internal static partial class SymphoniaInputLogicTypeDescriptor
    {
        public static readonly IBlockType BlockType;

        public static readonly DoubleBlockPropertyDescriptor NowProperty;

        /// <summary>
        /// C# runs this static constructor before the first access to any static field of the
        /// class. BlockType and the descriptors are therefore already built when the block, or the
        /// manager's static hierarchy field, first reads them.
        /// </summary>
        static SymphoniaInputLogicTypeDescriptor()
        {
            IPort = new StringPortDescriptor(Resources.SymphoniaInputLogicType_IPort_Name, Resources.SymphoniaInputLogicType_IPort_DisplayName, PortDirection.In, AllowedPortModes.Passive);

            // The default value is 5, and the property can be read both at design time and at
            // runtime.
            NowProperty = new DoubleBlockPropertyDescriptor(Resources.SymphoniaInputLogicType_NowProperty_Name, Resources.SymphoniaInputLogicType_NowProperty_Name, 5, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaInputLogicType_NowProperty_Description);

            // The descriptors must exist before the BlockType that receives these arrays is
            // constructed.
            var ports = new IPortDescriptor[] { IPort };
            var properties = new BlockPropertyDescriptor[] { NowProperty };

            BlockType = new BlockType(Resources.SymphoniaInputLogicType_Name, Resources.SymphoniaInputLogicType_DisplayName, false, ports, properties);
        }
    }

    /// <summary>
    /// This class adds nothing to its base type. It only binds every instance to the fixed
    /// BlockType above.
    /// </summary>
    internal sealed class SymphoniaInputLogicBlock : TargetBasedDesignTimeBlock
    {
        public SymphoniaInputLogicBlock(IDesignTimeWorkflowModel workflow, string id, string displayName, double positionX, double positionY, Guid controlPortConnectorId, Guid statusPortConnectorId, WorkflowScheduleModes mode, Guid scheduleBlockId)
            : base(workflow, SymphoniaInputLogicTypeDescriptor.BlockType, id, displayName, positionX, positionY, controlPortConnectorId, statusPortConnectorId, mode, scheduleBlockId)
        {
        }
    }

    internal sealed class SymphoniaInputLogicBlockManager : BaseServiceBlockManager
    {
        public SymphoniaInputLogicBlockManager(DevicesManager deviceManager, SymphoniaInputManager symphoniaInputManager, IEnumerable<SystemDeviceType> supportedDeviceTypes, IDesignTimeWorkflowModel workflow, ISynchronizationTarget synchronizationTarget)
            : base (SymphoniaInputLogicTypeDescriptor.BlockType, deviceManager, symphoniaInputManager, supportedDeviceTypes, workflow, synchronizationTarget, _visualHierarchy)
        {
        }

        /// <summary>
        /// Static fields are initialized before any instance constructor runs, so this value is
        /// ready when the constructor hands it to the base class. Reading BlockType.DisplayName
        /// here triggers the descriptor's static constructor if it has not run yet.
        /// </summary>
        private static readonly HierarchyElement _visualHierarchy = new HierarchyElement(Resources.ServicesVisualHierarchyElement, SymphoniaInputLogicTypeDescriptor.BlockType.DisplayName, 0x64, 0x10, string.Empty, Resources.ServiceBlocks_Group_LCI, true, true);

        protected override IDesignTimeBlock CreateBlock(IDesignTimeWorkflowModel workflow, string id, double positionX, double positionY, Guid controlPortConnectorId, Guid statusPortConnectorId, WorkflowScheduleModes mode, Guid scheduleBlockId)
        {
            // The display name is derived from the id through GetBlockInstanceName, not passed in
            // by the caller.
            return new SymphoniaInputLogicBlock(workflow, id, GetBlockInstanceName(id), positionX, positionY, controlPortConnectorId, statusPortConnectorId, mode, scheduleBlockId);
        }
    }
}
