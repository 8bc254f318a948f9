/*
 * Defines the generic IR interface block type, with an internal data port, an IR configuration
 * data port and one boolean configuration-mode property hidden from the property grid, plus
 * helpers that encode a learned IR code into an event port identifier and decode it back. The
 * design-time block builds its received-code ports with these helpers and parses persisted
 * identifiers back into device code and command.
 */
using System;

using SympholightCore.Internal;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
using HierarchicalBlockType = SympholightCore.Workflow.Model.BlockType;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
	/// <summary>
	///   Provides methods and field to define a IR Interface block
	/// </summary>
	public static class GlassTouchInfraredBlock
	{

		/// <summary>
		///   Gets the IR Interface block type
		/// </summary>
		public static readonly IBlockType Type;


		/// <summary>
		/// Whether the block supports configuration mode.
		/// </summary>
		public static BoolBlockPropertyDescriptor ConfigurationModeEnabled; // property to make the block go into configuration mode.

		/// <summary>Initializes static members of the <see cref="GlassTouchInfraredBlock" /> class. </summary>
		static GlassTouchInfraredBlock()
		{
			// Defaults to false; it must be created before the property array below is built from
			// it.
			ConfigurationModeEnabled = new BoolBlockPropertyDescriptor("IR_ConfigurationMode", "IR Configuration Mode", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null);
			ConfigurationModeEnabled.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
			IPortDescriptor[] portDescriptors = new IPortDescriptor[] { GlassTouchInfraredPortDescriptors.InternalData, GlassTouchInfraredPortDescriptors.IrConfigData };

			BlockPropertyDescriptor[] propertyDescriptors = new[] { ConfigurationModeEnabled };

			Type = new HierarchicalBlockType("IrInterface", "Generic IR Interface", false, portDescriptors, propertyDescriptors, null);
		}

		/// <summary>
		/// Example: device code 3 and command 17 give "3_17_IrCodeReceived".
		/// </summary>
		public static string GetIrCodeReceivedIdentifier(byte deviceCode, byte command)
		{
			return deviceCode.ToString() + "_" + command.ToString() + "_IrCodeReceived";
		}

		public static void GetIrCodeFromIdentifier(string irCodeReceivedIdentifier, out byte deviceCode, out byte command)
		{
			// For "3_17_IrCodeReceived" the first underscore is at 1 and the suffix at 4, so the
			// device code is "3" and the command is the two characters "17". A missing underscore
			// gives -1 and Substring throws, and a part that is not numeric or lies outside 0–255
			// makes Byte.Parse throw.
			int deviceCodeSeparatorIndex = irCodeReceivedIdentifier.IndexOf("_", StringComparison.Ordinal);
			int commandSeparatorIndex = irCodeReceivedIdentifier.IndexOf("_IrCodeReceived", StringComparison.Ordinal);
			deviceCode = Byte.Parse(irCodeReceivedIdentifier.Substring(0, deviceCodeSeparatorIndex));
			command = Byte.Parse(irCodeReceivedIdentifier.Substring(deviceCodeSeparatorIndex + 1, commandSeparatorIndex - deviceCodeSeparatorIndex - 1));
		}

		public static EventOutPortDescriptor GetIrCodeReceivedDescriptor(byte deviceCode, byte command, string displayName)
		{
			EventOutPortDescriptor ret = new EventOutPortDescriptor(GetIrCodeReceivedIdentifier(deviceCode, command), displayName, null);
			return ret;
		}
	}
}
