/*
 * Holds the shared names, description text and block type for the hierarchy list rendering block.
 * The block type is built from these strings and its one data-type property, so field order
 * matters.
 */
using System.Collections.Generic;
using SympholightCore.Resources;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;
namespace SympholightCore.Workflow.Model.Factories.ObjectModelList
{
	internal static class ObjectModelListDefinitions
	{
		public static string ObjectModelRenderingType = "ObjectModelList";
		public static string RenderingBlockName = "Hierarchy List";
		public static string RenderingDescription = "Generates a list of hierarchy elements";
		public static string RenderingCategory = "Object Model";
		/// <summary>
		/// Static initializers run in textual order, so this must stay below RenderingBlockName or
		/// it would receive null.
		/// </summary>
		public static readonly DataTypeBlockPropertyDescriptor HooksBlockProperty = new DataTypeBlockPropertyDescriptor(RenderingBlockName, RenderingBlockName,
			BlockDataTypes.UnfilteredType, WorkflowPropertyAccess.DesignTimeRuntimeReadable, AssetStrings.BlockDescription, "Properties");
		/// <summary>
		/// Has no ports and only HooksBlockProperty; it is declared after that field so the array
		/// holds a non-null descriptor.
		/// </summary>
		public static readonly IBlockType ObjectModelType = new SimpleBlockType(
			ObjectModelRenderingType,
			ObjectModelRenderingType,
			true,
			new IPortDescriptor[0],
			new BlockPropertyDescriptor[]
			{
				HooksBlockProperty
			},
			null
			);
	}
}
