/*
 * Runtime block that copies a DALI standard input's measured value onto output ports.
 * HandleDaliStdInputSignal stores the value, range, raw event value and resolution in fields.
 * SetOutPortUint32Value then writes those stored fields to the raw, resolution, value, min and max
 * ports, either as plain numbers or scaled to percent. The percent-mode and request-update
 * properties, applied in OnPropertyChanged, decide the scaling and whether Update fires only on
 * changes. Running the block does nothing by itself; output comes from signals, property changes
 * and target-validity changes.
 */
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Dali.Engine;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal class DaliGenericInputBlock : AbstractTargetBlock
    {

        /// <summary>
        /// Update event port, looked up once in the constructor. It is null if the cast fails,
        /// which is why every trigger uses the null-conditional call.
        /// </summary>
        private readonly IRuntimeEventPort _targetUpdate;
        private bool _percentModeProperty;        // current status of the percent mode property
        private ulong _valueCurrent;
        private ulong _valueMin;
        private ulong _valueMax;
        private ushort _rawEventValueCurrent;
        private byte _resolutionCurrent;
        /// <summary>
        /// Gates SetOutPortUint32Value: ports are written only while the stored fields come from an
        /// accepted signal.
        /// </summary>
        private bool _statusValid;
        /// <summary>
        /// When true, Update fires only for signals that change the stored status. When false,
        /// every accepted signal fires it.
        /// </summary>
        private bool _requestUpdate;

        public DaliGenericInputBlock(IBlockType blockType, RuntimeWorkflowModel workflowModel, INotifyInitialized blockInitialization, IDevicesManager devicesManager,
            ExternalDaliManager externalDaliTransport, Guid blockId, object propertyScopeId,
            WorkflowScheduleModes scheduleMode, Guid codeModuleId, Guid targetId)
            : base(workflowModel, blockInitialization, blockType, devicesManager, externalDaliTransport, blockId, propertyScopeId,
             scheduleMode, codeModuleId, targetId)
        {
            // Starts with a zeroed, invalid status, so no ports are written until the first
            // accepted signal.
            InitialiseStatusValue();
            _targetUpdate = GetPort(DaliValueInputBlockDescriptors.UpdatePort) as IRuntimeEventPort;
        }

        public override bool IsTargetType(ISystemDeviceType instanceType)
        {
            return ReferenceEquals(instanceType, DaliStdInputTypes.DaliStdInputGeneric);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Engine execution produces nothing and never waits for other blocks. The handlers below
        /// drive all outputs.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }
        /// <summary>
        /// Signals from OSM inputs are ignored by this block.
        /// </summary>
        protected override void HandleDaliOsmInputSignal(DaliOsmInputSignalEventArgs e) { }
        protected override void HandleDaliStdInputSignal(DaliStdInputSignalEventArgs e)
        {
            // Only instance types 0, 2 and 4 are handled. Any other type returns before the stored
            // status or the ports are touched.
            if (e.InstanceType != 0 &&
                e.InstanceType != 2 &&
                e.InstanceType != 4)
            {
                return;
            }

            // A change means a new raw event value, a new value, or the first signal since the
            // status was invalidated. Min, max and resolution do not count on their own, so a
            // signal that differs only in range is not stored.
            var statusChanged = _rawEventValueCurrent != e.EventValue
                || _valueCurrent != e.Value || !_statusValid;

            if (statusChanged)
            {
                _valueCurrent = e.Value;
                _valueMin = e.ValueMin;
                _valueMax = e.ValueMax;
                _rawEventValueCurrent = e.EventValue;
                _resolutionCurrent = e.Resolution;
                _statusValid = true;
            }

            // The ports are written first, without an event, so Update below fires once per signal.
            var onValuePort = statusChanged || !_requestUpdate;
            // Ports are rewritten on a change, and on every signal when request-update is off.
            // With request-update on and nothing changed, the ports keep their values.
            if (onValuePort) SetOutPortUint32Value(false);

            // Example: with request-update on, two identical signals fire Update once. With it
            // off, both signals fire it.
            if (_requestUpdate)
            {
                if (statusChanged)
                {
                    _targetUpdate?.TriggerEvent();
                }
            }
            else
            {
                _targetUpdate?.TriggerEvent();
            }

        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Switching percent mode rewrites the ports at once and fires Update, but only if a
            // valid status is stored.
            if (property.Descriptor.Identifier == DaliValueInputBlockDescriptors.PercentModeProperty.Identifier)
            {
                _percentModeProperty = ((RuntimeBlockProperty<bool>)property).Value;
                SetOutPortUint32Value(true);
            }
            else if (property.Descriptor.Identifier == DaliValueInputRequestUpdate.RequestUpdateProperty.Identifier)
            {
                // Only stored here; it takes effect at the next signal.
                _requestUpdate = ((RuntimeBlockProperty<bool>)property).Value;
            }
        }

        /// <summary>
        /// On a validity change the stored status is zeroed. It is briefly marked valid so the
        /// zeros reach the ports, then marked invalid again. This makes the next signal count as a
        /// change and fill the ports again; in percent mode the written range is 0 to 100 with
        /// value 0.
        /// </summary>
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            InitialiseStatusValue();
            _statusValid = true;
            SetOutPortUint32Value(false);
            _statusValid = false;
        }

        /// <summary>
        /// Writes the stored status to the ports, then fires Update only when updateEvent is true.
        /// In percent mode the value is current divided by max times 100, with a fixed range of 0
        /// to 100; for example, 50 of max 200 gives 25.0. A max of 0 writes 0.0 instead of
        /// dividing. Otherwise value, min and max pass through as doubles.
        /// </summary>
        private void SetOutPortUint32Value(bool updateEvent)
        {
            if (!_statusValid) return;

            SetPort(DaliValueInputBlockDescriptors.RawValuePort, (long)_rawEventValueCurrent);
            SetPort(DaliValueInputBlockDescriptors.ResolutionPort, (long)_resolutionCurrent);

            if (_percentModeProperty)
            {
                if (_valueMax == 0)
                {
                    SetPort(DaliValueInputBlockDescriptors.ValuePort, 0.0);
                }
                else
                {
                    SetPort(DaliValueInputBlockDescriptors.ValuePort, ((_valueCurrent / (double)_valueMax) * 100.0));
                }
                SetPort(DaliValueInputBlockDescriptors.ValueMinPort, 0.0);
                SetPort(DaliValueInputBlockDescriptors.ValueMaxPort, 100.0);
            }
            else
            {
                SetPort(DaliValueInputBlockDescriptors.ValuePort, (double)_valueCurrent);
                SetPort(DaliValueInputBlockDescriptors.ValueMinPort, (double)_valueMin);
                SetPort(DaliValueInputBlockDescriptors.ValueMaxPort, (double)_valueMax);
            }

            if (updateEvent)
            {
                _targetUpdate?.TriggerEvent();
            }
        }

        /// <summary>
        /// Resets every stored field to zero and marks the status invalid. The percent-mode and
        /// request-update settings are left unchanged.
        /// </summary>
        private void InitialiseStatusValue()
        {
            _statusValid = false;
            _rawEventValueCurrent = 0;
            _valueCurrent = 0;
            _valueMin = 0;
            _valueMax = 0;
            _resolutionCurrent = 0;
        }
    }
}
