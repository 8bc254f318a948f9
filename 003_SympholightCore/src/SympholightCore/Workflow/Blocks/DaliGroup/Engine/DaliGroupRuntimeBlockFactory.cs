/*
 * Builds the runtime DALI group block for one workflow block instance. It looks up the design-time
 * block by the creating instance id and converts that block's stored target id string into a Guid.
 * It then passes the Guid, the scheduling arguments and the shared external DALI manager into a
 * new DaliGroupRuntimeBlock.
 */
using SympholightCore.Workflow.Blocks.Dali.Engine;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.DaliSL;
using System;
using SympholightCore.Workflow.Blocks.Dali.Model;

namespace SympholightCore.Workflow.Blocks.DaliGroup.Engine
{
    internal sealed class DaliGroupRuntimeBlockFactory : RuntimeBlockFactory
    {
        #region Private members

        private readonly IDesignTimeWorkflowModel m_designTimeWorkflowModel;
        private readonly ExternalDaliManager m_externalDaliManager;

        #endregion


        #region Constructor(s)

        /// <summary>
        /// Both dependencies are required. A null for either one throws ArgumentException before
        /// any field is set, so a constructed factory always holds both.
        /// </summary>
        public DaliGroupRuntimeBlockFactory( IDesignTimeWorkflowModel aDesignTimeWorkflowModel, ExternalDaliManager externalDaliManager )
            : base( DaliGroupBlock.Type )
        {
            if ( aDesignTimeWorkflowModel == null ) throw new ArgumentException( "aDesignTimeWorkflowModel" );
            if ( externalDaliManager == null ) throw new ArgumentException( "aExternalDaliManager" );

            m_designTimeWorkflowModel = aDesignTimeWorkflowModel;
            m_externalDaliManager = externalDaliManager;
        }

        #endregion


        #region Overrides of RuntimeBlockFactory

        internal override RuntimeBlock CreateRuntimeBlock( RuntimeWorkflowModel aSchedule,
                                                            INotifyInitialized aNotifyScheduleParentInitialized,
                                                            Guid creatingBlockInstanceRef, object aState,
                                                            WorkflowScheduleModes aMode, Guid originalBlockInstanceRef )
        {
            DaliGroupRuntimeBlock daliGroupRuntimeBlock = null;

            // The cast yields null when the id is unknown or belongs to a block of another kind,
            // and then no runtime block is built.
            var dmb = m_designTimeWorkflowModel.FindBlockByBlockId( creatingBlockInstanceRef ) as DaliGroupDesignTimeBlock;
            if ( dmb != null )
            {
                // A null or empty TargetId means no target and maps to Guid.Empty. Any other text
                // must be a valid Guid string, or the Guid constructor throws FormatException.
                var targetId = string.IsNullOrEmpty( dmb.TargetId ) ? Guid.Empty : new Guid( dmb.TargetId );

                daliGroupRuntimeBlock = new DaliGroupRuntimeBlock( aSchedule, aNotifyScheduleParentInitialized, m_externalDaliManager,
                                                    creatingBlockInstanceRef, aState, aMode, originalBlockInstanceRef, targetId );
            }

            // Callers receive null when the design-time block was not found or was not a
            // DaliGroupDesignTimeBlock.
            return daliGroupRuntimeBlock;
        }

        #endregion
    }
}
