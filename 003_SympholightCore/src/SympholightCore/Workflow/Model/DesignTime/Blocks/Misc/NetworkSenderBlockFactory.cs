/*
 * Supplies the single factory that lists the network sender block under "Workflow" and creates its
 * design-time instances. The static Location field comes before Instance, so it is initialized
 * before the private constructor hands it to the base factory.
 */
using System;
using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DesignTime.Blocks.Misc
{
    internal sealed class NetworkSenderBlockFactory : DesignTimeBlockFactory
    {
        #region Member Variables
        private static readonly HierarchyElement Location = new HierarchyElement("Workflow", Workflow.Blocks.Misc.Model.NetworkSenderBlock.Type.DisplayName, 110, 40, string.Empty, OPS.K(80435), true, true, false);
        public static NetworkSenderBlockFactory Instance = new NetworkSenderBlockFactory();
        #endregion

        #region Constructors
        private NetworkSenderBlockFactory()
            : base(Workflow.Blocks.Misc.Model.NetworkSenderBlock.Type, Location)
        {
        }
        #endregion

        #region Overrides of DesignTimeBlockFactory

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid parentId, Guid moduleId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            // Returns a new sender block at x and y. The sender block's constructor supplies the
            // block type itself.
            return new NetworkSenderBlock(workflowModel, x, y, parentId, moduleId, scheduleMode, id);
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get => false;
        }
        #endregion
    }
}
