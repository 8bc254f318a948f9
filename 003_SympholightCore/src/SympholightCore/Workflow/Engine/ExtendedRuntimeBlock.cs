using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// A runtime block of a fixed block type that keeps work of its own going (a worker thread, a
    /// controller timer) and can be told to stop it before it is destroyed.
    /// </summary>
    abstract class ExtendedRuntimeBlock : RuntimeBlock
    {
        protected ExtendedRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, IBlockType type, Guid blockId,
            object blockDescriptor, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId, string targetId = null)
            : base(owner, notifier, type, blockId, blockDescriptor, scheduleMode, scheduleBlockId, targetId)
        {
        }

        /// <summary>
        /// Ends the block's own work; the block does nothing more afterwards.
        /// </summary>
        internal virtual void Stop()
        {
        }

        /// <summary>
        /// The current value of one of the block's data ports.
        /// </summary>
        protected TRuntimeValueType ReadValue<TDesignTimeValueType, TRuntimeValueType>(SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor<TDesignTimeValueType, TRuntimeValueType> port)
        {
            return GetPort<TDesignTimeValueType, TRuntimeValueType>(port).CurrentValue;
        }
    }
}
