/*
 * Public factory registered for MqttSenderBlock.Type that creates one MqttSenderRuntimeBlock per
 * block instance, passing its arguments through unchanged.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Engine {
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model;
	using System;

	public class MqttSenderRuntimeBlockFactory : RuntimeBlockFactory {
		public MqttSenderRuntimeBlockFactory() : base(MqttSenderBlock.Type) {
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) {
			return new MqttSenderRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
		}
	}
}
