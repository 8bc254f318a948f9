/*
 * Singleton factory tied to SmtpDescriptor.Descriptor. Each CreateRuntimeBlock call builds a new
 * SmtpRuntimeBlock from the arguments exactly as given; the private constructor keeps Instance the
 * only factory.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Communication
{
    internal sealed class SmtpRuntimeBlockFactory : RuntimeBlockFactory
    {
        private SmtpRuntimeBlockFactory() : base(SmtpDescriptor.Descriptor)
        {
        }

        public static SmtpRuntimeBlockFactory Instance = new SmtpRuntimeBlockFactory();

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            return new SmtpRuntimeBlock(owner, creator, id, lastModificationToken, scheduleMode, runtimeId);
        }
    }
}
