/*
 * Creates runtime DaliAbsoluteInputBlock instances from the design-time workflow model. The
 * constructor takes the device manager, the design-time model and the external DALI manager, and
 * keeps them for every block it builds. CreateRuntimeBlock looks up the design-time block by id
 * and converts its TargetId text to a Guid. It then passes the stored services and the
 * engine-supplied arguments to the runtime block's constructor.
 */
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DaliAbsoluteInputBlockFactory : RuntimeBlockFactory
    {
        private readonly IDevicesManager _devicesManager;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliTransport;

        public DaliAbsoluteInputBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliTransport)
            : base(DaliAbsoluteInputBlockType.BlockType)
        {
            // Each of the three services is required. A null one stops construction with
            // ArgumentNullException before any field is assigned.
            if (devicesManager == null)
            {
                throw new ArgumentNullException(DaliResources.ExceptionParameterMustBeSpecified);
            }
            if (designTimeWorkflowModel == null)
            {
                throw new ArgumentNullException(DaliResources.ExceptionParameterMustBeSpecified);
            }
            if (externalDaliTransport == null)
            {
                throw new ArgumentNullException(DaliResources.ExceptionParameterMustBeSpecified);
            }
            _devicesManager = devicesManager;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _externalDaliTransport = externalDaliTransport;
        }


        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized blockInitialization, Guid blockId, object propertyScopeId, WorkflowScheduleModes scheduleMode, Guid codeModuleId)
        {
            // Stays null when the lookup below fails, so the engine receives null instead of a
            // block for an unknown or differently typed id.
            DaliAbsoluteInputBlock ossTargetBlock = null;
            // Returns null when no block has this id or the block is not a DaliAbsoluteInputDesignTimeBlock.
            DaliAbsoluteInputDesignTimeBlock targetBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId) as DaliAbsoluteInputDesignTimeBlock;

            if (targetBlock != null)
            {
                // A null or empty TargetId gives Guid.Empty, which means a block with no target.
                // Any other text must parse as a Guid, or the Guid constructor throws
                // FormatException and no block is created.
                var targetId = string.IsNullOrEmpty(targetBlock.TargetId) ? Guid.Empty : new Guid(targetBlock.TargetId);

                ossTargetBlock = new DaliAbsoluteInputBlock(
                    workflowModel,
                    blockInitialization,
                    _devicesManager,
                    _externalDaliTransport,
                    blockId,
                    propertyScopeId,
                    scheduleMode,
                    codeModuleId,
                    targetId);
            }
            return ossTargetBlock;
        }
    }
}
