/*
 * Singleton factory that makes send-mail design-time blocks. The private constructor registers the
 * send-mail block type under a fixed hierarchy element. CreateBlockCore ignores the name argument,
 * and the factory reports that it does not create instance-based blocks.
 */
using System;

using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class SendMailDesignTimeBlockFactory : DesignTimeBlockFactory
	{
		private static readonly HierarchyElement HierarchyElement = new HierarchyElement(OPS.K(71954), OPS.K(88266), 110, 2, string.Empty, OPS.K(88298), true, true, false);

		public static SendMailDesignTimeBlockFactory Instance = new SendMailDesignTimeBlockFactory();

		private SendMailDesignTimeBlockFactory() : base(SendMailBlockDescriptors.Type, SendMailDesignTimeBlockFactory.HierarchyElement)
		{
		}

		public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				return false;
			}
		}

		internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
		{
			return new SendMailDesignTimeBlock(workflowModel, x, y, tabView, blockId, scheduleMode, scheduleInstance);
		}
	}
}
