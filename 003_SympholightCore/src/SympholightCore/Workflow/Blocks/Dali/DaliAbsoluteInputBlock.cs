/*
 * Runtime block for a DALI input device whose type is the standard absolute input. It inherits all
 * signal handling, port updates and property reactions from DaliGenericInputBlock. It changes only
 * the block type it registers with and the device type it accepts as its target.
 */
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Generic input block limited to the absolute input type. It keeps the base signal handling
    /// but uses DaliAbsoluteInputBlockType.BlockType.
    /// </summary>
    internal sealed class DaliAbsoluteInputBlock : DaliGenericInputBlock
    {
        internal DaliAbsoluteInputBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized blockInitialization, IDevicesManager devicesManager,
            ExternalDaliManager externalDaliTransport, Guid blockId, object propertyScopeId,
            WorkflowScheduleModes scheduleMode, Guid codeModuleId, Guid targetId)
            : base(DaliAbsoluteInputBlockType.BlockType, workflowModel, blockInitialization, devicesManager, externalDaliTransport, blockId, propertyScopeId,
             scheduleMode, codeModuleId, targetId)
        {
        }

        /// <summary>
        /// Replaces the base check so that only the DaliStdInputAbsolute type object matches. The
        /// test compares references, so an equal but distinct type instance is rejected.
        /// </summary>
        public override bool IsTargetType(ISystemDeviceType instanceType)
        {
            return ReferenceEquals(instanceType, DaliStdInputTypes.DaliStdInputAbsolute);
        }
    }
}
