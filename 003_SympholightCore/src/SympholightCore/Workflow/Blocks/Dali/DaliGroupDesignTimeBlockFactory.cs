/*
 * Design-time factory for SOS.DaliTargetGroupBlockType, registered under a fixed hierarchy entry.
 * For each block placed in a workflow, it builds a VOS design-time block. That block gets the
 * position, ids and schedule mode of the placement, together with the layout model, external DALI
 * manager and SAM controller held by the factory.
 */
using Torverex.Devices.Arrangement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliGroupDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        /// <summary>
        /// Hierarchy entry shared by all factory instances and created once for the type.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            DaliResources.HierarchyName,
            DaliResources.Bcg,
            90,
            30,
            string.Empty,
            DaliResources.add190,
            hasTargetProperty: true,
            showDesignTimeMinimumSizeHint: true,
            errorTolerant: false);

        private readonly LayoutModel _layoutModel;
        private readonly ExternalDaliManager _externalDaliManager;
        private readonly SAM _subEngineController;

        public DaliGroupDesignTimeBlockFactory(LayoutModel layoutModel, ExternalDaliManager externalDaliManager, SAM subEngineController)
          : base(SOS.DaliTargetGroupBlockType, Hierarchy)
        {
            // The layout model and the DALI manager are required. subEngineController is stored
            // even when it is null.
            if (layoutModel == null)
            {
                throw new ArgumentNullException(DaliResources.ExceptionParameterMustBeSpecified);
            }
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException(DaliResources.ExceptionParameterMustBeSpecified);
            }

            _layoutModel = layoutModel;
            _externalDaliManager = externalDaliManager;
            _subEngineController = subEngineController;
        }

        public override bool CreatesInstanceBasedBlocks => false;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel designTimeWorkflowModel, string blockName, double x, double y, Guid blockId, Guid mastertBlockId, WorkflowScheduleModes scheduleMode, Guid propertyScopeId)
        {
            return new VOS(designTimeWorkflowModel, x, y, blockId, mastertBlockId, scheduleMode, propertyScopeId, _layoutModel,
              _externalDaliManager, _subEngineController);
        }
    }
}
