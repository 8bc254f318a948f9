/*
 * Provides one shared factory for InputBlock.Type that creates a new InputRuntimeBlock for each
 * requested id.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Special
{
    ///<summary>
    /// The factory for the input block.
    ///</summary>
    internal sealed class InputBlockFactory :
        RuntimeBlockFactory
    {
        #region singleton

        /// <summary>
        /// Created during type initialization; the field is not readonly, so it can be reassigned.
        /// </summary>
        public static InputBlockFactory Instance = new InputBlockFactory();

        private InputBlockFactory() :
            base(InputBlock.Type)
        {
        }

        #endregion

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized nofityInitialized,
            Guid id,
            object context,
            WorkflowScheduleModes scheduleMode,
            Guid workflowScheduleId)
        {
            // InputRuntimeBlock takes context as its last argument, unlike the factory's parameter
            // order.
            return new InputRuntimeBlock(workflowModel, nofityInitialized, id, scheduleMode, workflowScheduleId, context);
        }
    }
}
