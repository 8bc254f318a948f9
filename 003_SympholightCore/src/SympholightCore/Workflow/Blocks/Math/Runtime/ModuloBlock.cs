/*
 * Runtime modulo block. Its constructor binds the MathOperationBlock base to the model ModuloBlock
 * type, so it re-evaluates whenever a property changes.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal partial class ModuloBlock : MathOperationBlock
    {
        public ModuloBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, Model.ModuloBlock.Type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }
    }
}
