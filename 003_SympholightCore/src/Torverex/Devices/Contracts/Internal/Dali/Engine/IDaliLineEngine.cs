using System;
using Torverex.Contracts.Internal.Devices;
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// Runs one DALI line: its tasks (scan, addressing) and the commands for its devices, on an
	/// engine thread of its own, through the DALI interface the line is connected to.
	/// </summary>
	public interface IDaliLineEngine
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

		void StartEngineThread();

		void StopEngineThread();

		/// <summary>
		/// The line is reachable as line lineNo of the interface.
		/// </summary>
		void Connect(byte lineNo);

		void Disconnect();

		void ExecuteDeviceInstantCommand(DaliInstantDeviceCommand command);
	}
}
