/*
 * Singleton factory for NotDescriptor.Descriptor. CreateRuntimeBlock returns a new NotRuntimeBlock
 * built from its arguments as given, and the private constructor keeps Instance the only factory.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Logic
{
    internal sealed class NotRuntimeBlockFactory : RuntimeBlockFactory
    {
        private NotRuntimeBlockFactory() : base(NotDescriptor.Descriptor)
        {
        }

        public static NotRuntimeBlockFactory Instance = new NotRuntimeBlockFactory();

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            return new NotRuntimeBlock(owner, creator, id, lastModificationToken, scheduleMode, runtimeId);
        }
    }
}
