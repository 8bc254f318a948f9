/*
 * Design-time block tied to a target identifier. It passes every constructor argument to
 * TargetBasedDesignTimeBlock unchanged and adds the fixed value 80 as the last base argument.
 */
using System;
using SympholightCore.Workflow.Model;

namespace A
{
   /// <summary>
   /// The block adds no members of its own, so all of its behaviour comes from
   /// TargetBasedDesignTimeBlock.
   /// </summary>
   class ContentTargetDesignTimeBlock : TargetBasedDesignTimeBlock
   {
      public ContentTargetDesignTimeBlock(
         IDesignTimeWorkflowModel workflowModel, 
         IBlockType blockType, 
         string targetId, 
         double x, 
         double y, 
         Guid tabView, 
         Guid blockId, 
         WorkflowScheduleModes scheduleMode, 
         Guid scheduleInstance) 
            : base(
               workflowModel, 
               blockType, 
               targetId, 
               x, 
               y, 
               tabView, 
               blockId, 
               scheduleMode, 
               scheduleInstance, 
               80)
      {
      }
   }
}
