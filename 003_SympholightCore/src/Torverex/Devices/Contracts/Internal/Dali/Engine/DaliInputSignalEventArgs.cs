using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// An input device of a DALI line sent an event: its event value, the value it measured with
	/// its range and resolution, and for a push button what was done with it.
	/// </summary>
	public class DaliInputSignalEventArgs : EventArgs
	{
		public enum PushValueType
		{
			None,
			Clicked,
			KeyDown,
			KeyUp,
			Single,
			Double,
			DoubleClicked,
			Hold,
			Hold_Repeat,
			StopHold,
			Press,
			Pressed,
			Release,
			PressReleased,
			ShortPress,
			StuckShort,
			StuckLong
		}

		public DaliInputSignalEventArgs(Guid lineEngineId, Guid deviceId, DaliProtocolType protocolType, ushort eventValue, ulong value, ulong valueMin,
			ulong valueMax, byte resolution, PushValueType pushValue)
		{
			LineEngineId = lineEngineId;
			DeviceId = deviceId;
			ProtocolType = protocolType;
			EventValue = eventValue;
			Value = value;
			ValueMin = valueMin;
			ValueMax = valueMax;
			Resolution = resolution;
			PushValue = pushValue;
		}

		public Guid LineEngineId { get; }

		/// <summary>
		/// The system device the input device is assigned to (Guid.Empty if none).
		/// </summary>
		public Guid DeviceId { get; }

		public DaliProtocolType ProtocolType { get; }

		/// <summary>
		/// The event information the device sent (10 bits for DALI-2 input devices).
		/// </summary>
		public ushort EventValue { get; }

		public ulong Value { get; }

		public ulong ValueMin { get; }

		public ulong ValueMax { get; }

		/// <summary>
		/// The number of bits of the value.
		/// </summary>
		public byte Resolution { get; }

		public PushValueType PushValue { get; }
	}
}
