using System;
using SympholightCore.Workflow.Model;

namespace A
{
   class ContentTargetDesignTimeBlock : TargetBasedDesignTimeBlock
   {
      /// <summary>
      /// A target-bound design-time block that passes its arguments through unchanged, plus a fixed
      /// 80 as the last base constructor argument.
      /// </summary>
      public ContentTargetDesignTimeBlock(
         IDesignTimeWorkflowModel workflowModel, 
         IBlockType blockType, 
         string caption, 
         double x, 
         double y, 
         Guid id, 
         Guid targetId, 
         WorkflowScheduleModes scheduleModes, 
         Guid parentId) 
            : base(
               workflowModel, 
               blockType, 
               caption, 
               x, 
               y, 
               id, 
               targetId, 
               scheduleModes, 
               parentId, 
               80)
      {
      }
   }
}
