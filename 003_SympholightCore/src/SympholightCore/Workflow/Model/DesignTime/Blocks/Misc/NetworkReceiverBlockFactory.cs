/*
 * Supplies the single factory that places the network receiver block in the "Workflow" hierarchy
 * and creates its design-time instances through CreateBlockCore. Location is declared before
 * Instance, so it is already initialized when the private constructor passes it to the base.
 */
using System;
using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DesignTime.Blocks.Misc
{
    internal sealed class NetworkReceiverBlockFactory : DesignTimeBlockFactory
    {
        #region Member Variables
        private static readonly HierarchyElement Location = new HierarchyElement("Workflow", Workflow.Blocks.Misc.Model.NetworkReceiverBlock.Type.DisplayName, 110, 41, string.Empty, OPS.K(79667), true, true, false);
        public static NetworkReceiverBlockFactory Instance = new NetworkReceiverBlockFactory();

        #endregion

        #region Constructors
        private NetworkReceiverBlockFactory()
            : base(Workflow.Blocks.Misc.Model.NetworkReceiverBlock.Type, Location)
        {
        }
        #endregion

        #region Overrides of DesignTimeBlockFactory

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string name, double x, double y, Guid parentId, Guid moduleId, WorkflowScheduleModes scheduleMode, Guid id)
        {
            // Builds a receiver block at the given position. The block type comes from the
            // receiver's own constructor rather than from this factory.
            return new NetworkReceiverBlock(workflowModel, x, y, parentId, moduleId, scheduleMode, id);
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get => false;
        }
        #endregion
    }
}
