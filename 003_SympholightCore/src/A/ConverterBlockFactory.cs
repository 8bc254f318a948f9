using System;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Misc.Model;

namespace A
{
    /// <summary>
    /// A GUI block factory for instance based blocks at design-time.
    /// </summary>
    sealed class ConverterBlockFactory : DesignTimeBlockFactory
    {
        #region Constructors
        /// <summary>
        /// Private constructor used by the singleton instance.
        /// </summary>
		private ConverterBlockFactory()
			:base(ConverterBlock.Type,
			      s_hierarchyElement)
		{
			
		}
        #endregion Constructors

        #region Gui Factories
		/// <summary>
		/// This entry places the block in the editor palette. The flags let it be handled both at
		/// design time and at run time, and it is not marked obsolete.
		/// </summary>
		private static readonly HierarchyElement s_hierarchyElement =
			new HierarchyElement(OPS.K(58658), // Name
			                     "Type",
			                     30, // Icon Type Id
			                     12, // Icon Id
			                     string.Empty,
			                     OPS.K(63016),
			                     true, // Can be handled at design-time
			                     true, // Can be handled at run-time
			                     false); // not obsolete
        #endregion Gui Factories

        #region Instance
        /// <summary>
        /// Singleton instance of the design-time block factory.
        /// </summary>
		public static ConverterBlockFactory Instance = new ConverterBlockFactory();
        #endregion Instance

        #region Design Time Model
        /// <summary>
        /// Hard-coded to false.
        /// </summary>
        public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				// This always returns false, whatever the block's state.
				return false;
			}
		}

		/// <summary>
		/// Create the design-time converter block.
		/// </summary>
		internal override SympholightCore.Workflow.Model.IDesignTimeBlock CreateBlockCore(
			SympholightCore.Workflow.Model.IDesignTimeWorkflowModel owner,
			string name,
			double posX,
			double posY,
			System.Guid tabView,
			System.Guid blockId,
			SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode,
			System.Guid scheduleInstance)
		{
			// Each call builds a new block that starts as String -> String. The name argument is
			// not passed on.
			ConverterDesignTimeBlock c = new ConverterDesignTimeBlock(owner, posX, posY, tabView, blockId, scheduleMode, scheduleInstance);
			return c;
		}
		#endregion Design Time Model
    }
}
