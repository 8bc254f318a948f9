/*
 * Registers the MQTT sender block type with the designer through one shared Instance. It pairs
 * MqttSenderBlock.Type with its category entry and creates a new MqttSenderDesignTimeBlock for
 * each placement.
 */
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttSenderDesignTimeBlockFactory : DesignTimeBlockFactory
	{
		public override bool CreatesInstanceBasedBlocks
		{
			get { return false; }
		}

		/// <summary>
		/// Uses the same group and arguments as the receiver's category, except for the fourth
		/// number (4 here, 5 there) and the send description text.
		/// </summary>
		private static readonly HierarchyElement Category = new HierarchyElement(Loc.Workflow.module_BlocksCategories.blocksCategory_generic_name, Loc.Workflow.blocksCategories_group_IO_Buston_Devices_name, 115, 4, string.Empty, Loc.Workflow.modbus_blockDescription_Send, true, true, false);

		/// <summary>
		/// Sole instance; the private constructor keeps others from being made.
		/// </summary>
		public static MqttSenderDesignTimeBlockFactory Instance = new MqttSenderDesignTimeBlockFactory();


		private MqttSenderDesignTimeBlockFactory() : base(MqttSenderBlock.Type, Category)
		{
		}

		/// <summary>
		/// typeName is ignored, and each call builds a new sender block.
		/// </summary>
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string typeName, double posX, double posY,
			Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{

			return new MqttSenderDesignTimeBlock(owner, posX, posY, tabView, blockId, scheduleMode, scheduleInstance);

		}


	}
}
