/*
 * Singleton factory registered for MultiDelayBlock.Type that creates one MultiDelayRuntimeBlock
 * per block instance. The block's own constructor supplies the block type, and this factory passes
 * null as the target id.
 */
namespace A {
	using System;
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	
	internal sealed class MultiDelayRuntimeBlockFactory : RuntimeBlockFactory {
		private MultiDelayRuntimeBlockFactory () : base(MultiDelayBlock.Type) {
		}
		
		public static MultiDelayRuntimeBlockFactory Instance = new MultiDelayRuntimeBlockFactory();
		
		internal override RuntimeBlock CreateRuntimeBlock (RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) {
			// The trailing null is the targetId argument of the block constructor.
			return new MultiDelayRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null);
		}
	}
}
