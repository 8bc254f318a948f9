/*
 * Runtime factory for the power block. Its shared Instance is bound to the model PowerBlock type
 * and creates a new runtime PowerBlock for each request, passing its arguments through unchanged.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal class PowerBlockFactory : RuntimeBlockFactory
    {
        public PowerBlockFactory(IBlockType type)
            : base(type)
        {
        }

        public static PowerBlockFactory Instance = new PowerBlockFactory(Model.PowerBlock.Type);

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
        {
            return new PowerBlock(
                model, notifyInitialized, cloningToken, registrationModelIdentifier, scheduleModes, id);
        }
    }
}
