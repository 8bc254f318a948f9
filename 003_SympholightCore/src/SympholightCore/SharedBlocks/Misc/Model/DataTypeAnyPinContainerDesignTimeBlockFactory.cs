/*
 * Factory that builds DataTypeAnyPinContainerDesignTimeBlock instances for
 * DataTypeAnyPinContainerBlockType.Type. It reports that it creates no instance-based blocks, and
 * it does not pass the name argument on.
 */
using A;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.SharedBlocks.Misc.Model
{

    internal sealed class DataTypeAnyPinContainerDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        public DataTypeAnyPinContainerDesignTimeBlockFactory()
            : base(DataTypeAnyPinContainerBlockType.Type, hierarchyElement)
        {
        }

        /// <summary>
        /// Declared above Instance because static initialisers run in textual order and the
        /// Instance constructor passes this field to the base.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(EHC.H(105775), EHC.H(105762), -1, -1, string.Empty, EHC.H(105794), true, true, false);
        public static DataTypeAnyPinContainerDesignTimeBlockFactory Instance = new DataTypeAnyPinContainerDesignTimeBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
        {
            return new DataTypeAnyPinContainerDesignTimeBlock(model, x, y, blockId, parentId, scheduleModes, ownerId);
        }
    }
}
