/*
 * Factory for a design-time block type of the SequenceTriggerPoint class, registered under ZXK.E
 * with one shared hierarchy element. E builds an OXK carrying ManufacturedType.
 */
namespace A
{
    using System;

    using Torverex.Content.Model;
    using SympholightCore.Workflow.Model;

    internal class WXK : KRK
    {
        private static readonly HierarchyElement hierarchyElementProperties;

        public WXK(DesignTimeContent parentContent, IDesignTimeWorkflowModel parentModel)
            : base(ZXK.E, SequenceTriggerPoint.Class, parentContent, parentModel, hierarchyElementProperties)
        {
        }

        /// <summary>
        /// Runs once before the first WXK instance, so the base always receives the same
        /// initialised HierarchyElement.
        /// </summary>
        static WXK()
        {
            hierarchyElementProperties = new HierarchyElement(
              UPJ.E(19382),
              UPJ.E(21969),
              80,
              8,
              string.Empty,
              UPJ.E(21996),
              true,
              true,
              false);
        }

        internal override IDesignTimeBlock E(IDesignTimeWorkflowModel workflowModel, string name, double v1, double v2, Guid resources, Guid output, WorkflowScheduleModes attributes, Guid sequenceBlockId)
        {
            return new OXK(workflowModel, this.ManufacturedType, name, v1, v2, resources, output, attributes, sequenceBlockId);
        }
    }
}
