using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.Workflow.Blocks.SystemMotionModels;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Blocks.SystemDmxModels
{
	internal static class DMXPhysicalBlock
	{
		public static readonly IBlockType BlockType;
		public static readonly Int64BlockPropertyDescriptor m_globalPhysicalBusCountProperty;

		static DMXPhysicalBlock()
		{
			m_globalPhysicalBusCountProperty = new Int64BlockPropertyDescriptor("PhysicalBusCount",
			                                                                    "Bus Count",
			                                                                    1,
			                                                                    WorkflowPropertyAccess.DesignTimeOnly,
			                                                                    "Number of configured DMX Busses",
			                                                                    null,
			                                                                    new IBlockDataType[] { });
			// The bus count has a minimum of 1, so a block always starts with at least one output
			// port.
			m_globalPhysicalBusCountProperty.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(1L, Int64.MaxValue) });

			var iports = new IPortDescriptor[]
							 {
								 SystemMotionTargetFactory.InputPort,
								 SystemMotionTargetFactory.OutputPort
							 };
			var properties = new BlockPropertyDescriptor[]
								 {
									 m_globalPhysicalBusCountProperty
								 };

			BlockType = new ManufacturedBlockType("dmxSourceFaceDuplex", "DMX Source - Duplex", isUseable: false, ports: iports, blockProperties: properties);
		}
	}

	/// <summary>
	/// Design-time DMX source block with a configurable number of output ports, each addressed to a bus and a channel.
	/// </summary>
	internal sealed class DMXPhysicalDesignTimeBlock : TargetBasedDesignTimeBlock
	{
		// Number of properties defined by the block type itself.
		private readonly int m_basePropertyCount;

		private readonly ISystemModel m_systemModel;

		// Number of bus ports currently present on the block.
		private int m_busCount;

		// Number of ports defined by the block type itself.
		private readonly int m_basePortCount;

		public DMXPhysicalDesignTimeBlock(IDesignTimeWorkflowModel targetModel,
		                                  string targetId,
		                                  string hardwareId,
		                                  double left,
		                                  double top,
		                                  Guid instanceGuid,
		                                  Guid parentGuid,
		                                  ISystemModel systemModel,
		                                  WorkflowScheduleModes scheduleMode,
		                                  Guid scheduleId)
			: base(targetModel, DMXPhysicalBlock.BlockType, targetId, hardwareId, left, top, instanceGuid, parentGuid, scheduleMode, scheduleId, 80d)
		{
			m_systemModel = systemModel;
			// The counts are taken before SetBusCount adds anything, so they mark where the
			// per-bus ports and properties start.
			m_basePortCount = Ports.Count;
			m_basePropertyCount = Properties.Count;
			// The saved bus count property is applied at once, so a loaded block gets its ports
			// and address properties.
			SetBusCount((int)this.GetPropertyValue<long, long>(DMXPhysicalBlock.m_globalPhysicalBusCountProperty));
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			if (property.Descriptor == DMXPhysicalBlock.m_globalPhysicalBusCountProperty)
			{
				SetBusCount((int)((IDesignTimeBlockProperty<long>)property).Value);
				return;
			}

			int busIndex;
			if (property.Descriptor.Identifier.StartsWith("DmxBus", StringComparison.Ordinal))
			{
				busIndex = Properties.IndexOf(property);
				// A bus property needs a following channel property; without it there is no pair
				// to name the port from.
				if (Properties.Count < busIndex + 2)
				{
					return;
				}
			}
			else if (property.Descriptor.Identifier.StartsWith("DmxChannel", StringComparison.Ordinal))
			{
				// A channel property always sits directly after its bus property, one position
				// earlier.
				busIndex = Properties.IndexOf(property) - 1;
				if (busIndex < 0)
				{
					return;
				}
			}
			else
			{
				return;
			}

			var busProperty = Properties[busIndex] as IDesignTimeBlockProperty<long>;
			var channelProperty = Properties[busIndex + 1] as IDesignTimeBlockProperty<long>;
			if (busProperty != null && channelProperty != null)
			{
				// Each bus owns two properties, so the port offset is half the property offset:
				// with 1 base property, the bus at index 3 is the second pair and names port
				// base+1.
				Ports[m_basePortCount + (busIndex - m_basePropertyCount) / 2].DisplayName = string.Format("{0}.{1}", busProperty.Value, channelProperty.Value);
			}
		}

		/// <summary>
		/// Adds or removes bus ports and their address properties so that the block has the requested number of buses.
		/// </summary>
		/// <param name="busCount">Requested number of buses.</param>
		private void SetBusCount(int busCount)
		{
			// A negative count is treated as zero, which removes all bus ports.
			if (busCount < 0)
			{
				busCount = 0;
			}

			var properties = new List<IDesignTimeBlockProperty>(Properties);

			if (m_busCount > busCount)
			{
				// Properties are kept in bus and channel pairs after the base properties, so
				// reducing from 4 to 2 buses removes 4 properties starting at base + 4.
				properties.RemoveRange(m_basePropertyCount + busCount * 2, (m_busCount - busCount) * 2);
				RemovePorts(m_basePortCount + busCount, m_busCount - busCount);
				SetProperties(properties);
			}
			else if (m_busCount < busCount)
			{
				// Addresses already in use, as bus number in the upper and channel in the lower 32 bits.
				var usedAddresses = new HashSet<ulong>();
				for (int i = m_basePropertyCount; i < properties.Count; i += 2)
				{
					var busProperty = properties[i] as IDesignTimeBlockProperty<long>;
					var channelProperty = properties[i + 1] as IDesignTimeBlockProperty<long>;
					if (busProperty != null && channelProperty != null)
					{
						// The bus is shifted into the upper 32 bits, so bus 2 with channel 5
						// becomes 0x0000000200000005.
						usedAddresses.Add((ulong)(busProperty.Value << 32) | (uint)channelProperty.Value);
					}
				}

				var portDescriptors = new List<IPortDescriptor>();
				var propertyDescriptors = new List<BlockPropertyDescriptor>();

				// Without a parseable target ID or a known device, 16 buses are assumed.
				int availableBusCount = 16;
				if (Guid.TryParse(TargetId, out var deviceId))
				{
					var device = m_systemModel.GetDevice(deviceId);
					if (device != null)
					{
						availableBusCount = device.GetInterfaces(DmxMasterBusInterface.Type).Count;
					}
				}

				// Starts after the ports that already exist, so existing addresses are kept and
				// only new ports are allocated.
				for (int bus = Ports.Count - m_basePortCount; bus < busCount; bus++)
				{
					int busNumber = 1;
					int channel = 1;
					bool found = false;
					// Searches channels 1 to 512 on each bus in order and takes the first free
					// address; if none is free, the port falls back to bus 1, channel 1.
					for (int candidateBus = 1; !found && candidateBus <= availableBusCount; candidateBus++)
					{
						for (int candidateChannel = 1; candidateChannel <= 512; candidateChannel++)
						{
							var address = ((ulong)candidateBus << 32) | (uint)candidateChannel;
							if (!usedAddresses.Contains(address))
							{
								usedAddresses.Add(address);
								busNumber = candidateBus;
								channel = candidateChannel;
								found = true;
								break;
							}
						}
					}

					// Port numbers start at 1, so the third bus gets "Output3", "DmxBus3" and
					// "DmxChannel3".
					var portNumber = (bus + 1).ToString();
					var group = "Port " + portNumber;

					portDescriptors.Add(new DynamicPortDescriptor("Output" + portNumber,
					                                              string.Format("{0}.{1}", busNumber, channel),
					                                              PortDirection.Out,
					                                              AllowedPortModes.Active,
					                                              group,
					                                              1,
					                                              1,
					                                              new IBlockDataType[] { DmxDataBlockProperty.Type, DoubleBlockProperty.Type }));

					// The property identifiers must keep the "DmxBus" and "DmxChannel" prefixes,
					// because OnPropertyChanged uses them to find the pair.
					propertyDescriptors.Add(new Int64BlockPropertyDescriptor("DmxBus" + portNumber,
					                                                         "Bus",
					                                                         busNumber,
					                                                         WorkflowPropertyAccess.DesignTimeRuntimeReadable,
					                                                         "DMX bus of the port.",
					                                                         group,
					                                                         Array.Empty<IBlockDataType>())
						                        .AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(1L, (long)availableBusCount) }));

					propertyDescriptors.Add(new Int64BlockPropertyDescriptor("DmxChannel" + portNumber,
					                                                         "Channel",
					                                                         channel,
					                                                         WorkflowPropertyAccess.DesignTimeRuntimeReadable,
					                                                         "DMX channel of the port.",
					                                                         group,
					                                                         Array.Empty<IBlockDataType>())
						                        .AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 512L) }));
				}

				AddPorts(CreateDesignTimePorts(portDescriptors));
				properties.AddRange(CreateDesignTimeProperties(propertyDescriptors));
				SetProperties(properties);
			}

			// Recorded last, so that both the remove and the add branches compare against the
			// count from before the change.
			m_busCount = busCount;
		}
	}

	/// <summary>
	/// DMX target interpreter that offers devices with a receiving DMX bus as DMX source blocks.
	/// </summary>
	internal sealed class DMXPhysicalBlockFactory : DMXTargetInterpreterFactory
	{
		// The visual hierarchy shared by the blocks created from this factory.
		private static readonly HierarchyElement s_visualHierarchy = new HierarchyElement("Devices", "DMX Source - Duplex", 100, 10, string.Empty, "DmxSource", true, true, false);

		/// <summary>
		/// Initializes a new instance of the <see cref="DMXPhysicalBlockFactory"/> class.
		/// </summary>
		public DMXPhysicalBlockFactory(IDevicesManager devicesManager,
		                               SystemDmxModel model,
		                               IEnumerable<ISystemDeviceType> deviceTypes,
		                               IDesignTimeWorkflowModel targetModel,
		                               ISynchronizationTarget synchronizationTarget)
			: base(DMXPhysicalBlock.BlockType, devicesManager, model, deviceTypes, targetModel, synchronizationTarget, s_visualHierarchy) { }

		/// <summary>
		/// Create the physical block instance to be the interpreter block, configured for the specified target ID.
		/// </summary>
		/// <param name="targetModel">The target model into which the block will be inserted.</param>
		/// <param name="blockId">The block GUID, which contains the GUID of the corresponding device.</param>
		/// <param name="left">The horizontal position of the block in the design.</param>
		/// <param name="top">The vertical position of the block in the design.</param>
		/// <param name="instanceGuid">A GUID passed on to the created block.</param>
		/// <param name="parentGuid">A GUID passed on to the created block.</param>
		/// <param name="scheduleMode">The schedule determining how to run this block.</param>
		/// <param name="scheduleId">An scheduler ID.</param>
		/// <returns>The interpreter block.</returns>
		protected override IDesignTimeBlock CreatePhysicalBlock(IDesignTimeWorkflowModel targetModel, string blockId, double left, double top, Guid instanceGuid, Guid parentGuid,
																WorkflowScheduleModes scheduleMode, Guid scheduleId)
		{
			return new DMXPhysicalDesignTimeBlock(targetModel, blockId, FindHardwareIDBySystemDeviceID(blockId), left, top, instanceGuid, parentGuid, SystemModel, scheduleMode, scheduleId);
		}

		protected override bool ShouldInterpretDevice(ISystemDevice device)
		{
			return SupportsDmxSource(device);
		}

		protected override void OnAttributeValueChanged(Torverex.Devices.Contracts.Internal.Configuration.Accessors.IAttributeAccessorBase attribute)
		{
			base.OnAttributeValueChanged(attribute);
			// A change of a bus direction can make a device gain or lose DMX source support, so
			// its target is added or removed to match.
			if (attribute.Descriptor == DmxMasterBusInterface.AttributeDirection)
			{
				var device = ((IBusInterface)attribute.Owner).Device;
				if (SupportsDmxSource(device))
				{
					OnDeviceBusInterfacesAdded(device);
				}
				else
				{
					OnDeviceBusInterfacesRemoved(((IBusInterface)attribute.Owner).Device);
				}
			}
		}


		protected override TargetInstance CreateTargetInstance(IManagedDevice device)
		{
			string hardwareID = null;
			if (device.LiveDevice != null)
			{
				hardwareID = device.LiveDevice.GetIdentifierString();
			}
			var deviceConfiguration = device.SystemDevice;
			var treeHierarchy = new HierarchyElement(VisualHierarchy) { DisplayName = deviceConfiguration.Name };
			var target = new TargetInstance(deviceConfiguration.ID.ToString(),
			                                hardwareID,
			                                deviceConfiguration.Name,
			                                deviceConfiguration.Type.DisplayName,
			                                ManufacturedType,
			                                treeHierarchy,
			                                device.SystemDeviceID);
			// Keeps the tree entry's name in step when the target is renamed.
			target.DisplayNameChanged += OnDisplayNameChanged;
			return target;
		}

		/// <summary>
		/// Determines whether the physical DMX source should be added into the designer for blocks to be used.
		/// </summary>
		/// <param name="device">Device to check to see if it is a valid DMX source in the designer.</param>
		/// <returns><c>true</c> if the device is a DMX source; otherwise, <c>false</c>.</returns>
		/// <remarks>
		/// If it is a source, at least one of its DMX buses must be configured as receiver.
		/// </remarks>
		private static bool SupportsDmxSource(ISystemDevice device)
		{
			var result = false;

			// The device qualifies as soon as any bus interface is configured as receiver;
			// interfaces without the direction attribute are skipped.
			foreach (var busInterface in device.BusInterfaces)
			{
				var attr = busInterface.GetAttribute<DmxDirection>((IAttributeDescriptor<DmxDirection>)DmxMasterBusInterface.AttributeDirection);
				if (attr != null)
				{
					result = attr.Value == DmxDirection.Receiver;
					if (result)
					{
						break;
					}
				}
			}

			return result;
		}

		private static void OnDisplayNameChanged(object target, ValueChangedEventArgs<string> args)
		{
			var instance = ((TargetInstance)target);
			// A new hierarchy element is assigned instead of renaming the existing one, so the
			// change goes through the TreeHierarchy setter.
			var hierarchyClone = new HierarchyElement(instance.TreeHierarchy) { DisplayName = args.NewValue };
			instance.TreeHierarchy = hierarchyClone;
		}
	}
}
