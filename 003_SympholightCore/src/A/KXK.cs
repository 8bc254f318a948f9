/*
 * Factory for a design-time sequence block type. It registers under MXK.E with the Sequence class
 * and one shared hierarchy element, and E builds an XXK carrying ManufacturedType.
 */
namespace A
{
    using System;

    using Torverex.Content.Model;

    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    internal sealed class KXK : KRK
    {
        private static readonly HierarchyElement hierarchyElementProperties;

        public KXK(DesignTimeContent parentContent, IDesignTimeWorkflowModel parentModel)
            : base(MXK.E, Sequence.Class, parentContent, parentModel, hierarchyElementProperties)
        {
        }

        /// <summary>
        /// Although it is declared after the instance constructor, this static constructor runs
        /// first, so hierarchyElementProperties is already set when the base constructor receives
        /// it.
        /// </summary>
        static KXK()
        {
            hierarchyElementProperties = new HierarchyElement(
              UPJ.E(19382),
              UPJ.E(19920),
              80,
              2,
              string.Empty,
              UPJ.E(19953),
              true,
              true,
              false);
        }

        internal override IDesignTimeBlock E(IDesignTimeWorkflowModel workflowModel, string name, double v1, double v2, Guid resources, Guid output, WorkflowScheduleModes attributes, Guid sequenceBlockId)
        {
            return new XXK(workflowModel, this.ManufacturedType, name, v1, v2, resources, output, attributes, sequenceBlockId);
        }
    }
}
