using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Contracts.Internal.Devices;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// Runs one DALI line: its tasks (scan, addressing) and the commands for its devices, on an
	/// engine thread of its own, through the DALI interface the line is connected to.
	/// </summary>
	public interface IDaliLineEngine : INotifyPropertyChanged
	{
		Guid Id { get; }

		string DisplayName { get; set; }

		DaliLineInputType LineInputType { get; set; }

		/// <summary>
		/// The interface of the controller the line is on, and the line's number there.
		/// </summary>
		IDaliInterface Interface { get; set; }

		/// <summary>
		/// Setting a task starts it (when connected); Stop ends the running one.
		/// </summary>
		TaskManageType TaskManageMode { get; set; }

		event EventHandler<DaliDevicesEventArgs> DevicesChanged;

		event EventHandler<DaliLineEngineEventArgs> LineEngineChanged;

		/// <summary>
		/// A property of a device of the line changed (a value read or an event sent by it).
		/// </summary>
		event EventHandler<DaliDevicePropertyEventArgs> DevicePropertyChanged;

		/// <summary>
		/// Devices without a short address answer on the line (true) or no longer (false).
		/// </summary>
		event EventHandler<bool> UnaddressedDevicesPresentChanged;

		/// <summary>
		/// An input device of the line sent an event.
		/// </summary>
		event EventHandler<DaliInputSignalEventArgs> DeviceInputSignal;

		/// <summary>
		/// Input devices of the line answer in a way the line can't use (handled as truncated
		/// groups).
		/// </summary>
		bool HasInvalidInputDevices { get; }

		/// <summary>
		/// Whether the engine thread runs.
		/// </summary>
		DaliThreadState ThreadState { get; }

		void StartEngineThread();

		void StopEngineThread();

		/// <summary>
		/// The line is reachable as line lineNo of the interface.
		/// </summary>
		void Connect(byte lineNo);

		void Disconnect();

		void ExecuteDeviceInstantCommand(DaliInstantDeviceCommand command);

		/// <summary>
		/// The device at the address is the system device deviceId, of the given type, with these
		/// settings (written to the device) and, for an input device, these instances.
		/// </summary>
		void AssignDeviceConfig(DaliProtocolType protocolType, byte shortAddress, byte instanceNo, Guid deviceId, DaliDeviceType deviceType,
			Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> inputInstances, List<DaliKeyValuePair> keyValues);

		void RemoveDeviceConfig(DaliProtocolType protocolType, byte shortAddress, byte instanceNo);

		/// <summary>
		/// The device at the short address loses its short address.
		/// </summary>
		void DeleteRealDeviceShortAddress(DaliProtocolType protocolType, byte shortAddress);

		void ModifyRealDeviceShortAddress(DaliProtocolType protocolType, byte oldShortAddress, byte newShortAddress);

		/// <summary>
		/// Asks the device at the short address again whether it is there.
		/// </summary>
		void RescanRealDevice(DaliProtocolType protocolType, byte shortAddress);

		/// <summary>
		/// Sets the device at the short address back to its reset values.
		/// </summary>
		void ResetRealDevice(DaliProtocolType protocolType, byte shortAddress);

		/// <summary>
		/// Forgets the device at the short address (until a scan finds it again).
		/// </summary>
		void RemoveRealDevice(DaliProtocolType protocolType, byte shortAddress);
	}
}
