/*
 * Singleton factory registered for YQM.yx that creates one PassThroughRuntimeBlock per block
 * instance. The block's constructor passes the same type on to its base.
 */
namespace A {
	using System;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	
	internal sealed class PassThroughRuntimeBlockFactory : RuntimeBlockFactory {
		private PassThroughRuntimeBlockFactory () : base(YQM.yx)  {
		}
		
		/// <summary>
		/// The private constructor makes this static field the only instance.
		/// </summary>
		public static PassThroughRuntimeBlockFactory Instance = new PassThroughRuntimeBlockFactory();
		
		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) {
			return new PassThroughRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
		}
	}
}
