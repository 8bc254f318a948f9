/*
 * Runtime factory for the divide block. Its shared Instance is bound to the model's DivideBlock
 * type and creates a new runtime DivideBlock for each request.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Math.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    internal class DivideBlockFactory : RuntimeBlockFactory
    {
        #region Construction

        /// <summary>
        /// The caller supplies the block type, and Instance passes the model DivideBlock type.
        /// </summary>
        public DivideBlockFactory(IBlockType type)
            : base(type)
        {
        }

        #endregion Construction

        #region Public Properties

        public static DivideBlockFactory Instance = new DivideBlockFactory(Model.DivideBlock.Type);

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
            // The arguments reach the DivideBlock constructor unchanged.
            return new DivideBlock(
                model, notifyInitialized, cloningToken, registrationModelIdentifier, scheduleModes, id);
        }

        #endregion Methods
    }
}
