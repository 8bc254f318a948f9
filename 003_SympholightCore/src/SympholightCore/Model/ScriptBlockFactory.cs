/*
 * Creates ScriptBlock runtime blocks for the script descriptor. Each request looks up the
 * design-time block with the same id and hands its TargetId and the shared ScriptModel to the new
 * block. When no such design-time block exists, null is returned instead of a block.
 */
using System;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Model
{
    sealed class ScriptBlockFactory : RuntimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel _DesignTime;
        private readonly ScriptModel _ScriptModel;

        public ScriptBlockFactory(IDesignTimeWorkflowModel designTime, ScriptModel scriptModel)
            : base(ScriptDescriptors.Block)
        {
            _DesignTime = designTime;
            _ScriptModel = scriptModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, 
            object blockDescriptor, WorkflowScheduleModes mode, Guid scheduleBlockId)
        {
            RuntimeBlock model = null;

            IDesignTimeBlock block = _DesignTime.FindBlockByBlockId(blockId);
            if (block != null)
            {
                model = new ScriptBlock(owner, notifier, blockId, blockDescriptor, block.TargetId, _ScriptModel, mode, scheduleBlockId);
            }

            return model;

        }

    }
}
