/*
 * Singleton factory for MultiplyDescriptor.Descriptor. Each CreateRuntimeBlock call returns a new
 * MultiplyRuntimeBlock from the given arguments, and the private constructor keeps Instance the
 * only factory.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Math
{
    internal sealed class MultiplyRuntimeBlockFactory : RuntimeBlockFactory
    {
        private MultiplyRuntimeBlockFactory() : base(MultiplyDescriptor.Descriptor)
        {
        }

        public static MultiplyRuntimeBlockFactory Instance = new MultiplyRuntimeBlockFactory();

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            return new MultiplyRuntimeBlock(owner, creator, id, lastModificationToken, scheduleMode, runtimeId);
        }
    }
}
