/*
 * Defines the MQTT receiver block type. It carries two properties, both hidden from the property
 * grid: the serialized list of receive items and a flag named HasDefinedPorts. Its ports are the
 * configuration-mode pair declared by PlaceholderInputsBlock. The hide attributes are attached to
 * both descriptors before the BlockType is built from them.
 */
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Signals.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public class MqttReceiverBlock
	{
		// MQTT receiver block

		/// <summary>
		/// Block Type
		/// </summary>
		public static readonly IBlockType Type;

		/// <summary>
		/// Prefix to be applied to all MQTT output (sink) port identifiers
		/// </summary>
		public static readonly string OutputPortIdentifierPrefix = "MQTT IN ";

		/// <summary>
		/// MQTT non-live property descriptor
		/// </summary>
		public static readonly SerializableBlockPropertyDescriptor<MqttReceiveBlockItemListModel> MqttValuesSetup =
			new SerializableBlockPropertyDescriptor<MqttReceiveBlockItemListModel>(
				"ça238bdd86c04ea985e88238f41e7940",
				"ës4(",
				MqttReceiveBlockItemListModel.Empty,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				string.Empty);

		/// <summary>
		/// Unlike the other descriptors, this field is not readonly, so it can be reassigned after
		/// the type is built. It is visible only at design time.
		/// </summary>
		public static BoolBlockPropertyDescriptor HasDefinedPorts =
			new BoolBlockPropertyDescriptor(
				"9b00a784ea897dd4afd853bc4d391cba",
				"9b00a784ea897dd4afd853bc4d391cba",
				false,
				WorkflowPropertyAccess.DesignTimeOnly,
				"50b7af6a7b13f0f3f38fb917df296a26");

		static MqttReceiverBlock()
		{
			// define block properties
			var propertyDescriptors = new BlockPropertyDescriptor[]
			{
				HasDefinedPorts,
				MqttValuesSetup
			};

			// These two port descriptors come from PlaceholderInputsBlock, so this block shares
			// their definitions with that block.
			var portDescriptors = new IPortDescriptor[]
			{
				PlaceholderInputsBlock.ConfigurationModeActivePort,
				PlaceholderInputsBlock.ConfigurationModePausedPort
			};

			// Hidden from the property grid, so the item list is not edited there as a field.
			MqttValuesSetup.AddAttributes(
				new BlockPropertyAttribute[]
				{
					new BlockPropertyPropertyGridVisibleAttribute(false)
				});

			HasDefinedPorts.AddAttributes(
				new BlockPropertyAttribute[]
				{
					new BlockPropertyPropertyGridVisibleAttribute(false)
				});

			// Type is built last, after both descriptors have their attributes attached.
			Type = new BlockType("8dc3d5456261481b37cd0f6904800c2f", "213b06e69b990c5807ec67ff70cea081", false, portDescriptors, propertyDescriptors);
		}
	}
}
