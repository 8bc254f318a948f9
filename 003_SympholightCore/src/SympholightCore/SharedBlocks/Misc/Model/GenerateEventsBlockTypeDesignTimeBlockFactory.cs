/*
 * Factory that builds GenerateEventsDesignTimeBlock instances for GenerateEventsBlockType.Type
 * through the shared Instance. It creates no instance-based blocks and does not pass on the name
 * argument.
 */
using System;
using A;
using SympholightCore.Workflow.Model;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class GenerateEventsBlockTypeDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        public GenerateEventsBlockTypeDesignTimeBlockFactory()
            : base(GenerateEventsBlockType.Type, hierarchyElement)
        {

        }

        /// <summary>
        /// Must stay above Instance: static initialisers run in textual order, and the Instance
        /// constructor hands this element to the base.
        /// </summary>
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(EHC.H(88648), EHC.H(106825), 60, 4, string.Empty, EHC.H(106830), true, true, false);
        public static GenerateEventsBlockTypeDesignTimeBlockFactory Instance = new GenerateEventsBlockTypeDesignTimeBlockFactory();

        public override bool CreatesInstanceBasedBlocks => false;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string name, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
        {
            return new GenerateEventsDesignTimeBlock(model, x, y, blockId, parentId, scheduleModes, ownerId);
        }
    }
}
