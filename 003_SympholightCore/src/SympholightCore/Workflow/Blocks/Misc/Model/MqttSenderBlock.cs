/*
 * Declares the static description of the MQTT sender block type. It holds a property for the list
 * of send items, a design-time flag recording that the list was set up, and the prefix that input
 * port identifiers carry.
 */
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttSenderBlock
	{
		#region Block Stuff
		public static readonly IBlockType Type;

		/// <summary>
		/// For example, an item with identifier temp gets the input port p_temp.
		/// </summary>
		public static readonly string InputPortIdentifierPrefix = "p_";

		/// <summary>
		/// Contain the setting that were set on the UI. Used to build the input ports
		/// </summary>
		public static readonly SerializableBlockPropertyDescriptor<MqttSendBlockItemListModel> MqttValuesSetup = new SerializableBlockPropertyDescriptor<MqttSendBlockItemListModel>("MqttValuesSetup", Loc.Workflow.modbus_portDescription_ReceiveListOfValues, MqttSendBlockItemListModel.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable);

		/// <summary>
		/// Defaults to false and is design-time only. The design-time block sets it to true on
		/// construction.
		/// </summary>
		public static BoolBlockPropertyDescriptor HasDefinedPorts = new BoolBlockPropertyDescriptor("HasDefinedPorts", "HasDefinedPorts", false, WorkflowPropertyAccess.DesignTimeOnly);


		/// <summary>
		/// The field initializers above run before this body, so both descriptors exist when they
		/// are listed and given attributes here.
		/// </summary>
		static MqttSenderBlock()
		{
			IPortDescriptor[] ports = new IPortDescriptor[] { CommonPorts.MaximumCount, CommonPorts.MinimumCount };
			BlockPropertyDescriptor[] blockSettings = new BlockPropertyDescriptor[] { HasDefinedPorts, MqttValuesSetup };

			// Both settings are hidden from the property grid and are edited only through the
			// block's own setup.
			MqttValuesSetup.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			HasDefinedPorts.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

			// Builds the block type from the localized name and description, the MaximumCount and
			// MinimumCount ports and the two settings.
			Type = new BlockType(Loc.Workflow.module_BlocksCategories.blocksCategory_generic_GeneralPurpose_ActionsAndData_Mqtt_Send_name, Loc.Workflow.modbus_blockDescription_Send,

			false,
			ports, blockSettings, null);
		}

		#endregion Block Stuff
	}
}
