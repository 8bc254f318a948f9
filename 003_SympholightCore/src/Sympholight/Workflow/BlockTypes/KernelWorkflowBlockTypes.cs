/*
 * Defines the min-value kernel block: a static descriptor with execution, completed and InputSet
 * ports and an EnableNotification flag, a design-time block, and the block type that creates it
 * for devices. The block sizes its inputs from the number of analog input bus interfaces that the
 * block type reports for the selected target, and on load from the stored port count, whichever is
 * larger. Each input adds three ports and four properties after the fixed ones, and changing one
 * side of a minimum/maximum pair moves the other side so the minimum never exceeds the maximum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.AnalogIo.Topology;
using Sympholight.Workflow.BlockFactories;
using Sympholight.Workflow.BlockTypes;
using SympholightCore.Collections;
using SympholightCore.Resources;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;
using SympholightCore.Workflow.Services;

namespace Sympholight.Workflow.BlockTypes
{
    internal static class MinValue
    {
        // Blocktype descriptors
        public static readonly IBlockType Descriptor;

        // Port descriptors
        public static readonly Int64PortDescriptor InputSetDescriptor;

        // Property descriptors
        public static readonly BoolBlockPropertyDescriptor EnableNotificationDescriptor;

        static MinValue()
        {
            // Int64 output port in active mode that must have exactly one connection, since the
            // minimum and maximum are both 1.
            InputSetDescriptor = new Int64PortDescriptor("InputSet",// ID
                "Target",// Name
                PortDirection.Out, // Direction
                AllowedPortModes.Active, // AllowedModes
                null, // AttributeDescriptors
                1, // MinConnections
                1); // MaxConnections

            // Defaults to false and can be read at design time and at runtime.
            EnableNotificationDescriptor = new BoolBlockPropertyDescriptor("EnableNotification", // ID
                "EnableNotification", // Name
                false, // DefaultValue
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, // Access
                PropertyDisplayName.EnableNotificationTooltip, // Tooltip
                null); // DataTypes

            // Only these three ports are declared on the type; MinValueBlock adds the analog input
            // ports per block at design time.
            var portDescriptors = new IPortDescriptor[] { PredefinedPortDescriptors.ExecutionDescriptor, PredefinedPortDescriptors.CompletedDescriptor, InputSetDescriptor };
            var propertyDescriptors = new BlockPropertyDescriptor[] { EnableNotificationDescriptor };
            Descriptor = new KernelSystemModuleType("KernelMinValue", // ID
                MinValueResources.MinValueName, // Name
                false, // MultipleCompletes
                portDescriptors, // portDescriptors
                propertyDescriptors, // PropertyDescriptors
                null); // InterchangeableInputDescriptors
        }
    }

    internal sealed class MinValueBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Maps each minimum property to its maximum property and vice versa.
        /// </summary>
        private readonly Dictionary<BlockPropertyDescriptor, BlockPropertyDescriptor> m_counterparts;

        /// <summary>
        /// Used to query the target's bus interfaces through GetBusInterfaces.
        /// </summary>
        private readonly TargetBasedDesignTimeBlockType m_blockType;

        /// <summary>
        /// Snapshot of the properties present when the constructor body runs; anything after them
        /// in Properties belongs to an input, four per input.
        /// </summary>
        private readonly ReadOnlyCollection<IDesignTimeBlockProperty> m_properties;

        /// <summary>
        /// Snapshot of the ports present when the constructor body runs; anything after them in
        /// Ports belongs to an input, three per input.
        /// </summary>
        private readonly ReadOnlyCollection<IDesignTimePort> m_ports;

        private int m_inputCount;

        // Constructor for block factory (create new)
        public MinValueBlock(
            IDesignTimeWorkflowModel workflowModel,
            string targetId,
            string name,
            TargetBasedDesignTimeBlockType blockType,
            double x,
            double y,
            Guid id,
            Guid scheduleId,
            WorkflowScheduleModes scheduleMode,
            Guid workflowServiceBlockId)
            : base(workflowModel, MinValue.Descriptor, targetId, name, x, y, id, scheduleId, scheduleMode, workflowServiceBlockId, 80d)
        {
            // The counterpart map and both snapshots must exist before UpdateInputCount, because
            // building inputs adds to the map and uses the snapshot sizes to tell fixed members
            // from per-input ones.
            m_counterparts = new Dictionary<BlockPropertyDescriptor, BlockPropertyDescriptor>();
            m_blockType = blockType;
            // Copied into new lists, so later SetProperties and SetPorts calls leave these
            // snapshots unchanged.
            m_properties = new List<IDesignTimeBlockProperty>(Properties).AsReadOnly();
            m_ports = new List<IDesignTimePort>(Ports).AsReadOnly();

            // For example, a target with four analog input bus interfaces gives the block 12 extra
            // ports and 16 extra properties.
            UpdateInputCount(targetId);
        }

        /// <summary>
        /// Gets the number of analog inputs shown on the block.
        /// </summary>
        public int InputCount
        {
            get
            {
                return m_inputCount;
            }
            private set
            {
                // Assigning the current count does nothing, so ports and properties are rebuilt
                // only when the count actually changes.
                if (m_inputCount != value)
                {
                    m_inputCount = value;
                    UpdateInputs(value);
                }
            }
        }

        /// <summary>
        /// Restores the inputs stored with the persisted block.
        /// </summary>
        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            // Takes the input count from the stored ports so that loaded inputs keep their ports.
            // With three fixed ports and 15 stored ports, (15 − 3) / 3 gives 4, and Math.Max keeps
            // the target-derived count if that is larger, so loading never lowers it.
            InputCount = Math.Max((source.Ports.Count - m_ports.Count) / 3, InputCount);
        }

        /// <summary>
        /// Requests a new value for a property.
        /// </summary>
        /// <param name="property">The block property to change.</param>
        /// <param name="newValue">The requested (modifiable) new value of the property.</param>
        /// <returns><c>true</c> if change succeeded; otherwise, <c>false</c>.</returns>
        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            // Check validity of new value in base class first
            if (!base.OnPropertyIsChanging(property, ref newValue))
            {
                return false;
            }

            // Time properties are tested first and handled as long values, and other double
            // properties (the minimum and maximum values) go to the second branch. Properties of
            // any other type, such as EnableNotification, are accepted without a counterpart
            // update.
            if (property.Identifier.Contains("Time"))
            {
                // newValue has already passed the base check and may have been changed by it,
                // since it is passed by reference.
                UpdateCounterpart<long>(property, (long)newValue);
            }
            else if (property.Descriptor is DoubleBlockPropertyDescriptor)
            {
                UpdateCounterpart<double>(property, (double)newValue);
            }
            // The requested value is accepted even when it moved the counterpart; the pair is
            // reordered instead of the change being refused.
            return true;
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            // m_blockType is null until the constructor body assigns it, so a call that arrives
            // earlier skips the lookup; the constructor then runs UpdateInputCount itself.
            if (m_blockType != null)
            {
                UpdateInputCount(newTargetId);
            }
        }

        /// <summary>
        /// Takes the number of inputs from the analog input bus interfaces of the target.
        /// </summary>
        private void UpdateInputCount(string targetId)
        {
            ReadOnlyCollection<IBusInterface> busInterfaces = m_blockType.GetBusInterfaces(targetId, AnalogInputBusInterface.Type);
            // A null result leaves the input count unchanged, while an empty collection sets it to
            // 0, which keeps only the fixed ports and properties.
            if (busInterfaces != null)
            {
                InputCount = busInterfaces.Count;
            }
        }

        /// <summary>
        /// Keeps the ports and properties of the existing inputs and adds those of the new ones.
        /// </summary>
        private void UpdateInputs(int count)
        {
            // Works out how many inputs the block has now from the ports beyond the fixed ones;
            // for example, 9 ports with 3 fixed gives 2.
            int existingCount = (Ports.Count - m_ports.Count) / 3;
            List<IDesignTimePort> ports = new List<IDesignTimePort>(m_ports);
            // Keeps the ports of the first min(existing, count) inputs, so shrinking from 4 inputs
            // to 2 keeps 6 per-input ports and drops the rest.
            ports.AddRange(Ports.Skip(m_ports.Count).Take(3 * Math.Min(existingCount, count)));

            int existingPropertyCount = (Properties.Count - m_properties.Count) / 4;
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(m_properties);
            properties.AddRange(Properties.Skip(m_properties.Count).Take(4 * Math.Min(existingPropertyCount, count)));

            List<IPortDescriptor> portDescriptors = new List<IPortDescriptor>();
            List<BlockPropertyDescriptor> propertyDescriptors = new List<BlockPropertyDescriptor>();

            // Only inputs from existingCount up to count − 1 are created, so going from 2 to 4
            // adds Input3 and Input4; when shrinking, the loop does not run.
            for (int index = existingCount; index < count; index++)
            {
                string number = (index + 1).ToString();
                string group = "Input " + number;

                // Each input gets three ports, in the order value, above, below; the divisions by
                // three that derive input counts rely on this.
                DoublePortDescriptor valuePort = new DoublePortDescriptor("Input" + number, group, PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
                valuePort.AddAttributes(new IPortAttribute[] { new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock) });
                portDescriptors.Add(valuePort);
                portDescriptors.Add(new EventOutPortDescriptor("Input" + number + "Above", "Above " + number, null));
                portDescriptors.Add(new EventOutPortDescriptor("Input" + number + "Below", "Below " + number, null));

                // Minimum time defaults to 0 and maximum time to 10000, and a range attribute
                // limits both to 0 through 10000.
                Int64BlockPropertyDescriptor minTime = new Int64BlockPropertyDescriptor("Input" + number + "MinTime", group + " minimum time", 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Minimum time", group);
                minTime.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 10000L) });
                propertyDescriptors.Add(minTime);

                Int64BlockPropertyDescriptor maxTime = new Int64BlockPropertyDescriptor("Input" + number + "MaxTime", group + " maximum time", 10000L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Maximum time", group);
                maxTime.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 10000L) });
                propertyDescriptors.Add(maxTime);

                m_counterparts.Add(minTime, maxTime);
                m_counterparts.Add(maxTime, minTime);

                // The minimum and maximum values default to 0 and 10 and, unlike the times, get no
                // range attribute.
                DoubleBlockPropertyDescriptor minValue = new DoubleBlockPropertyDescriptor("Input" + number + "MinValue", group + " minimum value", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Minimum value", group);
                propertyDescriptors.Add(minValue);

                DoubleBlockPropertyDescriptor maxValue = new DoubleBlockPropertyDescriptor("Input" + number + "MaxValue", group + " maximum value", 10d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Maximum value", group);
                propertyDescriptors.Add(maxValue);

                m_counterparts.Add(minValue, maxValue);
                m_counterparts.Add(maxValue, minValue);
            }

            // New descriptors become design-time ports appended after the kept ones, and SetPorts
            // replaces the whole port list; properties are rebuilt the same way.
            ports.AddRange(CreateDesignTimePorts(portDescriptors));
            SetPorts(ports);

            properties.AddRange(CreateDesignTimeProperties(propertyDescriptors));
            SetProperties(properties);
        }

        /// <summary>
        /// Keeps the minimum of a pair not above its maximum by adjusting the other property of the pair.
        /// </summary>
        private void UpdateCounterpart<T>(IDesignTimeBlockProperty property, T value) where T : IComparable
        {
            T minimum;
            T maximum;

            // The identifier decides which side was set: identifiers such as Input1MinValue and
            // Input1MinTime count as the minimum, and the Max identifiers as the maximum.
            if (property.Identifier.Contains("Min"))
            {
                minimum = value;
                IDesignTimeBlockProperty<T> maximumProperty = (IDesignTimeBlockProperty<T>)GetProperty(m_counterparts[property.Descriptor]);
                maximum = maximumProperty.Value;
                // For example, setting Input1MinValue to 12 while Input1MaxValue is 10 raises the
                // maximum to 12; equal values are left alone because the comparison is strict.
                if (minimum.CompareTo(maximum) > 0)
                {
                    maximumProperty.Value = minimum;
                    return;
                }
            }
            else
            {
                maximum = value;
                IDesignTimeBlockProperty<T> minimumProperty = (IDesignTimeBlockProperty<T>)GetProperty(m_counterparts[property.Descriptor]);
                minimum = minimumProperty.Value;
                // For example, setting Input1MaxTime to 100 while Input1MinTime is 500 lowers the
                // minimum to 100.
                if (minimum.CompareTo(maximum) > 0)
                {
                    minimumProperty.Value = maximum;
                }
            }
        }
    }

    internal sealed class MinValueBlockType : TargetBasedDesignTimeBlockType
    {
        /// <summary>
        /// Root element of the visual hierarchy for this block type.
        /// </summary>
        private static readonly HierarchyElement s_globalVariablesRootElement = new HierarchyElement(
            "Events",
            MinValueResources.MinValueName,
            100,
            2,
            string.Empty,
            MinValueResources.MinValueBlockTooltip,
            true,
            true,
            false);

        public MinValueBlockType(
            IDevicesManager deviceManager,
            SystemDeviceHelper deviceHelper,
            IEnumerable<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType> supportedDeviceTypes,
            IDesignTimeWorkflowModel workflowModel, Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget)
            : base(MinValue.Descriptor, deviceManager, deviceHelper, supportedDeviceTypes, workflowModel, synchronizationTarget, s_globalVariablesRootElement)
        { }

        /// <summary>
        /// Passes this type as the block's blockType, which the block needs to look up the target's
        /// analog input bus interfaces, and names the block with GetInstanceName.
        /// </summary>
        protected override IDesignTimeBlock CreateDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, string instanceId, double x, double y, Guid id, Guid scheduleId, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            // Return our block implementation
            return new MinValueBlock(workflowModel, instanceId, this.GetInstanceName(instanceId), this, x, y, id, scheduleId, scheduleMode, scheduleBlockId);
        }

        /// <summary>
        /// Gets called when manufactured device has been created.
        /// </summary>
        /// <param name="manufacturedDevice">The created device.</param>
        /// <returns>The context object of the device.</returns>
        protected override TargetInstance CreateManufacturedDevice(Torverex.Devices.Contracts.Internal.DeviceManagement.IManagedDevice manufacturedDevice)
        {
            // Stays null when the managed device has no live device.
            string identifierString = null;

            if (manufacturedDevice.LiveDevice != null)
            {
                identifierString = manufacturedDevice.LiveDevice.GetIdentifierString();
            }

            Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice sysDevice = manufacturedDevice.SystemDevice;

            // Each device gets its own hierarchy element, built from this type's VisualHierarchy
            // and shown under the device name.
            HierarchyElement treeHierarchy = new HierarchyElement(this.VisualHierarchy)
            {
                DisplayName = sysDevice.Name
            };

            TargetInstance targetInstance = new TargetInstance(
                sysDevice.ID.ToString(),
                identifierString,
                sysDevice.Name,
                sysDevice.Type.DisplayName,
                this.ManufacturedType,
                treeHierarchy,
                manufacturedDevice.SystemDeviceID);

            // Keeps the tree entry's display name in step with later renames of the target.
            targetInstance.DisplayNameChanged += OnTargetInstanceDisplayNameChanged;

            return targetInstance;
        }

        private static void OnTargetInstanceDisplayNameChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string> args)
        {
            // The name of the target instance has changed.
            TargetInstance targetInstance = (TargetInstance)sender;
            string newDisplayName = args.NewValue;

            // Builds a new element from the current one and assigns it, instead of changing the
            // existing element in place.
            HierarchyElement treeHierarchy = new HierarchyElement(targetInstance.TreeHierarchy)
                {
                    DisplayName = newDisplayName
                };

            targetInstance.TreeHierarchy=treeHierarchy;
        }
    }
}
