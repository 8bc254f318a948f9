/*
 * Runtime block of type YQM.yx that forwards whatever started it. If the block has a data port
 * with identifier OPS.K(72238), the initiator's current value is copied to it. Otherwise, if an
 * event out port OPS.K(65261) exists, that port is triggered.
 */
namespace A {
	using System;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	
	internal sealed class PassThroughRuntimeBlock : RuntimeBlock {
		public PassThroughRuntimeBlock (RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base (owner, notifyInitialized, YQM.yx, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null) {
		}
		
		protected override bool RunInternal (object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {
			bool handled = false;
			waitingForBlocks = null;
			
			RuntimeDataPort outputPort = GetPort (OPS.K (72238)) as RuntimeDataPort;
			if (outputPort != null) {
				handled = true;
				
				// When the output data port exists, the initiator is cast to a data port, and any
				// other initiator makes the cast throw InvalidCastException.
				RuntimeDataPort inputPort = (RuntimeDataPort)initiator;			
				outputPort.SetValueFromOwner(this, inputPort.CurrentValue);
			}
			else {
				IRuntimeEventOutPort eventPort = GetPort (OPS.K (65261)) as IRuntimeEventOutPort;
				if (eventPort != null) {
					handled = true;
					eventPort.Trigger();
				}
			}
				
			// False when neither port exists, meaning nothing was forwarded.
			return handled;
		}
	}
}
