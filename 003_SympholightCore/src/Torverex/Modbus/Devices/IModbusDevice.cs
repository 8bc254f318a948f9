using System;
using Torverex.Modbus.Devices.Values;

namespace Torverex.Modbus.Devices
{
	/// <summary>
	/// A Modbus device of the manager: its config's values, read while it is active.
	/// </summary>
	public interface IModbusDevice
	{
		Guid Id { get; }

		string Name { get; set; }

		Guid DeviceConfigId { get; }

		bool IsActive { get; set; }

		ModbusValues ModbusValues { get; }

		event EventHandler<IModbusValueChangedEventArgs> ModbusValueChanged;

		/// <summary>
		/// Reads every readable value again at the next poll, whatever its refresh time.
		/// </summary>
		void ReUpdateAllValues();

		/// <summary>
		/// Switches the reading and writing of values on or off; overrideRefreshTimeInMilliseconds,
		/// when above 0, is used for the values otherwise read once a minute or less often.
		/// </summary>
		void SetCanDoValueProcessing(bool canDoValueProcessing, long overrideRefreshTimeInMilliseconds);
	}
}
