/*
 * Registers a block factory under a fixed hierarchy entry and key DTM.ru that builds OTM blocks,
 * each handed the command template library manager received at construction.
 */
using System;

using Torverex.Contracts.Internal.RdmCommand;

using SympholightCore.Workflow.Model;

namespace A {
    #pragma warning disable

    internal sealed class ZTM : DesignTimeBlockFactory {
        private readonly IRdmCommandTemplateLibraryManager rdmCommandTemplateLibraryManager;

        /// <summary>
        /// hierarchyElement is declared below, but static fields are initialized before any
        /// instance constructor runs, so the base call receives the built element.
        /// </summary>
        public ZTM(IRdmCommandTemplateLibraryManager templateLibraryManager) : base(DTM.ru, hierarchyElement) {
            this.rdmCommandTemplateLibraryManager = templateLibraryManager;
        }

        private static readonly HierarchyElement hierarchyElement = new HierarchyElement(OPS.K(46563), OPS.K(46339), 95, 0, string.Empty, OPS.K(46570), true, true, false);

        public override bool CreatesInstanceBasedBlocks => false;

        /// <summary>
        /// Ignores blockName. Every block this factory creates shares the one manager instance.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel? workflowModel, string? blockName, double positionX, double positionY, Guid blockId, Guid groupId, WorkflowScheduleModes scheduleMode, Guid scheduleId)
        {
            return new OTM(workflowModel, positionX, positionY, blockId, groupId, scheduleMode, scheduleId, this.rdmCommandTemplateLibraryManager);
        }
    }

    #pragma warning restore
}
