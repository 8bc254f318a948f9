using System;
using SympholightCore.Workflow.Model;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This class represents the glass touch block interface host.
    /// </summary>
    internal sealed class GlassTouchBlockHost : WYS
    {
        #region Constants and Fields

        /// <summary>
        /// Holds the current <see cref="SympholightCore.Workflow.Model.HierarchyElement"/> for this host.
        /// </summary>
        private static readonly HierarchyElement HostHierarchyElement =
            new HierarchyElement(
                OPS.K(122427), 
                OPS.K(122436), 
                90, 
                3,
                string.Empty, 
                OPS.K(122465),
                true,
                true,
                false);

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GlassTouchBlockHost"/> class.
        /// </summary>
        public GlassTouchBlockHost(
            Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager pDeviceManager,
            SAM pSynchronizer,
            System.Collections.Generic.IEnumerable<Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType> pFunctions,
            IDesignTimeWorkflowModel pDesignTimeWorkflowModel,
            Torverex.Contracts.Internal.Threading.ISynchronizationTarget pSynchronizationTarget)
            : base(
                     GlassTouchBlockMapping.BlockTypeInstance, 
                     pDeviceManager, 
                     pSynchronizer, 
                     pFunctions,
                     pDesignTimeWorkflowModel, 
                     pSynchronizationTarget, 
                     HostHierarchyElement)
        {
        }


        #endregion

        #region Methods

        /// <summary>
        /// Creates an instance of <see cref="GlassTouchDesignTimeBlock"/>.
        /// </summary>
        /// <param name="designTimeWorkflowModel"></param>
        /// <param name="targetId"></param>
        /// <param name="locationX"></param>
        /// <param name="locationY"></param>
        /// <param name="blockId"></param>
        /// <param name="conditionalExecutionId"></param>
        /// <param name="scheduleMode"></param>
        /// <param name="scheduleModifierBlockId"></param>
        /// <returns></returns>
        protected override IDesignTimeBlock D(
            IDesignTimeWorkflowModel designTimeWorkflowModel,
            string targetId, 
            double locationX,
            double locationY, 
            Guid blockId,
            Guid conditionalExecutionId, 
            WorkflowScheduleModes scheduleMode, 
            Guid scheduleModifierBlockId)
        {
            // The device name is looked up from the target id when the block is created.
            return
                new GlassTouchDesignTimeBlock(
                    designTimeWorkflowModel,
                    targetId,
                    N(targetId), 
                    locationX,
                    locationY,
                    blockId,
                    conditionalExecutionId,
                    scheduleMode,
                    scheduleModifierBlockId);
        }

        #endregion
    }
}
