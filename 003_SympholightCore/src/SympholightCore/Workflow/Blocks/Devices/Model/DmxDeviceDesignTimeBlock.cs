using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Devices.Model
{
    /// <summary>
    /// The DmxDevice block in the designer: a DMX input device as target and ChannelCount channel
    /// ports ("Channel N", DMX values). Each channel has a pair of properties, the DMX port of the
    /// device (1-based) and the offset of the slot in the frame, which the runtime block
    /// (DmxInDeviceSwitchRuntimeBlock) reads pairwise in port order.
    /// </summary>
    internal sealed class DmxDeviceDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public const string ChannelPortPrefix = "Channel ";

        public static readonly Int64BlockPropertyDescriptor ChannelCountProperty;

        public static readonly IBlockType Type;

        static DmxDeviceDesignTimeBlock()
        {
            ChannelCountProperty = new Int64BlockPropertyDescriptor("ChannelCount", "Channel Count", 1, WorkflowPropertyAccess.DesignTimeOnly, "Number of DMX channels taken from the device");
            ChannelCountProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 512L) });
            Type = new BlockType("DmxDevice", "DMX Device", false, new IPortDescriptor[0], new BlockPropertyDescriptor[] { ChannelCountProperty });
        }

        private readonly int m_basePortCount;
        private readonly int m_basePropertyCount;
        private int m_channelCount;

        public DmxDeviceDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double left, double top, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, Type, targetId, left, top, tabView, blockId, scheduleMode, scheduleInstance)
        {
            m_basePortCount = Ports.Count;
            m_basePropertyCount = Properties.Count;
            SetChannelCount((int)this.GetPropertyValue<long, long>(ChannelCountProperty));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == ChannelCountProperty)
                SetChannelCount((int)((IDesignTimeBlockProperty<long>)property).Value);
        }

        /// <summary>
        /// Adds or removes channel ports with their DMX port and offset properties; new channels
        /// take the slots after the last one (DMX port 1).
        /// </summary>
        private void SetChannelCount(int channelCount)
        {
            if (channelCount < 0)
                channelCount = 0;

            var properties = new List<IDesignTimeBlockProperty>(Properties);
            if (m_channelCount > channelCount)
            {
                properties.RemoveRange(m_basePropertyCount + channelCount * 2, (m_channelCount - channelCount) * 2);
                RemovePorts(m_basePortCount + channelCount, m_channelCount - channelCount);
                SetProperties(properties);
            }
            else if (m_channelCount < channelCount)
            {
                var portDescriptors = new List<IPortDescriptor>();
                var propertyDescriptors = new List<BlockPropertyDescriptor>();
                for (int channel = Ports.Count - m_basePortCount; channel < channelCount; channel++)
                {
                    var number = (channel + 1).ToString();
                    var group = ChannelPortPrefix + number;
                    portDescriptors.Add(new DynamicPortDescriptor(ChannelPortPrefix + number, group, PortDirection.Out, AllowedPortModes.Active, group, 1, 1, DataTypeDescriptors.DmxValue));
                    propertyDescriptors.Add(new Int64BlockPropertyDescriptor("DmxPort" + number, "DMX Port", 1, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "DMX port of the device the channel is taken from.", group)
                        .AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(1L, long.MaxValue) }));
                    propertyDescriptors.Add(new Int64BlockPropertyDescriptor("Offset" + number, "Offset", channel, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Slot of the channel in the DMX frame (0-based).", group)
                        .AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 511L) }));
                }

                AddPorts(CreateDesignTimePorts(portDescriptors));
                properties.AddRange(CreateDesignTimeProperties(propertyDescriptors));
                SetProperties(properties);
            }

            m_channelCount = channelCount;
        }
    }
}
