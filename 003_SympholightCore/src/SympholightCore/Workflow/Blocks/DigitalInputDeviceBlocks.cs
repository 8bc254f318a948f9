/*
 * Builds the workflow block that exposes a digital-input device's inputs as boolean output ports,
 * one per digital-input bus interface the manager reports for the block's target.
 * DigitalInputBlockProperties supplies the shared block type and the port descriptors.
 * DigitalInputsBlockManager creates DigitalInputDesignTimeBlock instances and hands itself over,
 * so each block can query bus interfaces. Ports are numbered from 1 and identified by a fixed
 * prefix plus the number. The block tracks how many ports it owns, so a target change can keep the
 * existing ports that still fit, drop the surplus and append new ones.
 */
using System;

namespace SympholightCore.Workflow.Blocks
{
    using Torverex.Base.Structs;
    using Torverex.Contracts.Internal.Threading;
    using Torverex.Contracts.Configurations.Base;
    using Torverex.Devices;
    using Torverex.Devices.Configuration;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.Equipment;
    using Torverex.Devices.Interfaces.DigitalInput.Topology;
    using Sympholight.Resources;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    internal static class DigitalInputBlockProperties
    {
        /// <summary>
        /// Runs once before the class is first used, so s_blockType is set before any block or
        /// manager reads it. The block type takes its name and display name from the digital-input
        /// settings strings.
        /// </summary>
        static DigitalInputBlockProperties()
        {
            s_blockType = new BlockType(SympholightCoreStrings.DigitalInputDeviceSettingsBlockType,
                SympholightCoreStrings.DigitalInputDeviceSettingsManagementDisplayName,
                false, null, null, null);
        }

        public static string s_digialInputPortIdentifierPrefix;

        /// <summary>
        /// Produces identifiers such as "_Non-Editable_DigitalInput3" for index 3.
        /// OnTargetIdChanged recognises digital-input ports by the literal prefix of this string,
        /// so the two must change together.
        /// </summary>
        public static string GetInternalPortIdentifier(int index)
        {
            return $"_Non-Editable_DigitalInput{index}";
        }

        /// <summary>
        /// Describes input i as an active boolean output port whose display name is the localized
        /// digital-input text followed by i.
        /// </summary>
        public static BoolPortDescriptor GetDigitalInputPortDescriptor(int i)
        {
            BoolPortDescriptor descriptor = new BoolPortDescriptor(GetInternalPortIdentifier(i),
                $"{SympholightCoreStrings.DigitalInput} {i}",
                PortDirection.Out,
                AllowedPortModes.Active,
                null);
            // Attaches the resume-after-pause behaviour that pushes the port value when the
            // workflow resumes.
            descriptor.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            return descriptor;
        }

        public static readonly IBlockType s_blockType;
    }

    internal sealed class DigitalInputDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Manager that created this block; it is queried for the target's bus interfaces here and
        /// on every target change.
        /// </summary>
        private readonly SympholightDevicesBlockManager m_manager;

        /// <summary>
        /// Number of digital-input ports the block currently owns, which is also the highest index
        /// in use; OnTargetIdChanged compares it with the new device's count.
        /// </summary>
        private int _numPorts = 0;

        public DigitalInputDesignTimeBlock
        (
            IDesignTimeWorkflowModel parentModel,
            string targetId,
            string name,
            SympholightDevicesBlockManager manager,
            double x,
            double y,
            Guid id,
            Guid blockInstanceId,
            WorkflowScheduleModes scheduleMode,
            Guid workflowExecutionContextId
        ) : base
        (
            parentModel,
            DigitalInputBlockProperties.s_blockType,
            targetId,
            name,
            x,
            y,
            id,
            blockInstanceId,
            scheduleMode,
            workflowExecutionContextId
        )
        {
            this.m_manager = manager;

            ReadOnlyCollection<BusInterface> digitalInputBusInterfaces = this.m_manager.GetDeviceBusInterfaces(targetId, DigitalInputBusInterface.Type);

            // A null or empty collection leaves the block without digital-input ports and
            // _numPorts at 0; three interfaces give ports 1 to 3.
            if (digitalInputBusInterfaces?.Count > 0)
            {
                List<IPortDescriptor> descriptors = new(digitalInputBusInterfaces.Count);
                for (int i = 1; i <= digitalInputBusInterfaces.Count; i++)
                {
                    descriptors.Add(DigitalInputBlockProperties.GetDigitalInputPortDescriptor(i));
                }

                List<IDesignTimePort> ports = this.CreateDesignTimePorts(descriptors);
                this.AddPorts(ports);

                _numPorts = digitalInputBusInterfaces.Count;
            }
        }

