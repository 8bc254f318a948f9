using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Base of the runtime math blocks: a runtime block that is evaluated again whenever one of its
    /// properties changes.
    /// </summary>
    internal abstract class Block : RuntimeBlock
    {
        protected Block(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, IBlockType type, Guid cloningToken,
            object registrationModelIdentifier, WorkflowScheduleModes scheduleModes, Guid id)
            : base(model, notifyInitialized, type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }

        /// <summary>
        /// Schedules the block to run with the changed property's value.
        /// </summary>
        protected void Evaluate(RuntimeBlockProperty property)
        {
            Owner.ScheduleBlock(this);
        }
    }
}
