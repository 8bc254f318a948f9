/*
 * Singleton factory registered for AverageCalculatorBlock.Type. It builds one
 * MovingAverageRuntimeBlock per block instance and passes on the base class's ManufacturedType as
 * the block type.
 */
namespace A {
	using System;
	using SympholightCore.Workflow.Blocks.Misc;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	
	internal sealed class MovingAverageRuntimeBlockFactory : RuntimeBlockFactory {
		/// <summary>
		/// Private, so the static Instance is the only object of this factory.
		/// </summary>
		private MovingAverageRuntimeBlockFactory () : base(AverageCalculatorBlock.Type)  {
		}
		
		public static MovingAverageRuntimeBlockFactory Instance = new MovingAverageRuntimeBlockFactory();
		
		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) {
			return new MovingAverageRuntimeBlock(owner, notifyInitialized, ManufacturedType, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
		}
	}
}
