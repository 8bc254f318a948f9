/*
 * Runtime factory for the modulo block. Its shared Instance is bound to the model ModuloBlock type
 * and creates a new runtime ModuloBlock for each request, passing its arguments through unchanged.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal class ModuloBlockFactory : RuntimeBlockFactory
    {
        public ModuloBlockFactory(IBlockType type)
            : base(type)
        {
        }

        public static ModuloBlockFactory Instance = new ModuloBlockFactory(Model.ModuloBlock.Type);

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
        {
            return new ModuloBlock(
                model, notifyInitialized, cloningToken, registrationModelIdentifier, scheduleModes, id);
        }
    }
}
