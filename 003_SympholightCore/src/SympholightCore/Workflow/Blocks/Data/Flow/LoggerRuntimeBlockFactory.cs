using SympholightCore.SharedBlocks.Misc.Model;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Flow
{
    internal sealed class LoggerRuntimeBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Shared singleton instance that creates Logger blocks.
        /// </summary>
        public static LoggerRuntimeBlockFactory Instance = new LoggerRuntimeBlockFactory();

        private LoggerRuntimeBlockFactory() : base(DataTypeAnyBlockType.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid id, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)
        {
            return new LoggerRuntimeBlock(owner, creator, id, lastModificationToken, scheduleMode, runtimeId);
        }
    }
}
