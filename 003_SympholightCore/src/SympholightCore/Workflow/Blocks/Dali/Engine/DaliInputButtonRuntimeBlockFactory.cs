/*
 * Creates DaliInputButtonRuntimeBlock instances for block type KYB.H. Each block gets the shared
 * devices and DALI managers checked at construction, plus a target id read from the matching
 * design-time block. Creation depends on the design-time model holding an FYB for the same block
 * id.
 */
using A;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using SympholightCore;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Edit;
using System;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    /// <summary>
    ///     Engine block factory for DaliInputButton blocks.
    /// </summary>
    internal sealed class DaliInputButtonRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly DevicesManager _devicesManager;

        private readonly IDesignTimeWorkflowModel _designTimeModel;

        private readonly ExternalDaliManager _daliManager;

        public DaliInputButtonRuntimeBlockFactory(DevicesManager devicesManager,
            IDesignTimeWorkflowModel designTimeModel, ExternalDaliManager daliManager)
            : base(KYB.H)
        {
            // All three dependencies are required, so a null one stops construction with
            // ArgumentNullException rather than failing later when a block is created.
            if (devicesManager == null)
            {
                throw new ArgumentNullException(EHC.H(4261));
            }

            if (designTimeModel == null)
            {
                throw new ArgumentNullException(EHC.H(118041));
            }

            if (daliManager == null)
            {
                throw new ArgumentNullException(EHC.H(126621));
            }

            _devicesManager = devicesManager;
            _designTimeModel = designTimeModel;
            _daliManager = daliManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier,
            Guid blockId, object blockData, WorkflowScheduleModes scheduleMode, Guid instanceId)
        {
            DaliInputButtonRuntimeBlock bIOEInputStateRuntimeBlock = null;
            // When no block with this id exists, or it is not an FYB, the method returns null
            // instead of a runtime block.
            FYB bIOEInputStateBlock =
                _designTimeModel.FindBlockByBlockId(blockId) as FYB;
            if (bIOEInputStateBlock != null)
            {
                // A null or empty TargetId maps to Guid.Empty. Any other text must parse as a
                // Guid, or the Guid constructor throws FormatException.
                var guid = string.IsNullOrEmpty(bIOEInputStateBlock.TargetId)
                    ? Guid.Empty
                    : new Guid(bIOEInputStateBlock.TargetId);
                bIOEInputStateRuntimeBlock = new DaliInputButtonRuntimeBlock(workflowModel, initializedNotifier,
                    _devicesManager, _daliManager, blockId, blockData, scheduleMode, instanceId, guid);
            }

            return bIOEInputStateRuntimeBlock;
        }
    }
}
