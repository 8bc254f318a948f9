using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.Services
{
    /// <summary>
    /// Runtime block that keeps its last result on an output port, where connected blocks take it.
    /// </summary>
    internal abstract class PersistentBlockBase : RuntimeBlock
    {
        protected PersistentBlockBase(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitialized,
            IBlockType manufacturedType, Guid id, object positionData, WorkflowScheduleModes scheduleMode, Guid parentInstance)
            : base(runtimeWorkflowModel, notifyInitialized, manufacturedType, id, positionData, scheduleMode, parentInstance)
        {
        }

        /// <summary>
        /// Sets the value of the output port of the descriptor.
        /// </summary>
        protected void SetPropertyValue(ObjectPortDescriptor descriptor, object value)
        {
            GetPort<object, object>(descriptor)?.SetValueFromOwner(this, value);
        }
    }
}
