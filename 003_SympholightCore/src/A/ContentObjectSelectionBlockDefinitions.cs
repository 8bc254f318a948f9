/*
 * Builds, in its static constructor, the shared definitions for a content object selection block.
 * These are one content object property and a trigger-port block type with an empty port list.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static class ContentObjectSelectionBlockDefinitions
	{
		public static string Caption;
		public static string Description;
		public static string Category;

		public static readonly IBlockType BlockTypeDefinition;
		public static readonly BVM ContentObjectProperty;

		static ContentObjectSelectionBlockDefinitions()
		{
			// Uses the same identifier expression as the content object property in the method
			// block definitions.
			ContentObjectProperty = new BVM(OPS.K(139884), OPS.K(139884), FBM.UnfilteredType, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(141561), OPS.K(139972));
			var ports = new IPortDescriptor[0];
			var properties = new BlockPropertyDescriptor[] {
				ContentObjectProperty
			};
			BlockTypeDefinition = new TriggerPortBlockType(OPS.K(141638), OPS.K(141673), true, ports, properties, null);
		}
	}
}
