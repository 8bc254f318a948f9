using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Base of the runtime math operation blocks
    /// </summary>
    internal abstract partial class MathOperationBlock : Block
    {
        /// <summary>
        /// Common base for the runtime math operation blocks; it only forwards construction to
        /// Block.
        /// </summary>
        protected MathOperationBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            IBlockType type,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }
    }
}
