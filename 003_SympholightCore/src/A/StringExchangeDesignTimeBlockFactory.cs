/*
 * Singleton factory that places the string exchange block under one static hierarchy element and
 * builds a StringExchangeDesignTimeBlock on each request. Its private constructor leaves Instance
 * as the only way to get a factory.
 */
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class StringExchangeDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(EHC.H(29102), StringExchangeBlock.Type.DisplayName, 80, 10, string.Empty, EHC.H(29119), true, true, false);
        public static StringExchangeDesignTimeBlockFactory Instance = new StringExchangeDesignTimeBlockFactory();

        private StringExchangeDesignTimeBlockFactory() : base(StringExchangeBlock.Type, hierarchyElement)
        {
        }

        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// The target argument is dropped, because the block built here takes no target.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string target, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid instanceId) => new StringExchangeDesignTimeBlock(workflowModel, x, y, blockId, parentId, scheduleModes, instanceId);
    }
}