        /// <summary>
        /// Rebuilds the port list for the new target while reusing existing port instances.
        /// Non-digital-input ports come first, then the first min(old, new) digital-input ports in
        /// their current order, then new ports for any extra indices. Going from 4 to 6 inputs
        /// keeps ports 1-4 and adds 5 and 6; going from 6 to 4 keeps ports 1-4 and drops 5 and 6.
        /// </summary>
        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            // Without a manager the bus interfaces cannot be queried, so the ports are left as
            // they are.
            if (this.m_manager != null)
            {
                List<IDesignTimePort> ports = new(this.Ports.Where(static port => !port.PortDescriptor.Identifier.StartsWith("_Non-Editable_DigitalInput", System.StringComparison.Ordinal)));

                ReadOnlyCollection<BusInterface> digitalInputBusInterfaces = this.m_manager.GetDeviceBusInterfaces(newTargetId, DigitalInputBusInterface.Type);

                // A null collection means the new target offers no digital inputs, so only the
                // non-digital-input ports survive and the count resets to 0.
                if (digitalInputBusInterfaces != null)
                {
                    int newNumPorts = digitalInputBusInterfaces.Count;
                    ports.AddRange(this.Ports.Where(static port => port.PortDescriptor.Identifier.StartsWith("_Non-Editable_DigitalInput", System.StringComparison.Ordinal)).Take(Math.Min(_numPorts, newNumPorts)));

                    if (_numPorts < newNumPorts)
                    {
                        List<IPortDescriptor> descriptors = new();
                        // Numbering continues after the existing count, so identifiers stay unique
                        // and follow the existing ones.
                        for (int i = _numPorts + 1; i <= newNumPorts; i++)
                        {
                            descriptors.Add(DigitalInputBlockProperties.GetDigitalInputPortDescriptor(i));
                        }
                        ports.AddRange(this.CreateDesignTimePorts(descriptors));
                    }

                    _numPorts = newNumPorts;
                }
                else
                {
                    _numPorts = 0;
                }

                // Replaces the whole port set in one call with the list assembled above.
                this.SetPorts(ports);
            }
        }
    }

    internal sealed class DigitalInputsBlockManager : SympholightDevicesBlockManager
    {
        public DigitalInputsBlockManager(DevicesManager devicesManager,
                                         ResourceAllocationManager resourceManager,
                                         IEnumerable<SystemDeviceType> digitalInputDeviceTypes,
                                         IDesignTimeWorkflowModel parentWorkflow,
                                         ISynchronizationTarget callThreadSynchronizationTarget)
            : base(DigitalInputBlockProperties.s_blockType, 
                   devicesManager, 
                   resourceManager,
                   digitalInputDeviceTypes,
                   parentWorkflow,
                   callThreadSynchronizationTarget,
                   DigitalInputBlockDisplayOptions)
        {
        }

        /// <summary>
        /// Places these blocks in the platforms hierarchy, showing the digital-input node image in
        /// the property browser and as the parent image on the block.
        /// </summary>
        private static readonly HierarchyElement DigitalInputBlockDisplayOptions = new HierarchyElement
        (
            TorverexCoreStrings.Platforms,
            SympholightCoreStrings.DigitalInputDeviceSettingsManagementDisplayName,
            100,
            4,
            string.Empty,
            SympholightCoreImages.DigitalInputNode,
            displayImageOnPropertyBrowser: true,
            displayParentImageOnBlock: true,
            displayImageOnBlock: false
        );

        /// <summary>
        /// Factory hook for the base manager: resolves the display name for the target and passes
        /// this manager to the block so it can query bus interfaces.
        /// </summary>
        protected override IDesignTimeBlock CreateDesignTimeBlock(IDesignTimeWorkflowModel parentWorkflow,
                                                                  string targetId,
                                                                  double x,
                                                                  double y,
                                                                  Guid id,
                                                                  Guid blockInstanceId,
                                                                  WorkflowScheduleModes scheduleMode,
                                                                  Guid workflowExecutionContextId)
        {
            return new DigitalInputDesignTimeBlock(parentWorkflow,
                                                   targetId,
                                                   this.GetTargetName(targetId),
                                                   this,
                                                   x,
                                                   y,
                                                   id,
                                                   blockInstanceId,
                                                   scheduleMode,
                                                   workflowExecutionContextId);
        }
    }
}
