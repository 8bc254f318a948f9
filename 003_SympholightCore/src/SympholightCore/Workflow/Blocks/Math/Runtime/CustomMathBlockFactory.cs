/*
 * Runtime factory for the custom expression block. A single shared instance, bound to the block
 * type, builds a new runtime CustomMathBlock for each request and passes its arguments straight
 * through.
 */
using System;
using Torverex.Contracts;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Blocks.Math.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal sealed class CustomMathBlockFactory : RuntimeBlockFactory
    {
        private CustomMathBlockFactory()
            : base(CustomMathBlockDescriptor.Type)
        {
        }

        public static CustomMathBlockFactory Instance = new CustomMathBlockFactory();

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel scheduler,
            INotifyInitialized notifyInitialized,
            Guid cloneToken, 
            object registrationIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid workerId)
        {
            // The scheduler argument is handed to the block as its runtime workflow model.
            return new CustomMathBlock(scheduler, notifyInitialized, cloneToken, registrationIdentifier, scheduleModes, workerId);
        }
    }
}
