/*
 * Event data that carries one ExternalModbusDevice, set once at construction and read-only
 * afterwards.
 */
using System;

namespace SympholightCore.Modbus
{
  public class ExternalModbusDeviceEventArgs : EventArgs
  {
    public readonly ExternalModbusDevice ModbusDevice;

    public ExternalModbusDeviceEventArgs(ExternalModbusDevice modbusDevice)
    {
      ModbusDevice = modbusDevice;
    }
  }
}
