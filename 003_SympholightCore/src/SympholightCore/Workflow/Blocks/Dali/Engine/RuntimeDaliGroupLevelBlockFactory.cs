/*
 * Builds the runtime form of a DALI group level block. The design-time model is looked up by block
 * id, and its target id is turned into a group Guid. The runtime block then receives the device
 * manager and external DALI manager held by this factory. The constructor rejects null
 * dependencies, so block creation does not need to check them.
 */
using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal sealed class RuntimeDaliGroupLevelBlockFactory : RuntimeBlockFactory
    {
        private readonly IDevicesManager _deviceManager;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        public RuntimeDaliGroupLevelBlockFactory(IDevicesManager deviceManager, IDesignTimeWorkflowModel designTimeWorkflowModel, ExternalDaliManager externalDaliManager) : base(BlockDescriptors.DaliGroupLevelBlockDescriptor)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }
            if (designTimeWorkflowModel == null)
            {
                throw new ArgumentNullException("designTimeWorkflowModel");
            }
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException("externalDaliManager");
            }
            _deviceManager = deviceManager;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            _externalDaliManager = externalDaliManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitParent, Guid blockId, object parameter, WorkflowScheduleModes workflowScheduleMode, Guid parentWorkFlowInstanceId)
        {
            // The as-cast yields null when the id is unknown or belongs to another block kind, and
            // the method then returns null instead of a block.
            DaliGroupLevelBlockModel daliGroupLevelBlockModel = _designTimeWorkflowModel.FindBlockByBlockId(blockId) as DaliGroupLevelBlockModel;
            RuntimeDaliGroupLevelBlock runtimeDaliGroupLevelBlock = null;
            if (daliGroupLevelBlockModel != null)
            {
                // A null or empty TargetId maps to Guid.Empty. Any other value must be a valid
                // Guid string, because the Guid constructor throws FormatException otherwise.
                Guid daliGroupId = string.IsNullOrEmpty(daliGroupLevelBlockModel.TargetId) ? Guid.Empty : new Guid(daliGroupLevelBlockModel.TargetId);
                runtimeDaliGroupLevelBlock = new RuntimeDaliGroupLevelBlock(BlockDescriptors.DaliGroupLevelBlockDescriptor, runtimeWorkflowModel, notifyInitParent, _deviceManager, _externalDaliManager, blockId, parameter, workflowScheduleMode, parentWorkFlowInstanceId, daliGroupId);
            }
            return runtimeDaliGroupLevelBlock;
        }
    }
}
