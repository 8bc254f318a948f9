/*
 * Registers the custom expression block for design time. A single shared factory files the block
 * under the Math category with its localized name and description, and builds a new model block
 * for each placement.
 */
using System;
using SympholightCore.Workflow.Blocks.Math.Runtime;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.StaticFactories;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
	internal sealed class CustomMathBlockFactory :
        DesignTimeBlockFactory
    {
		private CustomMathBlockFactory()
		: base(CustomMathBlockDescriptor.Type, hierarchy)
        {
        }

	    /// <summary>
	    /// Static initializers run in textual order, so this field must stay above Instance. The
	    /// Instance constructor passes it to the base class and would otherwise receive null.
	    /// </summary>
	    private static readonly HierarchyElement hierarchy = new HierarchyElement(
	            BlockCategoryNames.Math,
	            SympholightCore.Localization.Engine.BlockNames.CUSTOM_EXPRESSION,
	            40, 2,
	            string.Empty, SympholightCore.Localization.Engine.BlockDescriptions.CUSTOM_EXPRESSION,
	            true, true, false
	        );

        public static CustomMathBlockFactory Instance = new CustomMathBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Each call builds a new CustomMathBlock at the given model position, with the given
        /// identifiers and schedule mode.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(
            IDesignTimeWorkflowModel model,
            string targetType,
            double modelX, 
            double modelY,
            Guid registrationModelIdentifier,
            Guid cloningToken, 
            WorkflowScheduleModes scheduleMode, 
            Guid id)
		{
			return new Model.CustomMathBlock(
			    model, modelX, modelY, registrationModelIdentifier, cloningToken, scheduleMode, id);
		}
	}
}
