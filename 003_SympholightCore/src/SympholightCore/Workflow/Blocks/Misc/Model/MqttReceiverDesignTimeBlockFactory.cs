/*
 * Registers the MQTT receiver block type with the designer through one shared Instance. It pairs
 * MqttReceiverBlock.Type with its category entry and creates a new MqttReceiverDesignTimeBlock for
 * each placement.
 */
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttReceiverDesignTimeBlockFactory : DesignTimeBlockFactory
	{
		public override bool CreatesInstanceBasedBlocks
		{
			get { return false; }
		}

		private static readonly HierarchyElement Category = new HierarchyElement(Loc.Workflow.module_BlocksCategories.blocksCategory_generic_name, Loc.Workflow.blocksCategories_group_IO_Buston_Devices_name, 115, 5, string.Empty, Loc.Workflow.modbus_blockDescription_Receive, true, true, false);

		/// <summary>
		/// The only instance, since the constructor is private.
		/// </summary>
		public static MqttReceiverDesignTimeBlockFactory Instance = new MqttReceiverDesignTimeBlockFactory();


		private MqttReceiverDesignTimeBlockFactory() : base(MqttReceiverBlock.Type, Category)
		{
		}

		/// <summary>
		/// typeName is not used. Each call returns a new receiver block built from the given
		/// position, tab, id and schedule values.
		/// </summary>
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string typeName, double posX, double posY,
			Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{

			return new MqttReceiverDesignTimeBlock(owner, posX, posY, tabView, blockId, scheduleMode, scheduleInstance);

		}

	}

}
