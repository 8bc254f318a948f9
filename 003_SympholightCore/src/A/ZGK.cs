/*
 * Factory for design-time mutex-group blocks, registered under DGK.E with the MutexGroup class and
 * one shared hierarchy element. It reports that it creates instance-based blocks, and E builds FGK
 * blocks.
 */
namespace A
{
    using System;

    using Torverex.Content.Model;

    using SympholightCore.Workflow.Model;

    internal sealed class ZGK : KRK
    {
        private static readonly HierarchyElement hierarchyElementProperties;

        /// <summary>
        /// Runs once per type, before any ZGK is constructed, so each instance passes the same
        /// HierarchyElement to the base.
        /// </summary>
        static ZGK()
        {
            hierarchyElementProperties = new HierarchyElement(
              UPJ.E(19382),
              UPJ.E(19172),
              80,
              10,
              string.Empty,
              UPJ.E(75604),
              true,
              true,
              false);
        }

        public ZGK(DesignTimeContent parentContent, IDesignTimeWorkflowModel parentModel)
            : base(DGK.E, MutexGroup.Class, parentContent, parentModel, hierarchyElementProperties)
        {
        }

        /// <summary>
        /// Always true here, unlike the sequence factories, which do not override it.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return true;
            }
        }

        internal override IDesignTimeBlock E(IDesignTimeWorkflowModel workflowModel, string name, double v1, double v2, Guid resources, Guid output, WorkflowScheduleModes attributes, Guid sequenceBlockId)
        {
            // Passes DGK.E directly rather than ManufacturedType; since the base constructor also
            // receives DGK.E, both name the same block type unless the base maps it differently.
            return new FGK(workflowModel, DGK.E, name, v1, v2, resources, output, attributes, sequenceBlockId);
        }
    }
}
