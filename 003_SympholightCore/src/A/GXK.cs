/*
 * Factory for a design-time sequence block type. It registers under JXK.E with the Sequence class
 * and one shared hierarchy element, and E builds a UXK that carries this factory's
 * ManufacturedType.
 */
namespace A
{
    using System;

    using Torverex.Content.Model;
    using SympholightCore.Workflow.Model;

    internal class GXK : KRK
    {
        private static readonly HierarchyElement hierarchyElementProperties;

        /// <summary>
        /// Runs once per type, before the first GXK is constructed, so every instance passes the
        /// same HierarchyElement to the base.
        /// </summary>
        static GXK()
        {
            hierarchyElementProperties = new HierarchyElement(
              UPJ.E(19382),
              UPJ.E(20573),
              80,
              6,
              string.Empty,
              UPJ.E(20596),
              true,
              true,
              false);
        }

        public GXK(DesignTimeContent parentContent, IDesignTimeWorkflowModel parentModel)
            : base(JXK.E, Sequence.Class, parentContent, parentModel, hierarchyElementProperties)
        {
        }

        internal override IDesignTimeBlock E(IDesignTimeWorkflowModel workflowModel, string name, double v1, double v2, Guid resources, Guid output, WorkflowScheduleModes attributes, Guid sequenceBlockId)
        {
            return new UXK(workflowModel, this.ManufacturedType, name, v1, v2, resources, output, attributes, sequenceBlockId);
        }
    }
}
