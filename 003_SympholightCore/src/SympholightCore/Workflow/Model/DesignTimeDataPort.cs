/*
 * Models a data-carrying port of a workflow block at design time. It tracks the port's mode, its
 * current data type (chosen from the descriptor's list) and a runtime value, and raises an event
 * when each of these changes. Changing the data type drops all connections and recreates only
 * those that still pass CheckConnect under the new type. Loading from persistence runs the base
 * port load first, then restores mode and type by name. CheckConnect applies
 * IsDataTypeCompatibleTo after the base checks to decide whether two data ports may be joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using log4net;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    public abstract class DesignTimeDataPort : DesignTimePort, IDesignTimeDataPort, IDesignTimeDataTypeChangable
    {
        private PortMode _portMode;
        private DataTypes.IBlockDataType _currentDataType;
        private object _currentRuntimeValue;
        private readonly SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor _portDescriptor;

        protected DesignTimeDataPort(DataPortDescriptor portDescriptor, IDesignTimeBlock owner)
            : base(portDescriptor, owner)
        {
            _portDescriptor = portDescriptor;

            // Inputs start passive and outputs start active whenever the descriptor allows that
            // mode; otherwise the other mode is used, e.g. an input whose descriptor allows only
            // Active starts Active.
            if (portDescriptor.Direction == PortDirection.In)
            {
                _portMode = portDescriptor.PortModes.HasFlag(AllowedPortModes.Passive) ? PortMode.Passive : PortMode.Active;
            }
            else
            {
                _portMode = portDescriptor.PortModes.HasFlag(AllowedPortModes.Active) ? PortMode.Active : PortMode.Passive;
            }

            // Goes through the property setter, so the descriptor's default type is only taken if
            // it appears in its DataTypes list; otherwise the current type stays null.
            CurrentDataType = portDescriptor.DataType;
            EnableDynamicDataTypeChange = true;
        }

        public DataPortDescriptor PortDescriptor => _portDescriptor;

        public object CurrentRuntimeValue
        {
            get => _currentRuntimeValue;
            set
            {
                // Compares references, so assigning a different boxed object holding an equal
                // value still raises ValueChanged.
                if (value != _currentRuntimeValue)
                {
                    var oldValue = _currentRuntimeValue;
                    _currentRuntimeValue = value;
                    ValueChanged?.Invoke(this, new ValueChangedEventArgs<object>(oldValue, _currentRuntimeValue));
                }
            }
        }

        private bool _enableDynamicDataTypeChange;

        public bool EnableDynamicDataTypeChange
        {
            get => _enableDynamicDataTypeChange;
            set
            {
                _enableDynamicDataTypeChange = value;
            }
        }

        public DataTypes.IBlockDataType CurrentDataType
        {
            get => _currentDataType;
            set
            {
                // A value not listed in the descriptor's DataTypes is ignored without an error,
                // and assigning the current type again does nothing.
                if (value != _currentDataType)
                {
                    // chech if this is an available state
                    for (var index = 0; index < PortDescriptor.DataTypes.Length; index++)
                    {
                        var dataType = PortDescriptor.DataTypes[index];
                        if (Equals(dataType, value))
                        {
                            // The connections are copied before Disconnect so that ReconnectMe
                            // still knows which ports were attached once the type has changed.
                            var connections = new List<IDesignTimeConnection>(Connections);
                            Disconnect();
                            // The type changes while the port is disconnected, so DataTypeChanged
                            // handlers see no connections, and the reconnect checks that follow
                            // run against the new type.
                            ChangeProperty(ref _currentDataType, DataTypeChanged, value);
                            ReconnectMe(connections);
                            // Silent updates leave the workflow's dirty flag untouched.
                            if (!Owner.Owner.SilentUpdate)
                            {
                                Owner.Owner.IsDirty = true;
                            }

                            return;
                        }
                    }
                }
            }
        }

        public PortMode CurrentPortMode
        {
            get => _portMode;
            set
            {
                if (value != _portMode)
                {
                    // The cast maps the mode to the flag with the same numeric value, so a mode
                    // the descriptor does not allow is ignored silently.
                    if(PortDescriptor.PortModes.HasFlag((AllowedPortModes)(int)value))
                    {
                        ChangeProperty(ref _portMode, PortModeChanged, value);
                        if (!Owner.Owner.SilentUpdate)
                        {
                            Owner.Owner.IsDirty = true;
                        }
                    }
                }
            }
        }

        DataTypes.IBlockDataType[] IDesignTimeDataTypeChangable.AvailableDataTypes => PortDescriptor.DataTypes;

        public event EventHandler<ValueChangedEventArgs<DataTypes.IBlockDataType>> DataTypeChanged;

        public event EventHandler<ValueChangedEventArgs<PortMode>> PortModeChanged;

        public event EventHandler<ValueChangedEventArgs<object>> ValueChanged;

        public override bool LoadPersistentPort(Persistence.IPersistentWorkflowPort source, ILog logTarget = null)
        {
            // Without an explicit log target, errors go to the owning workflow's log.
            logTarget ??= Owner.Owner.Log;

            if (!base.LoadPersistentPort(source, logTarget))
            {
                return false;
            }

            var displayName = string.IsNullOrEmpty(source.DisplayName) ? "[Kein Anzeigename]" : source.DisplayName;

            if (source.Type != PortClass.DataPort)
            {
                logTarget.ErrorFormat("Der Port '{0}' (Name: '{1}') ist kein Datenport ({2}).", source.Identifier, displayName, source.Type);
                return false;
            }

            // Uses the setter, so a persisted mode the descriptor does not allow leaves the
            // current mode in place without failing the load.
            CurrentPortMode = source.Mode;

            // sets the current data type
            if (source.ValueType != CurrentDataType.Name)
            {
                foreach (var dataType in PortDescriptor.DataTypes)
                {
                    if (source.ValueType == dataType.Name)
                    {
                        // Assigns through the setter directly, so the type is restored even when
                        // EnableDynamicDataTypeChange is false; a name matching no descriptor type
                        // fails the load and logs the allowed names.
                        CurrentDataType = dataType;
                        return true;
                    }
                }

                logTarget.ErrorFormat("Der Port '{0}' (Name: '{1}') erwartet den Datentyp '{2}', der einer der folgenden sein muss: {3}",
                    source.Identifier,
                    displayName,
                    source.ValueType,
                    Join(PortDescriptor.DataTypes));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the list of type names for the error message, e.g. types named A and B give "A,
        /// B"; an empty list gives an empty string.
        /// </summary>
        private static string Join(IEnumerable<DataTypes.IBlockDataType> list)
        {
            var result = "";
            foreach (var item in list)
            {
                result += $"{item.Name}, ";
            }

            return result.TrimEnd(',', ' ');
        }

        // the connections are given although we have _connections, because we don't want to use the instance version, which does not allow us
        // to restore dangling connections
        private void ReconnectMe(IReadOnlyList<IDesignTimeConnection> oldConnections)
        {
            // Picks the far end of each old connection: an input port reconnects to the
            // connection's output port, an output port to its input port.
            Func<IDesignTimeConnection, IDesignTimePort> connectiblePortRetriever;
            if (Direction == PortDirection.In)
            {
                connectiblePortRetriever = o => o.OutPort;
            }
            else
            {
                connectiblePortRetriever = o => o.InPort;
            }

            for (int index = 0; index < oldConnections.Count; index++)
            {
                var oldConnection = oldConnections[index];
                var connectiblePort = connectiblePortRetriever(oldConnection);
                // Connections that the new type makes incompatible stay dropped; the rest are
                // recreated with their original signal flag id.
                if (CheckConnect(connectiblePort) == Connectable.Yes)
                {
                    Connect(connectiblePort, oldConnection.SignalFlagId);
                }
            }
        }

        /// <summary>
        /// Request an datatype change. This will only work if <see cref="EnableDynamicDataTypeChange"/> is true.
        /// </summary>
        /// <param name="newType"></param>
        /// <returns></returns>
        public bool RequestTypeChange(DataTypes.IBlockDataType newType)
        {
            if (!EnableDynamicDataTypeChange)
            {
                return false;
            }

            // Mirrors the setter's membership check, so a type outside the descriptor's list
            // returns false, while passing the current type returns true even though the setter
            // then does nothing.
            var found = false;
            for (var index = 0; index < PortDescriptor.DataTypes.Length; index++)
            {
                var dataType = PortDescriptor.DataTypes[index];
                if (Equals(dataType, newType))
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                CurrentDataType = newType;
                return true;
            }

            return false;
        }

        public override Connectable CheckConnect(IDesignTimePort targetPort)
        {
            if (base.CheckConnect(targetPort) == Connectable.No)
            {
                return Connectable.No;
            }

            // The cast throws if the target is not a data port and the base check did not already
            // answer No.
            if (!IsDataTypeCompatibleTo((IDesignTimeDataPort)targetPort))
            {
                return Connectable.No;
            }

            return Connectable.Yes;
        }

        public bool IsDataTypeCompatibleTo(IDesignTimeDataPort targetDataPort)
        {
            // if the data types are equal
            if (targetDataPort.CurrentDataType == CurrentDataType)
            {
                return true;
            }

            // if one of the data ignore type flags are set
            if (targetDataPort.CurrentDataType == DataTypes.IgnoreType.Instance ||
                CurrentDataType == DataTypes.IgnoreType.Instance)
            {
                return true;
            }

            // if they are color data types
            if ((targetDataPort.CurrentDataType == DataTypes.ByteBasedColor.Instance && CurrentDataType == DataTypes.HexBasedColor.Instance) ||
                (targetDataPort.CurrentDataType == DataTypes.HexBasedColor.Instance && CurrentDataType == DataTypes.ByteBasedColor.Instance))
            {
                return true;
            }

            // otherwise we have to check if the incomping data port can convert to us
            if (targetDataPort.Direction == PortDirection.In) // if we are connecting from input to output
            {
                // The input side must convert from the output side's design-time value type: an
                // output of type X joining an input of type Y asks Y whether it can convert X's
                // value type.
                return targetDataPort.CurrentDataType.CanConvertDesignTime(CurrentDataType.DesignTimeValueType);
            }
            else
            {
                return CurrentDataType.CanConvertDesignTime(targetDataPort.CurrentDataType.DesignTimeValueType);
            }
        }
    }
}
