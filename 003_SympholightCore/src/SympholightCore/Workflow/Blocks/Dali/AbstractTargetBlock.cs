using System;
using System.Linq;
using A;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Runtime base of the blocks bound to one DALI input device of the show (the target): the input
    /// signals the line engines of the DALI manager raise for that device are handed to the block,
    /// standard and OSM signals apart.
    /// </summary>
    internal abstract class AbstractTargetBlock : RuntimeBlock
    {
        private readonly IDevicesManager _devicesManager;
        private readonly ExternalDaliManager _externalDaliTransport;
        private Guid _targetId;
        private IManagedDevice _targetDescriptor;

        protected AbstractTargetBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized blockInitialization, IBlockType blockType, IDevicesManager devicesManager,
            ExternalDaliManager externalDaliTransport, Guid blockId, object propertyScopeId, WorkflowScheduleModes scheduleMode, Guid codeModuleId, Guid targetId)
            : base(workflowModel, blockInitialization, blockType, blockId, propertyScopeId, scheduleMode, codeModuleId, targetId.ToString())
        {
            _devicesManager = devicesManager;
            _externalDaliTransport = externalDaliTransport;
            _targetId = targetId;
            foreach (var line in _externalDaliTransport.GetDaliLines())
                Attach(line);
            _externalDaliTransport.ExternalLineAdded += OnExternalLineAdded;
        }

        /// <summary>
        /// The device of the show the block is bound to; null while the show holds no such device.
        /// </summary>
        protected IManagedDevice TargetDescriptor
        {
            get
            {
                if (_targetDescriptor == null && _targetId != Guid.Empty)
                    _targetDescriptor = _devicesManager.GetAllDevicesInShow().FirstOrDefault(d => d.SystemDeviceID == _targetId);
                return _targetDescriptor;
            }
        }

        /// <summary>
        /// Whether devices of the type are targets of this block.
        /// </summary>
        public abstract bool IsTargetType(ISystemDeviceType instanceType);

        /// <summary>
        /// Sets the value of an output port of the block.
        /// </summary>
        protected void SetPort<T>(DataPortDescriptor<T, T> descriptor, T value)
        {
            GetPort(descriptor)?.SetValueFromOwner(this, value);
        }

        protected virtual void HandleDaliOsmInputSignal(DaliOsmInputSignalEventArgs e)
        {
        }

        protected virtual void HandleDaliStdInputSignal(DaliStdInputSignalEventArgs e)
        {
        }

        /// <summary>
        /// The block follows a new target: from now on the signals of that device reach it.
        /// </summary>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            Guid.TryParse(newTargetId, out _targetId);
            _targetDescriptor = null;
        }

        protected override void OnDestroy()
        {
            _externalDaliTransport.ExternalLineAdded -= OnExternalLineAdded;
            foreach (var line in _externalDaliTransport.GetDaliLines())
                line.LineEngine.DeviceInputSignal -= OnDeviceInputSignal;
            base.OnDestroy();
        }

        private void OnExternalLineAdded(object sender, ExternalDaliLineEventArgs e)
        {
            Attach(e.ExternalLineEngine);
        }

        private void Attach(ExternalDaliLine line)
        {
            if (line?.LineEngine == null)
                return;

            // Removing first keeps the handler attached once, whatever the order of the events.
            line.LineEngine.DeviceInputSignal -= OnDeviceInputSignal;
            line.LineEngine.DeviceInputSignal += OnDeviceInputSignal;
        }

        /// <summary>
        /// A line engine raises the signals of all devices of its line: only those of the target,
        /// while it is a device of a type of this block, reach the block.
        /// </summary>
        private void OnDeviceInputSignal(object sender, DaliInputSignalEventArgs e)
        {
            if (e.DeviceId != _targetId || _targetId == Guid.Empty)
                return;

            var target = TargetDescriptor;
            if (target != null && !IsTargetType(target.DeviceType))
                return;

            if (e is DaliOsmInputSignalEventArgs osm)
                HandleDaliOsmInputSignal(osm);
            else if (e is DaliStdInputSignalEventArgs std)
                HandleDaliStdInputSignal(std);
        }
    }
}
