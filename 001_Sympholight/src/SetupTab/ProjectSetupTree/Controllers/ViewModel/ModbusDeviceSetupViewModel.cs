using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Modbus.Configs;
using SympholightCore.Modbus;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// The view model for devices of type Modbus.
    /// Holds Modbus specific setup information.
    /// </summary>
    public class ModbusDeviceSetupViewModel : AbstractModelBase, IDisposable
    {
        #region Members
        /// <summary>
        /// Reference to the ICommandManager.
        /// </summary>
        private readonly ICommandManager _undoRedoManager;

        /// <summary>
        /// Delegate for focus in ribbon.
        /// </summary>
        private readonly CommandManager.FocusDelegate _focus;

        /// <summary>
        /// Reference to ExternalModbusManager.
        /// </summary>
        private readonly ExternalModbusManager _extModbusManager;

        /// <summary>
        /// Reference to the project model.
        /// </summary>
        private readonly ISystemModel _systemModel;

        /// <summary>
        /// Device id.
        /// </summary>
        private readonly Guid _deviceId;

        /// <summary>
        /// List of Modbus device values.
        /// </summary>
        private ObservableCollection<ModbusDeviceValueSetup> _modbusValueList;
        
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusDeviceSetupViewModel"/> class.
        /// </summary>
        /// <param name="undoRedoManager">Reference to the ICommandManager.</param>
        /// <param name="focus">Delegate for focus in ribbon.</param>
        /// <param name="systemModel">The project model.</param>
        /// <param name="extModbusManager">The ExternalModbusManager.</param>   
        /// <param name="deviceId">The device id.</param>
        public ModbusDeviceSetupViewModel(
            ICommandManager undoRedoManager,
            CommandManager.FocusDelegate focus,
            ISystemModel systemModel,
            ExternalModbusManager extModbusManager,
            Guid deviceId)
        {
            _undoRedoManager = undoRedoManager;
            _systemModel = systemModel;
            _extModbusManager = extModbusManager;
            _focus = focus;
            _deviceId = deviceId;

            List<ModbusDeviceValueSetup> tmpList = new List<ModbusDeviceValueSetup>();

            // Get device config from manager
            IDeviceConfig deviceConfig = null;
            // The device config is found through the external Modbus manager, so if the device or
            // its config is missing, the value list starts empty.
            ExternalModbusDevice extModbusDevice = _extModbusManager.GetModbusDevice(deviceId);
            if (extModbusDevice != null)
            {
                // The null-conditional operator here repeats the check above; only ModbusDevice
                // being non-null matters.
                if (extModbusDevice?.ModbusDevice != null)
                {
                    deviceConfig =
                        _extModbusManager.ModbusManager.DeviceConfigs.GetDeviceConfigById(
                            extModbusDevice.DeviceConfigId);
                }
            }
            if (deviceConfig != null)
            {
                // Iterate die valueConfigs from the device config
                for (int i = 0; i < deviceConfig.ValueConfigs.Configs.Count; i++)
                {
                    IValueConfig config = deviceConfig.ValueConfigs.Configs[i];

                    // Only readable values get a refresh interval, so write-only values never
                    // appear in the list.
                    if ((config != null) && config.IsReadable)
                    {
                        // Create new vm element for data presentation
                        ModbusDeviceValueSetup listItem = new ModbusDeviceValueSetup(config.Identifier, config.Unit, config.RefreshTimeInSeconds);
                        tmpList.Add(listItem);
                    }
                }
            }

            // Merge with attribute values, only if data are only read (keep old issues)
            ISystemDevice sysDevice = _systemModel.GetDevice(deviceId);
            if (sysDevice != null)
            {
                IBusInterface busInterface = sysDevice.FindSoleInterface(ModbusBusGenericInterface.Type);
                if (busInterface != null)
                {
                    ModbusDeviceValueSetupList attributeValueList = null;
                    // The saved attribute holds the serialized setup list written by UpdateDevice.
                    string rawList = busInterface.GetAttributeValue<string>(ModbusBusGenericInterface.AttributeValuesSetup);
                    if (string.IsNullOrEmpty(rawList))
                    {
                        // Empty list, use default with existing refresh time
                        attributeValueList = ModbusDeviceValueSetupList.CreateInitialModbusValueSetupList(deviceConfig);
                    }
                    else
                    {
                        attributeValueList = new ModbusDeviceValueSetupList(rawList);
                    }

                    // Saved intervals overwrite the config defaults by identifier, and only the
                    // first match is updated. Saved entries with no matching readable value are
                    // dropped.
                    for (int j = 0; j < attributeValueList.Count; j++)
                    {
                        ModbusDeviceValueSetup valList = attributeValueList[j];
                        if (valList != null)
                        {
                            for (int k = 0; k < tmpList.Count; k++)
                            {
                                ModbusDeviceValueSetup valVm = tmpList[k];
                                if ((valVm != null) && (valList.Identifier == valVm.Identifier))
                                {
                                    valVm.ReadRefreshInterval = valList.ReadRefreshInterval;
                                    break;
                                }
                            }
                        }
                    }                    
                }
            }

            // Sort list
            tmpList.Sort((a, b) => a.Identifier.CompareTo(b.Identifier));

            // Finish
            ModbusValueList = new ObservableCollection<ModbusDeviceValueSetup>(tmpList);
        }
        #endregion

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Gets or sets the modbus value list.
        /// </summary>
        public ObservableCollection<ModbusDeviceValueSetup> ModbusValueList
        {
            get { return _modbusValueList; }
            set { _modbusValueList = value; }
        }

        /// <summary>
        /// Setup of Modbus device parameters by moving then to attribute values.
        /// </summary>
        public void UpdateDevice()
        {
            // Check type
            ISystemDevice sysDevice = _systemModel.GetDevice(_deviceId);
            // Nothing is recorded if the device or its Modbus interface no longer exists.
            IBusInterface busInterface = sysDevice?.FindSoleInterface(ModbusBusGenericInterface.Type);
            if (busInterface != null)
            {
                // Get current setup
                ModbusDeviceValueSetupList attributeValueList = new ModbusDeviceValueSetupList();
                for (int i = 0; i < ModbusValueList.Count; i++)
                {
                    ModbusDeviceValueSetup value = ModbusValueList[i];
                    if (value != null)
                    {
                        // Each entry is copied so the recorded command does not share objects the
                        // user keeps editing.
                        attributeValueList.Add(new ModbusDeviceValueSetup(value));
                    }
                }

                // Finish
                string setupString = attributeValueList.Serialize();
                // Goes through the undo/redo manager so the change can be undone; the whole list
                // replaces the attribute string.
                _undoRedoManager.RecordCommand(new SetSystemDeviceStringAttributeCommand<String>(_systemModel,
                    _deviceId,
                    ModbusBusGenericInterface.Type,
                    ModbusBusGenericInterface.AttributeValuesSetup, setupString, _focus));
            }
        }
    }
}
