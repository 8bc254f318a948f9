/*
 * A target-based design-time block whose DMX output ports grow and shrink with its launch-channel
 * property. Behind the base ports and properties it keeps one output port and one pair of bus and
 * level properties per channel, in the same order, so channel k, counted from 0, uses port
 * _firstNPortIndex + k and properties _basePropertyCount + 2k and 2k + 1. New channels take the
 * first unused bus and level pair, and editing either value renames that channel's port to
 * "(bus,level)".
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightEngine.BlockTypes
{
    internal sealed class DynamicDMX512ThruPoint : TargetBasedDesignTimeBlock
    {
        // # of base properties (the launch channel property)
        private readonly int _basePropertyCount;
        /// <summary>
        /// The system model used to count the target device's DMX master interfaces when channels
        /// are added.
        /// </summary>
        private readonly SystemModel _model;
        /// <summary>
        /// Channels currently built; it starts at 0, so the constructor's first adjustment adds
        /// them all.
        /// </summary>
        private int channelCount;

        // Index of where in Ports the channel ports begin.
        private readonly int _firstNPortIndex;

        public DynamicDMX512ThruPoint(
            IDesignTimeWorkflowModel model,
            string targetId,
            string name,
            double x,
            double y,
            Guid id,
            Guid contextGuid,
            SystemModel systemModel,
            WorkflowScheduleModes workflowMode,
            Guid scheduleGuid)
            : base(
                model,
                Dmx512ThruPointBlock.Type,
                targetId,
                name,
                x,
                y,
                id,
                contextGuid,
                workflowMode,
                scheduleGuid)
        {
            // Both indexes are taken before any channel is added, so they mark where the channel
            // ports and property pairs begin; AdjustChannelCount and the index arithmetic below
            // rely on this.
            _model = systemModel;

            // note the index of the first DMX512 channel port
            _firstNPortIndex = Ports.Count;

            // note the number of properties within the baseclass
            _basePropertyCount = Properties.Count;

            // determine the number of channels to expose
            AdjustChannelCount((int)GetPropertyValue<long, long>(Dmx512ThruPointBlock.LaunchChannel));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == Dmx512ThruPointBlock.LaunchChannel)
            {
                // A new launch-channel value resizes the block, and the channel-value checks below
                // are skipped.
                AdjustChannelCount((int)((IDesignTimeBlockProperty<long>)property).Value);
                return;
            }

            if (property.Descriptor.Identifier.StartsWith(StringTable.BusIdentifier, StringComparison.Ordinal)) // Channel numbers
            {
                // If the channel number is changed, we need to update the port name
                // which contains a tuple of that number and its universe
                int channelPropertyIndex = Properties.IndexOf(property);
                // The bus property sits first in its pair, so its level follows at the next index.
                // Example: with one base property and ports starting at 2, channel 3's bus is at
                // index 5, and (5 - 1) / 2 = 2 picks port 4.
                if (Properties.Count >= channelPropertyIndex + 2)
                {
                    var channelProperty = Properties[channelPropertyIndex] as IDesignTimeBlockProperty<long>;
                    var universeProperty = Properties[channelPropertyIndex + 1] as IDesignTimeBlockProperty<long>;
                    if (channelProperty != null && universeProperty != null)
                        Ports[_firstNPortIndex + (channelPropertyIndex - _basePropertyCount) / 2].DisplayName = $"({channelProperty.Value},{universeProperty.Value})";
                }
            }
            else if (property.Descriptor.Identifier.StartsWith(StringTable.LevelIdentifier, StringComparison.Ordinal)) // Universe numbers
            {
                // If the universe number is changed, we need to update the port name
                // which contains a tuple of its universe and channel
                int universePropertyIndex = Properties.IndexOf(property);
                // The level property is second in its pair, so its bus is the previous index, and
                // integer division maps both to the same port. Example: channel 3's level at index
                // 6 gives (6 - 1) / 2 = 2, the same port as its bus.
                if (universePropertyIndex > 0)
                {
                    var channelProperty = Properties[universePropertyIndex - 1] as IDesignTimeBlockProperty<long>;
                    var universeProperty = Properties[universePropertyIndex] as IDesignTimeBlockProperty<long>;
                    if (channelProperty != null && universeProperty != null)
                        Ports[_firstNPortIndex + (universePropertyIndex - _basePropertyCount) / 2].DisplayName = $"({channelProperty.Value},{universeProperty.Value})";
                }
            }
        }

        /// <summary>
        /// Adjusts the number ports, properties, and commands in the block to match a selected number.
        /// </summary>
        /// <param name="newChannelCount">The desired number of analog channels.</param>
        private void AdjustChannelCount(int newChannelCount)
        {
            // ensure that the new count is not less than 0
            if (newChannelCount < 0)
                newChannelCount = 0;

            // Changes are made on a copy and applied with one SetProperties call.
            List<IDesignTimeBlockProperty> properties = new List<IDesignTimeBlockProperty>(Properties);

            if (channelCount > newChannelCount)
            {
                // delete ports and properties from the end
                int propertiesToRemove = (channelCount - newChannelCount) * 2;
                // Example: with one base property, shrinking from 4 to 2 channels removes 4
                // properties starting at index 5 and 2 ports starting at _firstNPortIndex + 2.
                int propertiesIndex = (newChannelCount) * 2 + _basePropertyCount;
                properties.RemoveRange(propertiesIndex, propertiesToRemove);

                RemovePorts(newChannelCount + _firstNPortIndex, channelCount - newChannelCount);

                SetProperties(properties);
            }
            else if (channelCount < newChannelCount)
            {
                // determine values to use for channel and universe as the initial value and as the max
                HashSet<ulong> usedChannels = new HashSet<ulong>();
                // Each existing pair is packed into one key, bus in the upper 32 bits and level in
                // the lower, so new channels avoid pairs already in use.
                for (int i = _basePropertyCount; i < properties.Count; i += 2)
                {
                    var ch = properties[i] as IDesignTimeBlockProperty<long>;
                    var un = properties[i + 1] as IDesignTimeBlockProperty<long>;
                    if (ch != null && un != null)
                        usedChannels.Add(((ulong)ch.Value << 32) | (uint)un.Value);
                }

                var newPorts = new List<IPortDescriptor>();
                var newProperties = new List<BlockPropertyDescriptor>();

                // Sixteen buses are searched unless the target is a known device, in which case
                // its count of DMX master interfaces is used; with none, the search finds nothing
                // and new channels default to bus 1, level 1.
                int maximumDeviceBuses = 16;
                Guid systemDeviceGuid;
                if (Guid.TryParse(TargetId, out systemDeviceGuid))
                {
                    ISystemDevice systemDevice = _model.GetDevice(systemDeviceGuid);
                    if (systemDevice != null)
                        maximumDeviceBuses = systemDevice.GetInterfaces(DmxMasterBusInterface.Type).Count;
                }

                // Starts after the channels already built, counted from their ports.
                for (int i = Ports.Count - _firstNPortIndex; i < newChannelCount; i++)
                {
                    int bus = 1, universe = 1;
                    bool doubleBreak = false;
                    // Buses are tried in order and levels 1 to 512 within each; the first unused
                    // pair is taken and marked used so later channels skip it. Example: with (1,1)
                    // and (1,2) used, the next channel gets (1,3). When every pair is used, the
                    // defaults (1,1) stay.
                    for (int b = 1; !doubleBreak && b <= maximumDeviceBuses; b++)
                    {
                        for (int u = 1; u <= 512; u++)
                        {
                            if (!usedChannels.Contains((ulong)b << 32 | (uint)u))
                            {
                                usedChannels.Add((ulong)b << 32 | (uint)u);
                                bus = b; universe = u;
                                doubleBreak = true;
                                break;
                            }
                        }
                    }

                    // Port and property identifiers take the 1-based channel number, and the port
                    // starts named after its bus and level pair.
                    newPorts.Add(
                        new DynamicPortDescriptor(
                           $"{StringTable.BusIoIdentifier}{i + 1}",
                            $"({bus},{universe})",
                            PortDirection.Out,
                            AllowedPortModes.Active,
                           $"{StringTable.BusIoDescription}{i + 1}",
                            1,
                            1,
                            new IBlockDataType[] { DmxValueDataType.Type, DoubleBlockProperty.Type }
                         )
                    );

                    // The bus may range from 1 to the bus count found above.
                    newProperties.Add(
                        new Int64BlockPropertyDescriptor(
                           $"{StringTable.BusIdentifier}{i + 1}",
                            StringTable.Bus,
                            bus,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringTable.BusDescription,
                           $"{StringTable.BusIoDescription}{i + 1}"
                         ).AddAttributes(new BlockPropertyValueRangeAttribute(1L, (long)maximumDeviceBuses))
                    );
                    // The level may range from 0 to 512, though the search above only assigns
                    // levels 1 to 512.
                    newProperties.Add(
                        new Int64BlockPropertyDescriptor(
                           $"{StringTable.LevelIdentifier}{i + 1}",
                            StringTable.Level,
                            universe,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringTable.LevelDescription,
                           $"{StringTable.BusIoDescription}{i + 1}"
                         ).AddAttributes(new BlockPropertyValueRangeAttribute(0L, 512L))
                    );
                }

                // Ports are added before the properties are applied, keeping both in channel
                // order.
                AddPorts(CreateDesignTimePorts(newPorts));
                properties.AddRange(CreateDesignTimeProperties(newProperties));
                SetProperties(properties);
            }

            // This also runs when the count is unchanged, so the stored count always matches the
            // clamped request.
            channelCount = newChannelCount;
        }
    }
}
