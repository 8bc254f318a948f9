/*
 * Makes design-time mutex group blocks for the workflow designer. A static HierarchyElement
 * describes the block's place and text in the misc category and is passed to the base factory.
 * CreateBlockCore builds a MutexGroupDesignTimeBlock at the given position. Its type is passed as
 * the mutex group type identifier constant, not as ManufacturedType.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightDotNet.Workflow
{
    internal sealed class EnumMutexGroup : DesignTimeBlockFactory
    {
        /// <summary>
        /// Shared by every instance and set once in the static constructor.
        /// </summary>
        private static readonly HierarchyElement Feature;

        /// <summary>
        /// Feature is already assigned when this constructor runs, because the static constructor
        /// runs before the first instance is created.
        /// </summary>
        public EnumMutexGroup(DesignTimeContent content, IDesignTimeWorkflowModel workflowModel) : base(
            Names.MutexGroupTypeIdentifier,
            MutexGroup.Class,
            content,
            workflowModel,
            Feature)
        {
        }


        static EnumMutexGroup()
        {
            Feature = new HierarchyElement(Names.MiscBlocksCategoryIdentifier, Names.MutexGroupClassDisplayName, 80, 10,string.Empty , Names.MutexGroupClassDescription, true, true, false);
        }

        /// <summary>
        /// Always true for this factory, telling the base that its blocks are instance based.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
        {
            get
            {
                return true;
            }
        }

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel workflowModel,
                                                                 string displayName,
                                                                 double x,
                                                                 double y,
                                                                 Guid blockId,
                                                                 Guid endpointId,
                                                                 WorkflowScheduleModes scheduleMode,
                                                                 Guid targetId)
        {
            // The type identifier is passed as the Names constant directly, unlike the other
            // design-time factories, which pass ManufacturedType.
            return new MutexGroupDesignTimeBlock(workflowModel,
                                                 Names.MutexGroupTypeIdentifier,
                                                 displayName,
                                                 x,
                                                 y,
                                                 blockId,
                                                 endpointId,
                                                 scheduleMode,
                                                 targetId);
        }
    }
}
