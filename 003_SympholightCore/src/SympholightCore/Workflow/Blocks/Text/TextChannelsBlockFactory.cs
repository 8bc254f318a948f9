/*
 * Single shared factory that places text channels blocks in the block hierarchy and creates them
 * without a target.
 */
using System;
using A;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Text
{
    internal sealed class TextChannelsBlockFactory : DesignTimeBlockFactory
    {
        private TextChannelsBlockFactory()
            : base(TextChannelsType.Type, _hierarchyElement)
        {
        }

        /// <summary>
        /// Declared above Instance because static field initializers run in textual order. Moving
        /// Instance first would pass a null hierarchy element to the base constructor.
        /// </summary>
        private static readonly HierarchyElement _hierarchyElement = new HierarchyElement(StringTable.Get(19583), TextChannelsType.Type.DisplayName, 80, 10, string.Empty, StringTable.Get(21769), true, true, false);

        public static TextChannelsBlockFactory Instance = new TextChannelsBlockFactory();

        public override bool CreatesInstanceBasedBlocks
        {
            get { return false; }
        }

        /// <summary>
        /// targetId is not used, since the block has no target.
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetId, double x, double y, Guid id, Guid lineId, WorkflowScheduleModes scheduleMode, Guid collectionId)
        {
            return new TextChannelsBlock(model, x, y, id, lineId, scheduleMode, collectionId);
        }
    }
}
