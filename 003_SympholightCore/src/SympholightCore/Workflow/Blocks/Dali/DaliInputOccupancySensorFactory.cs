/*
 * Builds runtime occupancy sensor blocks for the workflow engine from their design-time entries.
 * The constructor takes and checks the device manager, design model and DALI manager, which every
 * created block shares. CreateRuntimeBlock looks the block id up in the design model and builds a
 * block only when the entry is an occupancy sensor block type; otherwise it returns null. The
 * design entry's target id string becomes the block's device id.
 */
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// This class provides instances of the block type for the runtime engine.
    /// </summary>
    internal sealed class DaliInputOccupancySensorFactory : RuntimeBlockFactory
    {
        #region Constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="devicesManager">Device manager</param>
        /// <param name="runtimeWorkflowModel">RuntimeWorkflowModel</param>
        /// <param name="daliManager">DALI manager</param>
        /// <exception cref="ArgumentNullException">if parameter is null</exception>
        public DaliInputOccupancySensorFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel runtimeWorkflowModel, ExternalDaliManager daliManager) :
            base(DaliInputOccupancySensorBlock.RealBlockType)
        {
            // All three dependencies are checked before any are stored, so a half-built factory
            // never exists.
            if (devicesManager == null)
            {
                throw new ArgumentNullException(nameof(devicesManager));
            }

            if (runtimeWorkflowModel == null)
            {
                throw new ArgumentNullException(nameof(runtimeWorkflowModel));
            }

            if (daliManager == null)
            {
                throw new ArgumentNullException(nameof(daliManager));
            }

            m_devicesManager = devicesManager;
            m_runtimeWorkflowModel = runtimeWorkflowModel;
            m_daliManager = daliManager;

        }
        #endregion

        #region Methods
        /// <summary>
        /// Create a runtime instance of the designtime workflow block.
        /// </summary>
        /// <returns>Runtime block instance</returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeOwner, INotifyInitialized initHandler, Guid blockId,
            object metaDataDescriptor, WorkflowScheduleModes scheduleMode, Guid instanceId)
        {
            // Stays null when the lookup below fails, and the caller receives that null.
            DaliInputOccupancySensor instance = null;

            // No instance for design model!
            if (m_runtimeWorkflowModel.FindBlockByBlockId(blockId) is DaliInputOccupancySensorBlockType block)
            {
                // An empty or null target id maps to Guid.Empty; a non-empty one must be in a
                // format new Guid(string) accepts, otherwise it throws FormatException.
                var deviceId = string.IsNullOrEmpty(block.TargetId) ? Guid.Empty : new Guid(block.TargetId);
                instance =
                 new DaliInputOccupancySensor(runtimeOwner, initHandler, m_devicesManager, m_daliManager, blockId,
                        metaDataDescriptor, scheduleMode, instanceId, deviceId);
            }

            return instance;
        }
        #endregion

        #region Members
        private readonly IDevicesManager m_devicesManager;
        private readonly IDesignTimeWorkflowModel m_runtimeWorkflowModel;
        private readonly ExternalDaliManager m_daliManager;
        #endregion
    }
}
