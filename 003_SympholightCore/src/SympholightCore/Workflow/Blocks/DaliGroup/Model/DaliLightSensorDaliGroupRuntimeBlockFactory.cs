/*
 * Creates DaliLightSensorDaliGroupRuntimeBlock instances for the light sensor block definition. It
 * finds the matching design-time light sensor block by the creating instance id and converts that
 * block's target id string to a Guid. It then passes the Guid, together with the system model,
 * devices manager and external DALI manager given at construction, into the new block.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.DaliGroup.Engine;

namespace SympholightCore.Workflow.Blocks.DaliGroup.Model
{
    internal sealed class DaliLightSensorDaliGroupRuntimeBlockFactory : RuntimeBlockFactory
    {
        #region Private members

        private readonly IDevicesManager m_devicesManager;
        private readonly IDesignTimeWorkflowModel m_designTimeWorkflowModel;
        private readonly ExternalDaliManager m_externalDaliManager;
        private readonly ISystemModel m_systemModel;

        #endregion


        #region Constructor(s)

        public DaliLightSensorDaliGroupRuntimeBlockFactory(ISystemModel systemModel, IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliManager)
            : base(A.DaliLightSensorBlockDescriptor.Definition)
        {
            // All four dependencies are required. Each null throws ArgumentNullException before
            // any field is assigned, so created blocks always receive non-null services.
            if (systemModel == null) throw new ArgumentNullException("systemModel");
            if (devicesManager == null) throw new ArgumentNullException("devicesManager");
            if (designTimeWorkflowModel == null) throw new ArgumentNullException("aDesignTimeWorkflowModel");
            if (externalDaliManager == null) throw new ArgumentNullException("aExternalDaliManager");

            m_systemModel = systemModel;
            m_devicesManager = devicesManager;
            m_designTimeWorkflowModel = designTimeWorkflowModel;
            m_externalDaliManager = externalDaliManager;
        }

        #endregion


        #region Overrides of RuntimeBlockFactory

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel rws, INotifyInitialized notifyInitialized, Guid creatingBlockInstanceRef, object state, WorkflowScheduleModes mode, Guid originalBlockInstanceRef)
        {
            DaliLightSensorDaliGroupRuntimeBlock daliAnalogBlock = null;

            // The found block must be a DaliLightSensorDesignTimeBlock. An unknown id or a block
            // of another kind gives a null return.
            var dmb = m_designTimeWorkflowModel.FindBlockByBlockId( creatingBlockInstanceRef ) as A.DaliLightSensorDesignTimeBlock;
            if (dmb != null)
            {
                // A null or empty TargetId becomes Guid.Empty, which means no sensor, and the
                // block then keeps its 0 to 800 lux fallback. Text that is not a Guid makes the
                // constructor throw FormatException.
                var targetId = string.IsNullOrEmpty(dmb.TargetId) ? Guid.Empty : new Guid(dmb.TargetId);

                daliAnalogBlock = new DaliLightSensorDaliGroupRuntimeBlock( rws, notifyInitialized, m_systemModel, m_devicesManager, m_externalDaliManager,
                                                    creatingBlockInstanceRef, state, mode, originalBlockInstanceRef, targetId);
            }

            // Null here means no block was created for this instance id.
            return daliAnalogBlock;
        }

        #endregion
    }
}
