// Stand-in: stands in for A.GYB (the design-time factory of the DALI group block) while its real file
// (src/A/A.5.cs) is out of the build: GYB's factory base (CHB) exists nowhere in the tree, and the other classes of A.5.cs miss their bases too.
// This factory makes the block's design-time block (DaliGroupDesignTimeBlock, whose target is the
// DALI group) as GYB does, so the block's runtime factory finds it; it has no toolbox entry, and the
// layout name GYB folds into the target's display name is left out.
using System;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace A
{
    internal sealed class GYB : DesignTimeBlockFactory
    {
        private readonly ISystemModel configuration;
        private readonly ExternalDaliManager externalDaliManager;
        private readonly WorkflowModelReferenceObserver targetTypes;

        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the layout and the
        /// workflow are not used.
        /// </summary>
        public GYB(LayoutModel layout, ISystemModel configuration, ExternalDaliManager externalDaliManager, IDesignTimeWorkflowModel optionalWorkflow, WorkflowModelReferenceObserver targetTypes)
            : base(DaliGroupBlock.Type, null)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.externalDaliManager = externalDaliManager ?? throw new ArgumentNullException(nameof(externalDaliManager));
            this.targetTypes = targetTypes;
        }

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeModel, string name, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
        {
            return new DaliGroupDesignTimeBlock(designTimeModel, ManufacturedType, name, x, y, blockId, tabView, targetTypes, configuration, externalDaliManager, scheduleMode, scheduleInstance);
        }
    }
}
