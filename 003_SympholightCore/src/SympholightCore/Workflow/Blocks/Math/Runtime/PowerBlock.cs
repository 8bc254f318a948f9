/*
 * Runtime power block. Its constructor binds the MathOperationBlock base to the model PowerBlock
 * type, so it re-evaluates whenever a property changes.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal partial class PowerBlock : MathOperationBlock
    {
        public PowerBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, Model.PowerBlock.Type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }
    }
}
