/*
 * Supplies one shared factory that places TargetValueBlock in the designer hierarchy under the
 * list block's name, category and description. It builds every block from a fixed type, not per
 * content object, so CreatesInstanceBasedBlocks is false.
 */
using System;
namespace SympholightCore.Workflow.Model.Factories.ObjectModelList
{
	internal sealed class TargetValueBlockFactory : DesignTimeBlockFactory
	{
		private TargetValueBlockFactory() : base(TargetValueBlockDefinitions.TargetValueBlockType, HierarchyDescriptor) { }
		private static readonly HierarchyElement HierarchyDescriptor
						= new HierarchyElement(ObjectModelListDefinitions.RenderingBlockName, ObjectModelListDefinitions.RenderingCategory, 120, 4, string.Empty, ObjectModelListDefinitions.RenderingDescription, true, true, false);
		/// <summary>
		/// Must stay below HierarchyDescriptor: static initializers run in textual order, and the
		/// private constructor reads that field.
		/// </summary>
		public static TargetValueBlockFactory Instance = new TargetValueBlockFactory();
		public override bool CreatesInstanceBasedBlocks { get { return false; } }
		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel blueprint, string factoryIdentifier, double x, double y, Guid myVisual, Guid myTree, WorkflowScheduleModes mode, Guid nodeId)
		{
			return new TargetValueBlock(blueprint, x, y, myVisual, myTree, mode, nodeId);
		}
	}

}
