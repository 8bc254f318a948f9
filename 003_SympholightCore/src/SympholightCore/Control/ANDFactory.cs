/*
 * Factory registered under the AND block descriptor. Its one shared Instance is built through the
 * private constructor and creates AND runtime blocks, passing every creation argument unchanged to
 * the AND constructor.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Control
{
    sealed class ANDFactory : RuntimeBlockFactory
    {
        ANDFactory()
            : base(AndDescriptors.Block) { }

        public static ANDFactory Instance = new ANDFactory();

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, 
            object blockDescriptor, WorkflowScheduleModes mode, Guid scheduleBlockId)
        {
            return new AND(owner, notifier, blockId, blockDescriptor, mode, scheduleBlockId);
        }
    }
}
