using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Control
{
    /// <summary>
    /// Singleton factory that creates PIDMuster blocks for the PID descriptor.
    /// </summary>
    sealed class PIDMusterFactory : RuntimeBlockFactory
	{
        PIDMusterFactory()
            : base(PidDescriptors.Block) { }

		/// <summary>
		/// The constructor is private, so this shared instance is the only factory.
		/// </summary>
		public static PIDMusterFactory Instance = new PIDMusterFactory();

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, 
            object blockDescriptor,  WorkflowScheduleModes mode, Guid scheduleBlockId)
		{
            return new PIDMuster(owner, notifier, blockId, blockDescriptor, mode, scheduleBlockId);
		}
    }
}
