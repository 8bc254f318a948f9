/*
 * Factory bound to the timer block descriptor. The shared Instance, made through the private
 * constructor, turns each creation request into a new ANDTimer with the same arguments.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Control
{
    sealed class ANDTimerFactory : RuntimeBlockFactory
    {
        ANDTimerFactory()
            : base(TimerDescriptors.Block) { }

        public static ANDTimerFactory Instance = new ANDTimerFactory();

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, 
            object blockDescriptor, WorkflowScheduleModes mode, Guid scheduleBlockId)
        {
            return new ANDTimer(owner, notifier, blockId, blockDescriptor, mode, scheduleBlockId);
        }
    }
}
