using System;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    /// <summary>
    /// The half of the DALI observer that follows its target setting: which devices it reports
    /// (all DALI devices of the show, one device, or the DALI devices of a layout group, the
    /// layout chosen by the line property and the group by the group property), and the writing
    /// of its outputs.
    /// </summary>
    internal sealed partial class DaliObserverRuntimeBlock
    {
        protected override void OnInitialized()
        {
            base.OnInitialized();
            UpdateStateFilter();
            UpdateTarget();
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == DaliObserverBlockType.TargetProperty || property.Descriptor == DaliObserverBlockType.LineProperty
                || property.Descriptor == DaliObserverBlockType.GroupProperty)
            {
                UpdateTarget();
            }
            else if (property.Descriptor == DaliObserverBlockType.DeviceStateProperty || property.Descriptor == DaliObserverBlockType.ConnectionStateProperty
                     || property.Descriptor == DaliObserverBlockType.WarningStateProperty || property.Descriptor == DaliObserverBlockType.ErrorStateProperty)
            {
                UpdateStateFilter();
            }
        }

        /// <summary>
        /// Reads the state kind to report and its detail; a detail the block does not hold reports
        /// every detail of that kind, a block without a state kind every state.
        /// </summary>
        private void UpdateStateFilter()
        {
            var state = (GetProperty(DaliObserverBlockType.DeviceStateProperty) as RuntimeBlockProperty<DaliDeviceStateEventArgs.DeviceStateType>)?.Value
                        ?? DaliDeviceStateEventArgs.DeviceStateType.None;
            object detail = null;
            switch (state)
            {
                case DaliDeviceStateEventArgs.DeviceStateType.InfoState:
                    detail = (GetProperty(DaliObserverBlockType.ConnectionStateProperty) as RuntimeBlockProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>)?.Value
                             ?? DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.None;
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.WarningState:
                    detail = (GetProperty(DaliObserverBlockType.WarningStateProperty) as RuntimeBlockProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>)?.Value
                             ?? DaliDeviceWarningStateEventArgs.DeviceStateWarningType.None;
                    break;
                case DaliDeviceStateEventArgs.DeviceStateType.ErrorState:
                    detail = (GetProperty(DaliObserverBlockType.ErrorStateProperty) as RuntimeBlockProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>)?.Value
                             ?? DaliDeviceErrorStateEventArgs.DeviceStateErrorType.None;
                    break;
            }

            lock (_syncRoot)
            {
                _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(state, detail);
            }
        }

        /// <summary>
        /// Reads the target, layout and group settings, moves the group subscription to the
        /// chosen group and collects the devices to report.
        /// </summary>
        private void UpdateTarget()
        {
            var target = (GetProperty(DaliObserverBlockType.TargetProperty) as RuntimeBlockProperty<DaliObserverBlockTarget>)?.Value
                         ?? DaliObserverBlockTarget.AllDaliDevices;
            var layout = (GetProperty(DaliObserverBlockType.LineProperty) as RuntimeBlockProperty<GuidDescriptionPair>)?.Value;
            var group = (GetProperty(DaliObserverBlockType.GroupProperty) as RuntimeBlockProperty<GuidDescriptionPair>)?.Value;
            lock (_syncRoot)
            {
                if (_observedGroup != null)
                {
                    UnsubscribeFromGroup(_observedGroup.Item1, _observedGroup.Item2);
                    _observedGroup = null;
                }

                if (target == DaliObserverBlockTarget.DaliGroup && layout != null && group != null)
                {
                    _observedGroup = new Tuple<Guid, Guid>(layout.Id, group.Id);
                    SubscribeToGroup(layout.Id, group.Id);
                }

                _target = target;
            }

            EA(target);
        }

        /// <summary>
        /// Collects the devices reported for the target: every DALI device of the show, or the
        /// DALI devices placed in the observed layout group; one device is looked up in the show
        /// when its event comes.
        /// </summary>
        private void EA(DaliObserverBlockTarget target)
        {
            lock (_syncRoot)
            {
                _groupDevices.Clear();
                if (target == DaliObserverBlockTarget.AllDaliDevices)
                {
                    foreach (var device in _systemModel.Devices.Where(DaliTypes.IsDaliDevice))
                    {
                        _groupDevices.Add(device);
                    }
                }
                else if (target == DaliObserverBlockTarget.DaliGroup && _observedGroup != null)
                {
                    var layout = _layoutModel.GetLayout(_observedGroup.Item1);
                    var group = layout?.Groups.FirstOrDefault(IsObservedGroup);
                    if (group != null)
                    {
                        foreach (var index in group.Items.Where(i => i >= 0 && i < layout.Elements.Count))
                        {
                            var device = (layout.Elements[index] as LayoutItem)?.Device;
                            if (DaliTypes.IsDaliDevice(device))
                            {
                                _groupDevices.Add(device);
                            }
                        }
                    }
                }
            }
        }

        private void EA<TDesignTimeValueType, TRuntimeValueType>(DataPortDescriptor<TDesignTimeValueType, TRuntimeValueType> port, TRuntimeValueType value)
        {
            GetPort(port)?.SetValueFromOwner(this, value);
        }

        /// <summary>
        /// The detail of a state report: its connection state, warning or error.
        /// </summary>
        private static Enum SubStateOf(DaliDeviceStateEventArgs args)
        {
            switch (args)
            {
                case DaliDeviceInfoStateEventArgs info:
                    return info.ConnectionState;
                case DaliDeviceWarningStateEventArgs warning:
                    return warning.WarningState;
                case DaliDeviceErrorStateEventArgs error:
                    return error.ErrorState;
                default:
                    return null;
            }
        }
    }
}
