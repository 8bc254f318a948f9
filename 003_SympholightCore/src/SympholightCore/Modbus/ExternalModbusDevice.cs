/*
 * Links a managed system device that has Modbus bus interfaces to a serial Modbus device
 * registered with the Modbus manager. The constructor reads the bus id, config id and active flag
 * from the device's generic and serial bus interfaces. Setting a non-empty DeviceConfigId creates
 * and registers a new Modbus device through the manager's factory, first deleting any earlier one.
 * Frames that device wants to send go out through the live serial interface given to
 * SetLiveSerialInterface, and data received on port 0 is passed back to it. Active state, value
 * processing, refresh times and display name are copied onto the Modbus device whenever one
 * exists, and Dispose detaches the handlers and deletes the device.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Dali.Annotations;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial;
using Torverex.Modbus;
using Torverex.Modbus.Devices;
using EventArgs = System.EventArgs;

namespace SympholightCore.Modbus
{
  public class ExternalModbusDevice : INotifyPropertyChanged, IDisposable
  {
    public readonly ModbusProtocolType ProtocolType;
    private readonly IModbusManager modbusManager;
    private readonly IManagedDevice managedDevice;
    public readonly Guid Id;
    private Guid deviceConfigId;
    private byte busId;
    private ISerialInterface serialInterface;
    private bool isActive;
    private bool canDoValueProcessing = true;
    /// <summary>
    /// Starts at 0 and becomes 5000 once SetLiveSerialInterface runs while a serial Modbus device
    /// exists. It is always passed to the device together with the value-processing flag.
    /// </summary>
    private long override_60000_refreshTimeInMilliseconds;
    private string displayName;
    private IModbusDevice modbusDevice;

    public ExternalModbusDevice(bool canDoValueProcessing, [NotNull] IManagedDevice managedDevice,
      [NotNull] IModbusManager modbusManager)
    {
      this.modbusManager = modbusManager ??
                           throw new ArgumentNullException(A.OPS.K(184980));
      this.managedDevice = managedDevice ??
                           throw new ArgumentNullException(A.OPS.K(185007));
      if (this.managedDevice.SystemDevice == null)
      {
        throw new NullReferenceException(A.OPS.K(185034));
      }

      // These fields are set before the property setters below run. With deviceConfigId empty, the
      // DeviceConfigId assignment at the end of the constructor only creates a device when the
      // attribute holds a non-empty id, and that device starts with no serial bus.
      ModbusDevice = null;
      serialInterface = null;
      deviceConfigId = Guid.Empty;
      ProtocolType = ModbusProtocolType.Serial;

      DisplayName = managedDevice.DisplayName;
      managedDevice.DisplayNameChanged += ManagedDevice_OnDisplayNameChanged;

      // Both the generic and the serial bus interface are required. If either is missing,
      // construction fails with ArgumentException.
      var genericBusInterface = managedDevice.SystemDevice.FindSoleInterface(ModbusBusGenericInterface.Type);
      if (genericBusInterface == null)
      {
        throw new ArgumentException(A.OPS.K(185059));
      }

      var serialBusInterface = managedDevice.SystemDevice.FindSoleInterface(ModbusBusSerialInterface.Type);
      if (serialBusInterface == null)
      {
        throw new ArgumentException(A.OPS.K(185178));
      }

      // Id and BusId must be set before DeviceConfigId, because association needs a non-empty Id
      // and passes BusId to the factory. IsActive comes last, so the active flag is pushed to any
      // newly created device.
      Id = managedDevice.SystemDeviceID;
      BusId = serialBusInterface.GetAttributeValue(ModbusBusSerialInterface.AttributeBusId);
      DeviceConfigId = genericBusInterface.GetAttributeValue(ModbusBusGenericInterface.AttributeConfigId);
      IsActive = genericBusInterface.GetAttributeValue(ModbusBusGenericInterface.AttributeActive);
    }

    public void Dispose()
    {
      managedDevice.DisplayNameChanged -= ManagedDevice_OnDisplayNameChanged;
      // Passing null unsubscribes from DataReceived and clears the interface on an RS485 endpoint
      // before the device is deleted.
      SetLiveSerialInterface(null);
      if (ModbusDevice != null)
      {
        modbusManager.ModbusDevices.DeleteModbusDevice(ModbusDevice.Id);
        ModbusDevice = null;
      }
    }

    public IModbusDevice ModbusDevice
    {
      get { return modbusDevice; }
      private set { modbusDevice = value; }
    }

    public Guid DeviceConfigId
    {
      get { return deviceConfigId; }
      set
      {
        // An unchanged id returns here, so the existing Modbus device is not torn down and
        // recreated.
        if (deviceConfigId == value)
        {
          return;
        }

        deviceConfigId = value;
        AssociateUnassociateModbus(value);
        OnPropertyChanged(A.OPS.K(54485));
      }
    }

    public byte BusId
    {
      get { return busId; }
      set
      {
        if (value == busId)
        {
          return;
        }

        busId = value;

        // ProtocolType is assigned Serial in the constructor, so this branch depends only on the
        // device type.
        if (ProtocolType == ModbusProtocolType.Serial && ModbusDevice is ISerialModbusDevice serialModbusDevice)
        {
          serialModbusDevice.BusId = busId;

          // Switching off and then on pushes both states to the device, which restarts it under
          // the new bus id.
          if (IsActive)
          {
            IsActive = false;
            IsActive = true;
          }
        }
      }
    }

    public bool IsActive
    {
      get { return isActive; }
      set
      {
        // There is no equality check, so every assignment reaches the Modbus device, including the
        // toggle in BusId.
        isActive = value;
        if (ModbusDevice != null)
        {
          ModbusDevice.IsActive = value;
        }
      }
    }

    public string DisplayName
    {
      get { return displayName; }
      set
      {
        if (displayName == value)
        {
          return;
        }

        displayName = value;
        OnPropertyChanged(A.OPS.K(22986));
      }
    }

    public event EventHandler BeforeUnassignModbusDevice;

    public event EventHandler AfterAssignModbusDevice;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Parses the values-setup attribute and copies each entry's ReadRefreshInterval onto the
    /// device value with the same identifier. Entries without a matching value are skipped, and the
    /// method does nothing when there is no device, interface or attribute text.
    /// </summary>
    public void UpdateRefreshTime()
    {
      var systemDevice = managedDevice.SystemDevice;
      if (ModbusDevice == null || systemDevice == null)
      {
        return;
      }

      var anInterface = systemDevice.FindSoleInterface(ModbusBusGenericInterface.Type);
      if (anInterface == null)
      {
        return;
      }

      var valuesSetupAttribute = anInterface.GetAttributeValue(ModbusBusGenericInterface.AttributeValuesSetup);
      if (string.IsNullOrEmpty(valuesSetupAttribute))
      {
        return;
      }

      var valueSetupList = new ModbusDeviceValueSetupList(valuesSetupAttribute);
      foreach (var valueSetup in valueSetupList)
      {
        var value = ModbusDevice.ModbusValues.GetValueByIdentifier(valueSetup.Identifier);
        if (value != null)
        {
          value.RefreshTimeInSeconds = valueSetup.ReadRefreshInterval;
        }
      }
    }

    public void SetCanDoValueProcessing(bool canDo)
    {
      // The flag is kept here so a device created later by AssociateUnassociateModbus receives it.
      canDoValueProcessing = canDo;
      ModbusDevice?.SetCanDoValueProcessing(canDoValueProcessing,
        override_60000_refreshTimeInMilliseconds);
    }

    public void SetLiveSerialInterface(ISerialInterface serialInterface)
    {
      // Passing the same interface again returns early, which avoids a duplicate DataReceived
      // subscription.
      if (this.serialInterface == serialInterface)
      {
        return;
      }

      if (this.serialInterface != null)
      {
        this.serialInterface.DataReceived -= SerialInterface_OnDataReceived;
      }

      this.serialInterface = serialInterface;
      if (this.serialInterface != null)
      {
        this.serialInterface.DataReceived += SerialInterface_OnDataReceived;
      }

      // The live RS485 endpoint, if the managed device has one, is given the same interface, or
      // null.
      if (managedDevice?.LiveDevice is ILiveSerialRs485BusEndpoint rs485Endpoint)
      {
        rs485Endpoint.SerialInterface = this.serialInterface;
      }

      if (ModbusDevice is ISerialModbusDevice serialModbusDevice)
      {
        // The serial bus id is the interface's device ID, or Guid.Empty when there is no interface
        // or it has no device.
        serialModbusDevice.SerialBusId = this.serialInterface?.Device != null
          ? this.serialInterface.Device.ID
          : Guid.Empty;
        override_60000_refreshTimeInMilliseconds = 5000;

        serialModbusDevice.SetCanDoValueProcessing(canDoValueProcessing,
          override_60000_refreshTimeInMilliseconds);
      }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Tears down any current device: it deactivates it, raises BeforeUnassignModbusDevice, unhooks
    /// frame sending and deletes it from the manager. A new device is created only when both ids
    /// are non-empty, so Guid.Empty just removes the device. If AddModbusDevice returns false,
    /// ModbusDevice stays null and AfterAssignModbusDevice is not raised.
    /// </summary>
    private void AssociateUnassociateModbus(Guid modbusManagerDeviceId)
    {
      if (ModbusDevice != null)
      {
        ModbusDevice.IsActive = false;

        BeforeUnassignModbusDevice?.Invoke(this, EventArgs.Empty);
        if (ModbusDevice is ISerialModbusDevice serialModbusDevice)
        {
          serialModbusDevice.SendDataFrameToDevice -= ModbusSerialDevice_OnSendDataFrameToDevice;
        }

        modbusManager.ModbusDevices.DeleteModbusDevice(ModbusDevice.Id);
        ModbusDevice = null;
      }

      if (modbusManagerDeviceId != Guid.Empty &&
          Id != Guid.Empty)
      {
        var modbusDevice = modbusManager.Factory.
          CreateSerialModbusDevice(Id,
            modbusManagerDeviceId,
            managedDevice != null ? managedDevice.DisplayName : A.OPS.K(184961),
            BusId,
            serialInterface?.Device != null ? serialInterface.Device.ID : Guid.Empty);

        if (modbusManager.ModbusDevices.AddModbusDevice(modbusDevice))
        {
          ModbusDevice = modbusDevice;

          if (ModbusDevice is ISerialModbusDevice serialModbusDevice)
          {
            serialModbusDevice.SendDataFrameToDevice += ModbusSerialDevice_OnSendDataFrameToDevice;
          }

          AfterAssignModbusDevice?.Invoke(this, EventArgs.Empty);

          // This is checked again because AfterAssignModbusDevice handlers run before this point.
          if (ModbusDevice != null)
          {
            ModbusDevice.SetCanDoValueProcessing(canDoValueProcessing,
              override_60000_refreshTimeInMilliseconds);
            ModbusDevice.IsActive = IsActive;
            UpdateRefreshTime();
          }
        }
      }
    }

    /// <summary>
    /// Keeps the Modbus device's name in step with the managed device and raises PropertyChanged
    /// through DisplayName.
    /// </summary>
    private void ManagedDevice_OnDisplayNameChanged(object source, ValueChangedEventArgs<string> e)
    {
      if (ModbusDevice != null)
      {
        ModbusDevice.Name = e.NewValue;
      }

      DisplayName = e.NewValue;
    }

    private void ModbusSerialDevice_OnSendDataFrameToDevice(object source, DataFameEventArgs e)
    {
      // Each outgoing frame is sent on port 0, the same port that SerialInterface_OnDataReceived
      // accepts.
      serialInterface?.SendData(0,
        e.DataFrameBytes,
        20u,
        256u,
        0u);
    }

    private void SerialInterface_OnDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      // Data from any other port, or received while no serial Modbus device exists, is ignored.
      if (ModbusDevice is ISerialModbusDevice serialModbusDevice &&
          e.Port == 0)
      {
        serialModbusDevice.ReceiveDataFrameFromDevice(e.Buffer);
      }
    }
  }
}
