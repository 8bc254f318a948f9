/*
 * Factory for a design-time sequence block type. It registers under NMK.E with the Sequence class
 * and one shared hierarchy element, and E builds a BMK that carries this factory's
 * ManufacturedType.
 */
namespace A
{
    using System;

    using Torverex.Content.Model;
    using SympholightCore.Workflow.Model;

    internal sealed class EXK : KRK
    {
        private static readonly HierarchyElement hierarchyElementProperties;

        /// <summary>
        /// Runs once per type, before the first EXK is constructed, so every instance hands the
        /// same HierarchyElement object to the base.
        /// </summary>
        static EXK()
        {
            hierarchyElementProperties = new HierarchyElement(
              UPJ.E(19382),
              UPJ.E(19351),
              80,
              4,
              string.Empty,
              UPJ.E(19399),
              true,
              true,
              false);
        }

        public EXK(DesignTimeContent parentContent, IDesignTimeWorkflowModel parentModel)
            : base(NMK.E, Sequence.Class, parentContent, parentModel, hierarchyElementProperties)
        {
        }

        internal override IDesignTimeBlock E(IDesignTimeWorkflowModel workflowModel, string name, double v1, double v2, Guid resources, Guid output, WorkflowScheduleModes attributes, Guid sequenceBlockId)
        {
            return new BMK(workflowModel, this.ManufacturedType, name, v1, v2, resources, output, attributes, sequenceBlockId);
        }
    }
}
