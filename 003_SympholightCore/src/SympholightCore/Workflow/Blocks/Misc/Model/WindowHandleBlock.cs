/*
 * Builds, in a static constructor, the block type for a display block that can take a window
 * handle through a port or from a property. Static field initialisers run in textual order before
 * the constructor body, so every descriptor it uses is already set. The type combines
 * LightingDisplayBlock's in port, out port and name input with its own handle port,
 * interchangeable input and on/off property.
 */
using System;
using System.Collections.Concurrent;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	internal static class WindowHandleBlock
	{
		public static readonly IBlockType Type;

		/// <summary>
		/// Pairs a passive string port with a string property under the same key
		/// "GetFromMainWindow", so the value can come from either;
		/// InterchangeableInputType.Property is passed as the third argument.
		/// </summary>
		public static readonly InterchangeableInputDescriptor IdProp =
			new
			(
				new StringPortDescriptor
					("GetFromMainWindow", "GetFromMainWindow", PortDirection.In, AllowedPortModes.Passive),
				new StringBlockPropertyDescriptor
				(
					"GetFromMainWindow", "GetFromMainWindow", 
					"Gets the window handle value of the main window in Sympholight", 
					WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The window handle value of the main window in Sympholight", 
					null, 
					new IBlockDataType[0]
				),
				InterchangeableInputType.Property
			);

		/// <summary>
		/// The same pairing under the key "windowHandle", which WindowHandleInPort also uses.
		/// </summary>
		public static readonly InterchangeableInputDescriptor WinHandlePort =
			new 
			(
				new StringPortDescriptor
					("windowHandle", "windowHandle", PortDirection.In, AllowedPortModes.Passive),
				new StringBlockPropertyDescriptor
				(
					"windowHandle", "windowHandle",
					null,
					WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The window handle value of the main window in Sympholight",
					null,
					new IBlockDataType[0]
				),
				InterchangeableInputType.Property
			);

		public static readonly StringPortDescriptor WindowHandleInPort =
			new
				("windowHandle", "windowHandle", PortDirection.In, AllowedPortModes.Passive);

		/// <summary>
		/// Defaults to false, so a new block starts with this property off.
		/// </summary>
		public static readonly BoolBlockPropertyDescriptor OnOffProperty = new
			(
				"on/off", "on/off",
				false,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				displayName: "Set window handle",
				description: "Quick and easy way to make the Window Handle port (on) or the property (off)",
				dataTypes: new IBlockDataType[0]
			);

		static WindowHandleBlock()
		{
			const string name = @"Dynamic Lighting Display";

			var ports = new IPortDescriptor[]
			{
				LightingDisplayBlock.InPort,
				LightingDisplayBlock.OutPort,
				WindowHandleInPort
			};

			var inputs = new InterchangeableInputDescriptor[]
			{
				IdProp,
				LightingDisplayBlock.NameProperty
			};

			var properties = new BlockPropertyDescriptor[]
			{
				OnOffProperty
			};

			const string description = @"The Dynamic Lighting Display Block gets the workstation overlay window handle dynamically, 
														or manually by selecting from a list. The window's handle value is required in order to enable Sympholight Music and Dynamic Lighting,
														if you do not have the 'On/Off' property turned on. In other words, at least one instance of this block is required if the
														'on/off' property is off. If the property is on, then the block will provide the window's
														handle value automatically.";

			// Passes false in the same position as HumanCentricPropertyEditorBlock does, but
			// supplies interchangeable inputs here instead of null.
			Type = new BlockType(name, description, false, ports, properties, inputs);
		}
	}
}
