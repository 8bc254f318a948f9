using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Beschreibt die Basisklasse aller Implmentierungen zur Erzeugung von Runtime Blöcken anhand eines festgelegten DesignTime-Typs.
    /// </summary>
    public abstract class RuntimeBlockFactory
    {
        /// <summary>
        /// The block type is fixed at construction and never changes, so one factory instance
        /// always produces blocks for exactly one design-time type.
        /// </summary>
        private readonly IBlockType manufacturedType;

        protected RuntimeBlockFactory(IBlockType manufacturedType)
        {
            this.manufacturedType = manufacturedType;
        }

        /// <summary>
        /// Gets the <see cref="IBlockType"/> this factory is responsible for manufacturing.
        /// </summary>
        public IBlockType ManufacturedType
        {
            get { return this.manufacturedType; }
        }

        /// <summary>
        /// Callers pass the owning workflow model and an initialization target; the block id and
        /// parent id identify the new block inside that workflow.
        /// </summary>
        internal abstract RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized initializationTarget,
            Guid blockId,
            object configuration,
            WorkflowScheduleModes scheduleMode,
            Guid parentId);
    }
}
