using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Devices.Model
{
    /// <summary>
    /// The DigitalInputDevice block in the designer: a digital input device as target and
    /// InputCount boolean input ports ("Input N", 1-based), which the runtime block
    /// (DigitalInputDeviceSwitchRuntimeBlock) sets from bit N-1 of the device's inputs.
    /// </summary>
    internal sealed class DigitalInputDeviceDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public const string InputPortPrefix = "Input ";

        public static readonly Int64BlockPropertyDescriptor InputCountProperty;

        public static readonly IBlockType Type;

        static DigitalInputDeviceDesignTimeBlock()
        {
            InputCountProperty = new Int64BlockPropertyDescriptor("InputCount", "Input Count", 1, WorkflowPropertyAccess.DesignTimeOnly, "Number of digital inputs of the device");
            // The device reports its inputs as the bits of one int.
            InputCountProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 32L) });
            Type = new BlockType("DigitalInputDevice", "Digital Input Device", false, new IPortDescriptor[0], new BlockPropertyDescriptor[] { InputCountProperty });
        }

        private readonly int m_basePortCount;
        private int m_inputCount;

        public DigitalInputDeviceDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double left, double top, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, Type, targetId, left, top, tabView, blockId, scheduleMode, scheduleInstance)
        {
            m_basePortCount = Ports.Count;
            SetInputCount((int)this.GetPropertyValue<long, long>(InputCountProperty));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == InputCountProperty)
                SetInputCount((int)((IDesignTimeBlockProperty<long>)property).Value);
        }

        private void SetInputCount(int inputCount)
        {
            if (inputCount < 0)
                inputCount = 0;

            if (m_inputCount > inputCount)
            {
                RemovePorts(m_basePortCount + inputCount, m_inputCount - inputCount);
            }
            else if (m_inputCount < inputCount)
            {
                var portDescriptors = new List<IPortDescriptor>();
                for (int input = Ports.Count - m_basePortCount; input < inputCount; input++)
                {
                    var identifier = InputPortPrefix + (input + 1);
                    portDescriptors.Add(new DynamicPortDescriptor(identifier, identifier, PortDirection.Out, AllowedPortModes.Active, null, 1, 1, A.BoolBlockDataType.Instance));
                }
                AddPorts(CreateDesignTimePorts(portDescriptors));
            }

            m_inputCount = inputCount;
        }
    }
}
