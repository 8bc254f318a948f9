/*
 * Singleton factory for DuplicatorDescriptor.Descriptor. Each CreateRuntimeBlock call returns a
 * new DuplicatorRuntimeBlock from the given arguments, and the private constructor keeps Instance
 * the only factory.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Source
{
    internal sealed class DuplicatorRuntimeBlockFactory : RuntimeBlockFactory
    {
        public static DuplicatorRuntimeBlockFactory Instance = new DuplicatorRuntimeBlockFactory();

        private DuplicatorRuntimeBlockFactory() : base(DuplicatorDescriptor.Descriptor)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            return new DuplicatorRuntimeBlock(owner, creator, id, lastModificationToken, scheduleMode, runtimeId);
        }
    }
}
