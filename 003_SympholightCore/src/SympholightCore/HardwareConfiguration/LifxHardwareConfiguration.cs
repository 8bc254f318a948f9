/*
 * Defines the "LifxOutline" block type, its design-time block and the target provider that places
 * it. The provider builds one TargetInstance per managed device and creates
 * LifxOutlineDesignTimeBlock instances for a chosen target. The block starts with the two common
 * outline ports and appends a TurnOn/TurnOff event-in pair for each bool attribute on the target's
 * lightbulb bus interface whose identifier begins with LightbulbBusInterface.PortIdBase. The pair
 * count is recomputed on construction, on target change and on load, and every change goes through
 * the LifxLightBulbCount setter, which rebuilds the port list.
 */
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Lightbulb.Topology;
using Torverex.Devices.Interfaces.Relay.Topology;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.HardwareConfiguration
{
    #region OutlineBlock

    /// <summary>
    /// Holds the shared block type, built once by the static constructor from the two common
    /// outline ports.
    /// </summary>
    internal static class LifxOutlineBlock
    {
        public static readonly IBlockType BlockType;

        static LifxOutlineBlock()
        {
            var ports = new IPortDescriptor[] { CommonOutlinePorts.FirstPortDescriptor, CommonOutlinePorts.SecondPortDescriptor };
            BlockType = new GeneratedBlockType(
                    "LifxOutline",
                    "LifxOutline",
                    false,
                    ports,
                    null,
                    null);
        }
    }

    internal sealed class LifxOutlineDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        private readonly HardwareConfigurationTargetProvider m_targetProvider;
        /// <summary>
        /// Number of ports present right after base construction; ports after it are the bulb
        /// pairs, so loading subtracts it from the saved port count.
        /// </summary>
        private readonly int m_portOffset;

        private int m_lifxLightBulbCount;
        /// <summary>
        /// Number of On/Off port pairs on the block; only the private setter changes it, and each
        /// change replaces the whole port list.
        /// </summary>
        public int LifxLightBulbCount
        {
            get { return m_lifxLightBulbCount; }
            private set
            {
                // Setting the same count leaves the ports untouched.
                if (m_lifxLightBulbCount != value)
                {
                    // Non-bulb ports come first in their existing order and surviving bulb ports
                    // follow, so the rebuilt list always ends with the bulb pairs.
                    var ports = new List<IDesignTimePort>(Ports.Where(p => !p.PortDescriptor.Identifier.StartsWith("LifxOutline", System.StringComparison.Ordinal)));
                    // Keeps the pairs that exist under both counts, relying on bulb ports being in
                    // creation order; going from 3 to 1 keeps 2 ports, from 2 to 3 keeps all 4.
                    ports.AddRange(Ports.Where(p => p.PortDescriptor.Identifier.StartsWith("LifxOutline", System.StringComparison.Ordinal))
                        .Take(2 * System.Math.Min(m_lifxLightBulbCount, value)));

                    var lifxCountPortDescriptors = new List<IPortDescriptor>();
                    // Only indexes from the old count up to the new one get new ports, numbered
                    // from 1; going from 2 to 3 adds LifxOutline3_TurnOn and LifxOutline3_TurnOff,
                    // and when shrinking the loop does not run.
                    for (var i = m_lifxLightBulbCount; i < value; i++)
                    {
                        lifxCountPortDescriptors.Add(new EventInPortDescriptor("LifxOutline" + (i + 1) + "_TurnOn",
                            "LIFX " + (i + 1) + " On", null));
                        lifxCountPortDescriptors.Add(new EventInPortDescriptor("LifxOutline" + (i + 1) + "_TurnOff",
                            "LIFX " + (i + 1) + " Off", null));
                    }
                    m_lifxLightBulbCount = value;

                    ports.AddRange(CreateDesignTimePorts(lifxCountPortDescriptors));
                    SetPorts(ports);
                }
            }
        }

        public LifxOutlineDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId,
            string targetType, HardwareConfigurationTargetProvider targetProvider, double locationX, double locationY,
            System.Guid id, System.Guid groupId, WorkflowScheduleModes scheduleMode, System.Guid profileId)
            : base(owner, LifxOutlineBlock.BlockType, targetId,
                targetType, locationX, locationY, id, groupId, scheduleMode, profileId, 80)
        {
            m_targetProvider = targetProvider;
            // Captured before InitializeTargetType adds bulb ports, so it counts only ports the
            // base block created.
            m_portOffset = Ports.Count;
            InitializeTargetType(targetId);
        }

        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);
            // Derives the pair count from the saved ports instead of the current target: 2 base
            // ports and 8 saved ports give (8 - 2) / 2 = 3 pairs, and an odd remainder is dropped.
            LifxLightBulbCount = (source.Ports.Count - m_portOffset) / 2;
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            if (m_targetProvider != null)
            {
                InitializeTargetType(newTargetId);
            }
        }

        private void InitializeTargetType(string targetId)
        {
            // Counts bool attributes on the lightbulb bus interface whose identifier starts with
            // PortIdBase; attributes of other types or prefixes are ignored.
            var lifxCount = 0;
            var bulbs = m_targetProvider.GetBusInterface(targetId, LightbulbBusInterface.Type);
            if (bulbs != null)
            {
                foreach (var t in bulbs.Attributes)
                {
                    if (t is IAttributeAccessor<bool> accesor)
                    {
                        if (accesor.Descriptor.Identifier.StartsWith(LightbulbBusInterface.PortIdBase, System.StringComparison.Ordinal))
                        {
                            lifxCount++;
                        }
                    }
                }
            }
            // With no lightbulb bus interface the count is 0, which removes every bulb port.
            LifxLightBulbCount = lifxCount;
        }
    }

    #endregion

    #region OutlineProvider

    /// <summary>
    /// Lists managed devices as targets under the "Dimmable light bulb(s)" hierarchy entry and
    /// creates LifxOutline blocks for them.
    /// </summary>
    internal sealed class LifxOutlineProvider : HardwareConfigurationTargetProvider
    {
        private static readonly HierarchyElement Hierarchy = new HierarchyElement("Generic",
            "LifxOutline", 100, 6, string.Empty, "Dimmable light bulb(s)", true, true, false);

        public LifxOutlineProvider(Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager devicesManager,
            HardwareConfigurationResources resources, ISystemDeviceType[] filterDeviceTypes,
            IDesignTimeWorkflowModel model,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget)
                : base(LifxOutlineBlock.BlockType, devicesManager, resources, filterDeviceTypes, model, synchronizationTarget, Hierarchy)
        {
        }

        protected override IDesignTimeBlock CreateDesignTimeInstance(IDesignTimeWorkflowModel owner, string targetId, double locationX, double locationY, System.Guid id, System.Guid groupId, WorkflowScheduleModes scheduleMode, System.Guid profileId)
        {
            return new LifxOutlineDesignTimeBlock(owner, targetId, GetTargetTypeValue(targetId), this, locationX, locationY, id, groupId, scheduleMode, profileId);
        }

        /// <summary>
        /// Uses the system device ID as the target key and the system device name as both display
        /// name and hierarchy display name.
        /// </summary>
        protected override TargetInstance CreateTargetInstance(IManagedDevice managedDevice)
        {
            string identifier = null;
            // Without a live device the identifier string stays null.
            if (managedDevice.LiveDevice != null)
            {
                identifier = managedDevice.LiveDevice.GetIdentifierString();
            }

            var systemDevice = managedDevice.SystemDevice;
            // Copies the provider's hierarchy element so each target carries its own display name.
            var hierarchy = new HierarchyElement(VisualHierarchy) { DisplayName = systemDevice.Name };
            var targetInstance = new TargetInstance(systemDevice.ID.ToString(), identifier, systemDevice.Name,
                systemDevice.Type.DisplayName, ManufacturedType, hierarchy, managedDevice.SystemDeviceID);
            // Keeps the tree entry's name in step with later renames of the target.
            targetInstance.DisplayNameChanged += OnTargetDisplayNameChanged;
            return targetInstance;
        }

        private static void OnTargetDisplayNameChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string> e)
        {
            var targetInstance = (TargetInstance)sender;
            // Builds a fresh element from the current one with the new name and assigns it, rather
            // than changing the existing element in place.
            var hierarchy = new HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = e.NewValue };
            targetInstance.TreeHierarchy = hierarchy;
        }
    }

    #endregion
}
