/*
 * Builds a design-time workflow block whose ports and properties grow and shrink with the number
 * of analog input channels on its target device, together with the manager that creates these
 * blocks and their target entries. The type descriptor supplies fixed ports and one boolean
 * property. Each block snapshots those fixed members at construction and appends three ports and
 * four properties per channel after them. The channel count comes from the target's analog input
 * bus interfaces, from a new target id, or from the port count of a persisted block. Every change
 * to it goes through the ChannelCount setter, which rebuilds the channel members. When one paired
 * channel property is edited, the block may adjust its partner to keep the pair ordered.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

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
    internal static partial class SymphoniaReceptorExtendedTypeDescriptor
    {
        public static readonly IBlockType BlockType;

        public static readonly BoolBlockPropertyDescriptor SelfOffProperty;

        static SymphoniaReceptorExtendedTypeDescriptor()
        {
            OPort = new Int64PortDescriptor(Resources.SymphoniaReceptorExtendedType_OPort_Name, Resources.SymphoniaReceptorExtendedType_OPort_DisplayName, PortDirection.Out, AllowedPortModes.Active);

            SelfOffProperty = new BoolBlockPropertyDescriptor(Resources.SymphoniaReceptorExtendedType_SelfOffProperty_Name, Resources.SymphoniaReceptorExtendedType_SelfOffProperty_Name, false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaReceptorExtendedType_SelfOffProperty_Description);

            // The descriptor reuses the target and error ports of SymphoniaInputTypeDescriptor and
            // adds its own OPort after them.
            var ports = new IPortDescriptor[] { SymphoniaInputTypeDescriptor.TargetPort, SymphoniaInputTypeDescriptor.ErrorPort, OPort };
            var properties = new BlockPropertyDescriptor[] { SelfOffProperty };

            BlockType = new BlockType(Resources.SymphoniaReceptorExtendedType_Name, Resources.SymphoniaReceptorExtendedType_DisplayName, false, ports, properties);
        }
    }

    internal sealed partial class SymphoniaReceptorExtendedBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// This dictionary maps each channel property descriptor to its partner in both directions:
        /// min to max, max to min, hysteresis to filter, and filter to hysteresis. Edit handling
        /// uses it to find the property it must adjust.
        /// </summary>
        private readonly Dictionary<BlockPropertyDescriptor, BlockPropertyDescriptor> correspondingPropertyDictionary;

        private readonly BaseServiceBlockManager blockManager;

        /// <summary>
        /// These two lists snapshot the properties and ports that exist right after the base
        /// constructor, before any channel members are added. Their counts are the fixed offset
        /// that all channel arithmetic subtracts.
        /// </summary>
        private readonly ReadOnlyCollection<IDesignTimeBlockProperty> resumeAfterPauseProperties;
        private readonly ReadOnlyCollection<IDesignTimePort> resumeAfterPausePorts;

        private int currentChannelCount;

        /// <summary>
        /// The setter rebuilds the channel members only when the value actually changes. Setting
        /// the current count again costs nothing.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                return this.currentChannelCount;
            }
            private set
            {
                if (this.currentChannelCount != value)
                {
                    this.currentChannelCount = value;
                    ReplaceChannelPortsAndProperties(value);
                }
            }
        }

        public SymphoniaReceptorExtendedBlock(IDesignTimeWorkflowModel workflow, string id, string displayName, BaseServiceBlockManager blockManager, double positionX, double positionY, Guid controlPortConnectorId, Guid statusPortConnectorId, WorkflowScheduleModes mode, Guid scheduleBlockId)
            : base(workflow, SymphoniaReceptorExtendedTypeDescriptor.BlockType, id, displayName, positionX, positionY, controlPortConnectorId, statusPortConnectorId, mode, scheduleBlockId)
        {
            this.correspondingPropertyDictionary = new Dictionary<BlockPropertyDescriptor, BlockPropertyDescriptor>();

            this.blockManager = blockManager;
            // These copies must be taken before UpdateChannelCountFromTarget adds channel members,
            // otherwise the fixed offset would include channel ports.
            this.resumeAfterPauseProperties = new List<IDesignTimeBlockProperty>(Properties).AsReadOnly();
            this.resumeAfterPausePorts = new List<IDesignTimePort>(Ports).AsReadOnly();

            UpdateChannelCountFromTarget(id);
        }

        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            // Channels saved in the persisted block are counted as the extra ports divided by 3,
            // and integer division drops any incomplete set. Math.Max never shrinks the count
            // here. For example, 6 extra ports give 2 channels, but a current count of 4 stays 4.
            this.ChannelCount = Math.Max((source.Ports.Count - this.resumeAfterPausePorts.Count) / 3, ChannelCount);
        }

        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            // The partner check runs only after the base accepts the change. A rejected change
            // returns false and leaves the partner untouched.
            if (base.OnPropertyIsChanging(property, ref newValue))
            {
                // Identifiers containing ThresholdPropertyMarker are handled as long values. Other
                // double properties go through the same check as doubles. The boolean
                // SelfOffProperty matches neither branch.
                if (property.Identifier.Contains(ThresholdPropertyMarker))
                {
                    CheckMinThresholdAgainstMaxThreshold(property, (long)newValue);
                }
                else if (property.Descriptor is DoubleBlockPropertyDescriptor)
                {
                    CheckMinThresholdAgainstMaxThreshold(property, (double)newValue);
                }

                return true;
            }

            return false;
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            // blockManager stays null until this constructor's body assigns it, so any earlier
            // call skips the channel update.
            if (this.blockManager != null)
            {
                UpdateChannelCountFromTarget(newTargetId);
            }
        }

        private void UpdateChannelCountFromTarget(string targetId)
        {
            var analogInputBusInterfaces = this.blockManager.GetBusInterfacesOfTypeFromTarget(targetId, AnalogInputBusInterface.Type);
            // A null result leaves ChannelCount unchanged. Otherwise each analog input bus
            // interface counts as one channel, so 4 interfaces give 12 channel ports and 16
            // channel properties.
            if (analogInputBusInterfaces != null)
            {
                this.ChannelCount = analogInputBusInterfaces.Count;
            }
        }

        private void ReplaceChannelPortsAndProperties(int targetChannelCount)
        {
            // These values are the channel counts currently present: 3 ports and 4 properties per
            // channel, after the fixed members.
            var currentBasePorts = (Ports.Count - this.resumeAfterPausePorts.Count) / 3;
            var currentBasePropertyCount = (Properties.Count - this.resumeAfterPauseProperties.Count) / 4;

            var newPortDescriptors = new List<IPortDescriptor>();
            var newPropertyDescriptors = new List<BlockPropertyDescriptor>();

            // Descriptors are created only for channels from the current count up to the target,
            // and channel names are 1-based. When the target is not larger than the current count,
            // the loop does nothing.
            for (var index = currentBasePorts; index < targetChannelCount; index++)
            {
                // The analog value port of the channel is marked to resume after a pause with
                // ScheduleBlock behavior.
                var logicPort = new DoublePortDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1), "Canal " + (index + 1), PortDirection.Out, AllowedPortModes.Active);
                logicPort.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.ScheduleBlock));
                newPortDescriptors.Add(logicPort);
                // Each channel gets two event ports, one for the inside-limits case and one for
                // the outside-limits case.
                newPortDescriptors.Add(new EventOutPortDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + OnEventPortSuffix, "Dentro de los mnimos y mximos - Canal " + (index + 1), null));
                newPortDescriptors.Add(new EventOutPortDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + OffEventPortSuffix, "Fuera de los mnimos y mximos - Canal " + (index + 1), null));

                var minThresholdDescriptor = new Int64BlockPropertyDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + MinThresholdPropertySuffix, "Mnimo canal " + (index + 1), 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaReceptorExtendedType_MinThresholdProperty_Description, "Canal " + (index + 1));
                // Both thresholds accept values from 0 to 10000. The min defaults to 0 and the max
                // to 10000, so a new pair starts fully open.
                minThresholdDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0L, 10000L));
                newPropertyDescriptors.Add(minThresholdDescriptor);

                var maxThresholdDescriptor = new Int64BlockPropertyDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + MaxThresholdPropertySuffix, "Mximo canal " + (index + 1), 10000L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaReceptorExtendedType_MaxThresholdProperty_Description, "Canal " + (index + 1));
                maxThresholdDescriptor.AddAttributes(new BlockPropertyValueRangeAttribute(0L, 10000L));
                newPropertyDescriptors.Add(maxThresholdDescriptor);

                this.correspondingPropertyDictionary.Add(minThresholdDescriptor, maxThresholdDescriptor);
                this.correspondingPropertyDictionary.Add(maxThresholdDescriptor, minThresholdDescriptor);

                // Hysteresis defaults to 0 and the output filter to 10. The two are registered as
                // a pair like the thresholds.
                var hysteresisDescriptor = new DoubleBlockPropertyDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + HysteresisPropertySuffix, "Histresis canal " + (index + 1), 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaReceptorExtendedType_HysteresisProperty_Description, "Canal " + (index + 1));
                newPropertyDescriptors.Add(hysteresisDescriptor);

                var outputFilterTimeConstDescriptor = new DoubleBlockPropertyDescriptor(AnalogInputLogicPortDescriptorPrefix + (index + 1) + OutputFilterTimeConstPropertySuffix, "Filtro de salida canal " + (index + 1), 10, WorkflowPropertyAccess.DesignTimeRuntimeReadable, Resources.SymphoniaReceptorExtendedBlock_OutputFilterTimeConstProperty_Description, "Canal " + (index + 1));
                newPropertyDescriptors.Add(outputFilterTimeConstDescriptor);

                this.correspondingPropertyDictionary.Add(hysteresisDescriptor, outputFilterTimeConstDescriptor);
                this.correspondingPropertyDictionary.Add(outputFilterTimeConstDescriptor, hysteresisDescriptor);
            }

            // The new list holds the fixed ports, then the existing channel ports up to the
            // smaller of the two counts, then the newly created ones. Growing from 2 to 4 keeps 6
            // port objects and appends 6 more; shrinking from 4 to 2 keeps the first 6 and drops
            // the rest.
            var newPorts = new List<IDesignTimePort>(this.resumeAfterPausePorts);
            // Existing channel ports are reused as the same objects, not recreated.
            newPorts.AddRange(Ports.Skip(this.resumeAfterPausePorts.Count).Take(3 * Math.Min(currentBasePorts, targetChannelCount)));
            newPorts.AddRange(CreateDesignTimePorts(newPortDescriptors));

            SetPorts(newPorts);

            // Properties are rebuilt the same way with 4 per channel, so channels that are kept
            // keep their current property objects.
            var newProperties = new List<IDesignTimeBlockProperty>(this.resumeAfterPauseProperties);
            newProperties.AddRange(Properties.Skip(this.resumeAfterPauseProperties.Count).Take(4 * Math.Min(currentBasePropertyCount, targetChannelCount)));
            newProperties.AddRange(CreateDesignTimeProperties(newPropertyDescriptors));

            SetProperties(newProperties);
        }

        /// <summary>
        /// Editing a min property raises its partner when the new value exceeds it. Editing any
        /// other property lowers its partner when the partner exceeds the new value. For example, a
        /// min of 700 against a max of 500 moves the max to 700, and a max of 300 against a min of
        /// 500 moves the min to 300. The descriptor must be a key in
        /// correspondingPropertyDictionary, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        private void CheckMinThresholdAgainstMaxThreshold<T>(IDesignTimeBlockProperty property, T newValue) where T : IComparable
        {
            if (property.Identifier.Contains(MinPropertyMarker))
            {
                var maxProperty = (IDesignTimeBlockProperty<T>)GetProperty(this.correspondingPropertyDictionary[property.Descriptor]);
                if (newValue.CompareTo(maxProperty.Value) > 0)
                {
                    maxProperty.Value = newValue;
                }
            }
            else
            {
                var minProperty = (IDesignTimeBlockProperty<T>)GetProperty(this.correspondingPropertyDictionary[property.Descriptor]);
                if (minProperty.Value.CompareTo(newValue) > 0)
                {
                    minProperty.Value = newValue;
                }
            }
        }
    }

    internal sealed class SymphoniaReceptorExtendedBlockManager : BaseServiceBlockManager
    {
        public SymphoniaReceptorExtendedBlockManager(DevicesManager deviceManager, SymphoniaInputManager symphoniaReceptorManager, IEnumerable<SystemDeviceType> supportedDeviceTypes, IDesignTimeWorkflowModel workflow, ISynchronizationTarget synchronizationTarget)
            : base(SymphoniaReceptorExtendedTypeDescriptor.BlockType, deviceManager, symphoniaReceptorManager, supportedDeviceTypes, workflow, synchronizationTarget, _visualHierarchy)
        {
        }

        private static readonly HierarchyElement _visualHierarchy = new HierarchyElement(Resources.ServicesVisualHierarchyElement, SymphoniaReceptorExtendedTypeDescriptor.BlockType.DisplayName, 0x64, 0x02, string.Empty, Resources.ServiceBlocks_Group_LRI, true, true);

        protected override IDesignTimeBlock CreateBlock(IDesignTimeWorkflowModel workflow, string id, double positionX, double positionY, Guid controlPortConnectorId, Guid statusPortConnector, WorkflowScheduleModes mode, Guid scheduleBlockId)
        {
            // The manager passes itself in, so the block can query bus interfaces from its target.
            return new SymphoniaReceptorExtendedBlock(workflow, id, GetBlockInstanceName(id), this, positionX, positionY, controlPortConnectorId, statusPortConnector, mode, scheduleBlockId);
        }

        protected override TargetInstance CreateTargetInstance(IManagedDevice managedDevice)
        {
            // liveId stays null when the managed device has no live device.
            string liveId = null;
            if (managedDevice.LiveDevice != null)
            {
                liveId = managedDevice.LiveDevice.GetIdentifierString();
            }

            var sysDevice = managedDevice.SystemDevice;

            // The target's tree entry copies the manager's hierarchy element under the system
            // device name.
            var sysDeviceHierarchy = new HierarchyElement(VisualHierarchy) { DisplayName = sysDevice.Name };
            var targetInstance = new TargetInstance(sysDevice.ID.ToString(), liveId, sysDevice.Name, sysDevice.Type.DisplayName, ManufacturedType, sysDeviceHierarchy, managedDevice.SystemDeviceID);

            // The handler is static, so this subscription does not keep the manager alive through
            // the target instance.
            targetInstance.DisplayNameChanged += TargetInstance_DisplayNameChanged;

            return targetInstance;
        }

        private static void TargetInstance_DisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            var targetInstance = (TargetInstance)sender;

            // The handler assigns a new hierarchy element carrying the new name instead of
            // changing the existing one in place.
            var hierarchy = new HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = e.NewValue };

            targetInstance.TreeHierarchy = hierarchy;
        }
    }
}
