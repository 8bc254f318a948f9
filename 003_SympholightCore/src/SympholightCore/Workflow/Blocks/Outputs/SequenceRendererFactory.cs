/*
 * Builds the runtime SequenceRenderer for a sequence renderer block. The factory holds the runtime
 * content and the design-time model. For each requested id it looks up the design-time block and
 * passes that block's TargetId string as the renderer's position to seek on start.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Outputs
{
    internal sealed class SequenceRendererFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;
        private readonly IDesignTimeWorkflowModel _settingsModel;

        public SequenceRendererFactory(RuntimeContent content, IDesignTimeWorkflowModel settingsModel)
            : base(SequenceRendererType.Type)
        {
            _content = content;
            _settingsModel = settingsModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notificationCallback, System.Guid id,
            object targetId, WorkflowScheduleModes scheduleMode, System.Guid targetCollectionId)
        {
            SequenceRenderer renderer = null;
            IDesignTimeBlock block = _settingsModel.FindBlockByBlockId(id);
            // If the id is not in the design-time model, no renderer is built and the caller gets
            // null.
            if (block != null)
            {
                renderer = new SequenceRenderer(model, notificationCallback, _content, id, targetId, scheduleMode, targetCollectionId, block.TargetId);
            }
            return renderer;
        }
    }
}
