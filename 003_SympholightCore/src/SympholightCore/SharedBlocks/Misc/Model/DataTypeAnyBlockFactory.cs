/*
 * Factory that creates DataTypeAnyDesignTimeBlock instances for DataTypeAnyBlockType.Type. Its
 * constructor is private, so the static Instance is the only factory object.
 */
using A;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class DataTypeAnyBlockFactory : DesignTimeBlockFactory
    {
        private DataTypeAnyBlockFactory() : base(DataTypeAnyBlockType.Type, hierarchyElement)
        {
        }

        /// <summary>
        /// Static initialisers run in textual order, so this field must stay above Instance; if it
        /// were moved below, the constructor would hand a null hierarchy element to the base.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(EHC.H(64919), EHC.H(105519), 110, 10, string.Empty, EHC.H(105546), true, true, false);
        public static DataTypeAnyBlockFactory Instance = new DataTypeAnyBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
        {
            return new DataTypeAnyDesignTimeBlock(model, x, y, blockId, parentId, scheduleModes, ownerId);
        }
    }
}
