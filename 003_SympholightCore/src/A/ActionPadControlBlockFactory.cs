using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace A
{
    /// <summary>
    /// Base of the design-time factories of the ActionPad control blocks: offers one block per
    /// control of its content class in the show's content; each factory makes its block in
    /// <see cref="CreateXDesignTimeBlock"/>.
    /// </summary>
    internal abstract class ActionPadControlBlockFactory : DesignTimeContentObjectBlockFactory
    {
        protected ActionPadControlBlockFactory(IBlockType blockType, ContentClass contentClass, DesignTimeContent designTimeContent, IDesignTimeWorkflowModel workflowModel, HierarchyElement hierarchyElement)
            : base(blockType, contentClass, designTimeContent, workflowModel, hierarchyElement)
        {
        }

        internal abstract IDesignTimeBlock CreateXDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, String xamlTag, Double left, Double top, Guid blockId, Guid previousBlockId, WorkflowScheduleModes scheduleMode, Guid spawnId);

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double left, double top, Guid blockId, Guid previousBlockId, WorkflowScheduleModes scheduleMode, Guid spawnId)
        {
            return CreateXDesignTimeBlock(workflowModel, name, left, top, blockId, previousBlockId, scheduleMode, spawnId);
        }
    }
}
