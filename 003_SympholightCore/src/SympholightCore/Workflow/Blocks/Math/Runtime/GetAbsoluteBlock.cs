/*
 * Runtime absolute-value block. Its constructor binds the MathOperationBlock base to the model
 * GetAbsoluteBlock type, and through that base the block re-evaluates whenever a property changes.
 */
using System;
using Torverex.Contracts;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Runtime of the absolute value block
    /// </summary>
    internal partial class GetAbsoluteBlock : MathOperationBlock
    {
        public GetAbsoluteBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, Model.GetAbsoluteBlock.Type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }
    }
}
