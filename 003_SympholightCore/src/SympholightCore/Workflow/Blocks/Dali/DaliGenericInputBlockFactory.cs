using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Runtime factory that builds a generic input block from the design-time block with the same id.
    /// </summary>
    internal sealed class DaliGenericInputBlockFactory : RuntimeBlockFactory
    {
        private readonly IDevicesManager _devicesManager;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliTransport;

        public DaliGenericInputBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliTransport)
            : base(DaliGenericInputBlockType.BlockType)
        {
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
            // Returns null when no block has this id or the block is not a generic input block.
            var targetBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId) as DaliGenericInputDesignTimeBlock;
            if (targetBlock == null)
            {
                return null;
            }

            // An empty target id becomes Guid.Empty; a non-empty one that is not a Guid throws.
            var targetId = string.IsNullOrEmpty(targetBlock.TargetId) ? Guid.Empty : new Guid(targetBlock.TargetId);
            return new DaliGenericInputBlock(DaliGenericInputBlockType.BlockType, workflowModel, blockInitialization, _devicesManager, _externalDaliTransport,
                blockId, propertyScopeId, scheduleMode, codeModuleId, targetId);
        }
    }
}
