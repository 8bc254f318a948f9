/*
 * Defines the property editor block type once, in a static constructor: one boolean input port and
 * one boolean output port, each allowing both port modes.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	internal static class HumanCentricPropertyEditorBlock
	{
		public static readonly IBlockType Type;

		static HumanCentricPropertyEditorBlock()
		{
			const string name = @"Property Editor";
			
			var inPort = new BoolPortDescriptor(
				"On",
				"On",
				PortDirection.In,
				AllowedPortModes.Both);
			
			var outPort = new BoolPortDescriptor(
				"Done",
				"Done",
				PortDirection.Out,
				AllowedPortModes.Both);

			var ports = new IPortDescriptor[]
			{
				inPort,
				outPort,
			};
			
			var properties = new BlockPropertyDescriptor[]
			{
			};

			const string description = @"The property editor...";

			// Passes an empty property array, and null in the position where WindowHandleBlock
			// passes its interchangeable inputs.
			Type = new BlockType(name, description, false, ports, properties, null);
		}
	}
	
}
