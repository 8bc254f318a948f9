/*
 * Runtime factory for the absolute-value block. Its shared Instance is bound to the model
 * GetAbsoluteBlock type and creates a new runtime GetAbsoluteBlock for each request.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Math.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal class GetAbsoluteBlockFactory : RuntimeBlockFactory
    {
        #region Construction

        public GetAbsoluteBlockFactory(IBlockType type)
            : base(type)
        {
        }

        #endregion Construction

        #region Public Properties

        /// <summary>
        /// Single shared factory, created with the model GetAbsoluteBlock type that its blocks
        /// report.
        /// </summary>
        public static GetAbsoluteBlockFactory Instance = new GetAbsoluteBlockFactory(Model.GetAbsoluteBlock.Type);

        #endregion Public Properties

        #region Methods

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
        {
            // The arguments reach the GetAbsoluteBlock constructor unchanged.
            return new GetAbsoluteBlock(
                model, notifyInitialized, cloningToken, registrationModelIdentifier, scheduleModes, id);
        }

        #endregion Methods
    }
}
