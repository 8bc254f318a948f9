/*
 * Declares the multi-input block type with two design-time settings: whether its ports carry data
 * or events, and how many inputs it has. No ports are registered on the type itself.
 * MultiInputDesignTimeBlock creates and removes ports per instance from these two property values.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static class MultiInputBlock
	{
		/// <summary>
		/// Type
		/// </summary>
		public static readonly IBlockType Type;

		/// <summary>
		/// Port class property descriptor
		/// </summary>
		public static readonly EnumBlockPropertyDescriptor<PortClass> PortClassProperty = new
			EnumBlockPropertyDescriptor<PortClass>(
				"38a68eb59a81a30e0e2a8fe24d088611",
				"4b5ff2c9eb3b67b437a2fda8d0f09afd",
				PortClass.DataPort,
				WorkflowPropertyAccess.DesignTimeOnly,
				"9b30985e786314ceed3b84f5382219f5");

		/// <summary>
		/// Port count property descriptor
		/// </summary>
		public static readonly Int64BlockPropertyDescriptor PortCount = new
			Int64BlockPropertyDescriptor(
				"a5df5860213810e4c85d45b22674597b",
				"a42b501aeb6f650c8d46bc310a8e9917",
				2,
				WorkflowPropertyAccess.DesignTimeRuntimeReadable,
				"50209d58dff3eaa98811d0e385018fab");

		/// <summary>
		/// These three public static strings are never assigned anywhere in this code.
		/// </summary>
		public static string Tag;

		public static string SecondaryTag;

		public static string TertiaryTag;

		static MultiInputBlock()
		{
			// Left empty on purpose of the type shape: every port is added by the design-time
			// block at runtime.
			IPortDescriptor[] portDescriptors =
				{
				};

			BlockPropertyDescriptor[] propertyDescriptors =
				{
					PortClassProperty,
					PortCount
				};

			// Both identifier arguments share the same value, which also appears as the second
			// argument of the factory's hierarchy entry.
			Type = new BlockType(
				"7437e83c1f610664d82005b635aac644",
				"7437e83c1f610664d82005b635aac644",
				false,
				portDescriptors,
				propertyDescriptors);
		}
	}
}
