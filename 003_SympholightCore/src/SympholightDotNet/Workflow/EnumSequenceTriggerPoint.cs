/*
 * Makes design-time sequence trigger point blocks. A static HierarchyElement places them in the
 * misc category with their display name and description. CreateBlockCore builds a
 * SequenceTriggerPointDefinitionDesignTimeBlock of the manufactured type at the given position and
 * IDs.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    internal class EnumSequenceTriggerPoint : DesignTimeBlockFactory
    {
        /// <summary>
        /// Set once by the static constructor, which runs before any instance constructor passes it
        /// to the base.
        /// </summary>
        private static readonly HierarchyElement Feature;

        public EnumSequenceTriggerPoint(DesignTimeContent content, IDesignTimeWorkflowModel workflowModel) : base(Names.SequenceTriggerPointTypeIdentifier, Torverex.Content.Model.SequenceTriggerPoint.Class, content, workflowModel, Feature)
        {
        }


        static EnumSequenceTriggerPoint()
        {
            Feature = new HierarchyElement(Names.MiscBlocksCategoryIdentifier, Names.SequenceTriggerPointBlockDisplayName
                , 80, 8, string.Empty, Names.SequenceTriggerPointBlockDescription, true, true, false);
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel, string displayName
            , double x, double y, Guid blockId, Guid endpointId, WorkflowScheduleModes scheduleMode, Guid targetId)
        {
            // Every argument is passed through unchanged, apart from the manufactured type taken
            // from the base.
            return new SequenceTriggerPointDefinitionDesignTimeBlock(workflowModel, ManufacturedType, displayName, x, y, blockId, endpointId, scheduleMode, targetId);
        }
    }
}
