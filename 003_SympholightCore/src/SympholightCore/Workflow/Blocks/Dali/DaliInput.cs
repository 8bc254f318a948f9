using System;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Runtime base of the sensor blocks bound to one DALI input device of the show: the input
    /// signals of that device reach the block, OSM and standard signals apart, while the device is
    /// of a type the block accepts.
    /// </summary>
    internal abstract class DaliInput : AbstractTargetBlock
    {
        private readonly object _propertySync = new object();

        protected DaliInput(RuntimeWorkflowModel owner, INotifyInitialized initializeDelegate, IBlockType blockType, Guid blockId,
            IDevicesManager deviceManager, ExternalDaliManager daliManager, object metaDataDescriptor, WorkflowScheduleModes scheduleMode,
            Guid instanceId, Guid? deviceId)
            : base(owner, initializeDelegate, blockType, deviceManager, daliManager, blockId, metaDataDescriptor, scheduleMode, instanceId, deviceId ?? Guid.Empty)
        {
        }

        /// <summary>
        /// Whether devices of the type are sensors of this block.
        /// </summary>
        public abstract bool ValidateDeviceType(ISystemDeviceType deviceType);

        public sealed override bool IsTargetType(ISystemDeviceType instanceType)
        {
            return ValidateDeviceType(instanceType);
        }

        protected virtual void OnOsmEventReceived(DaliOsmInputSignalEventArgs e)
        {
        }

        protected virtual void OnStdEventReceived(DaliStdInputSignalEventArgs e)
        {
        }

        /// <summary>
        /// Runs the action under the block's lock: property edits and the signals of the line
        /// engine's thread read and write the block's settings through it.
        /// </summary>
        protected void PropertyChanged(Action action)
        {
            lock (_propertySync)
            {
                action();
            }
        }

        protected sealed override void HandleDaliOsmInputSignal(DaliOsmInputSignalEventArgs e)
        {
            OnOsmEventReceived(e);
        }

        protected sealed override void HandleDaliStdInputSignal(DaliStdInputSignalEventArgs e)
        {
            OnStdEventReceived(e);
        }
    }
}
