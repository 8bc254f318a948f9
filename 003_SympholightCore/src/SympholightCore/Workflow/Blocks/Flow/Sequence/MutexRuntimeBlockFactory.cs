/*
 * Builds MutexRuntimeBlocks, which need the shared RuntimeContent and the TargetId of their
 * design-time block. Unlike the singleton factories, it is constructed with the content and with
 * the design-time model it searches.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Flow.Sequence
{
    internal sealed class MutexRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly RuntimeContent _content;

        private readonly IDesignTimeWorkflowModel _designTimeCircuit;

        public MutexRuntimeBlockFactory(RuntimeContent content, IDesignTimeWorkflowModel designTimeCircuit)
            : base(MutexGroupDescriptor.Descriptor)
        {
            _content = content;
            _designTimeCircuit = designTimeCircuit;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            MutexRuntimeBlock playableRuntimeBlock = null;
            // Looks up the design-time block by the same id. If none exists, no runtime block is
            // made and null is returned.
            IDesignTimeBlock designTimeBlock = _designTimeCircuit.FindBlockByBlockId(id);
            if (designTimeBlock != null)
            {
                playableRuntimeBlock = new MutexRuntimeBlock(owner, creator, _content, id, lastModificationToken, scheduleMode, runtimeId, designTimeBlock.TargetId);
            }

            return playableRuntimeBlock;
        }
    }
}
