/*
 * Runtime block for the average-calculator block type. Each run passes the value returned by OY
 * for the Input descriptor to the moving-average calculator, reads back the calculator's current
 * average, and hands it to OY together with the Output descriptor. Connecting a port, or creating
 * or changing any of five configuration properties, calls the parameterless OY.
 */
namespace A {
	using System;
	using System.Collections.Generic; 
	using SympholightCore.Workflow.Blocks.Misc.Engine;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	using SympholightCore.Workflow.Model.Descriptors;
	
	internal sealed partial class MovingAverageRuntimeBlock : RuntimeBlock {
		private IMovingAverageCalculator _movingAverageCalculator;
		
		public MovingAverageRuntimeBlock (RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType blockType, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance ): base (owner, notifyInitialized, blockType, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance ) {
		}
		
		/// <summary>
		/// Always returns true and hands back an empty waiting list, so a run never waits on other
		/// blocks.
		/// </summary>
		protected override bool RunInternal (object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
			waitingForBlocks = new List<RuntimeBlock> ();
			// The new sample is added before the average is read, so the average sent out in this
			// run is taken after this input.
			_movingAverageCalculator.AddInputValue (OY (AverageCalculatorBlock.Input));
			double movingAverage = _movingAverageCalculator.GetMovingAverage ();
			OY (AverageCalculatorBlock.Output, movingAverage);
			return true;
		}

		protected override void OnPortConnected (WorkflowConnection<RuntimePort> connection) {
			base.OnPortConnected (connection);
			OY ();
		}
		
		protected override void OnPropertyCreated (RuntimeBlockProperty property) {
			base.OnPropertyCreated (property);
			// Only the calculation mode, reset-on-output, sample count, initial value and constant
			// value descriptors lead to OY(). Any other property goes to the base handler alone.
			if (property.Descriptor == AverageCalculatorBlock.CalculationMode || property.Descriptor == AverageCalculatorBlock.ResetOnOutput || property.Descriptor == AverageCalculatorBlock.SampleCount || property.Descriptor == AverageCalculatorBlock.InitialValue || property.Descriptor == AverageCalculatorBlock.ConstantValue) {
				OY ();
			}
		}

		protected override void OnPropertyChanged (RuntimeBlockProperty property) {
			base.OnPropertyChanged (property);
			// Uses the same five descriptors as OnPropertyCreated, so a later edit to one of them
			// has the same effect as its first creation.
			if (property.Descriptor == AverageCalculatorBlock.CalculationMode || property.Descriptor == AverageCalculatorBlock.ResetOnOutput || property.Descriptor == AverageCalculatorBlock.SampleCount || property.Descriptor == AverageCalculatorBlock.InitialValue || property.Descriptor == AverageCalculatorBlock.ConstantValue) {
				OY ();
			}
		}
	}
}
