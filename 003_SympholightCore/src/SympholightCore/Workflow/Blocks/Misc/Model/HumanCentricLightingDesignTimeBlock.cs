using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	/// <summary>
	/// The design side of the human-centric lighting block: the fixed ports and properties of its
	/// type, and per extra channel an output port with its min, max, line colour and values
	/// properties, all named by the channel's index.
	/// </summary>
	public sealed class HumanCentricLightingDesignTimeBlock : DesignTimeBlock
	{
		public HumanCentricLightingDesignTimeBlock(
			IDesignTimeWorkflowModel containingModel,
			double x,
			double y,
			Guid id,
			Guid instanceId,
			WorkflowScheduleModes workflowScheduleMode,
			Guid scheduleId,
			IDateTimeProvider dateTimeProvider)
			: base(containingModel, HumanCentricLightingBlock.Type, x, y, id, instanceId, workflowScheduleMode, scheduleId)
		{
		}

		/// <summary>
		/// Gives the block the extra channels of the listed indices: a channel not listed loses
		/// its port (with the port's connections) and properties, a listed one it lacks gets them
		/// with their initial values.
		/// </summary>
		public void UpdateDynamicPortList(IList<int> channels)
		{
			string prefix = HumanCentricLightingBlock.DynamicOutPortBaseIdentifier;
			var present = new List<int>();
			var ports = new List<IDesignTimePort>();
			var properties = new List<IDesignTimeBlockProperty>();
			foreach (IDesignTimePort port in Ports.Where(p => p.PortDescriptor.Identifier.StartsWith(prefix, StringComparison.Ordinal)).ToList())
			{
				int index = int.Parse(port.PortDescriptor.Identifier.Substring(prefix.Length));
				if (channels.Contains(index))
				{
					present.Add(index);
					continue;
				}
				ports.Add(port);
				properties.AddRange(new[]
				{
					HumanCentricLightingBlock.CreateDynamicMinValueIdentifier(index), HumanCentricLightingBlock.CreateDynamicMaxValueIdentifier(index),
					HumanCentricLightingBlock.CreateDynamicLineColorIdentifier(index), HumanCentricLightingBlock.CreateDynamicValuesIdentifier(index),
				}.Select(FindPropertyByIdentifier).Where(p => p != null));
			}
			RemovePorts(ports);
			RemoveProperties(properties);

			foreach (int index in channels.Where(i => !present.Contains(i)))
			{
				AddPorts(CreateDesignTimePorts(new IPortDescriptor[] { HumanCentricLightingBlock.CreateDynamicOutputPortDescriptor(index, HumanCentricLightingBlock.CreateDynamicOutPortIdentifier(index)) }));
				AddProperties(CreateDesignTimeProperties(new BlockPropertyDescriptor[]
				{
					HumanCentricLightingBlock.CreateDynamicPortMinValuePropertyDescriptor(index, HumanCentricLightingBlock.CreateDynamicMinValueIdentifier(index), 0.0),
					HumanCentricLightingBlock.CreateDynamicPortMaxValuePropertyDescriptor(index, HumanCentricLightingBlock.CreateDynamicMaxValueIdentifier(index), 100.0),
					HumanCentricLightingBlock.CreateDynamicLineColorPropertyDescriptor(index, HumanCentricLightingBlock.CreateDynamicLineColorIdentifier(index), new ProPhotoColor(0, 0, 255)),
					HumanCentricLightingBlock.CreateDynamicValuesPropertyDescriptor(index, HumanCentricLightingBlock.CreateDynamicValuesIdentifier(index), new TimeValuePair[0]),
				}));
			}
		}

		/// <summary>
		/// A saved block brings its extra channels: they are made before its values are loaded.
		/// </summary>
		protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
		{
			string prefix = HumanCentricLightingBlock.DynamicOutPortBaseIdentifier;
			UpdateDynamicPortList(source.Ports.Where(p => p.Identifier.StartsWith(prefix, StringComparison.Ordinal))
				.Select(p => int.Parse(p.Identifier.Substring(prefix.Length))).ToList());
		}
	}
}
