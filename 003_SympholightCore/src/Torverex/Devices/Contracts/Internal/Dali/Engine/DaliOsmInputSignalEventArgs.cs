using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;

namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// An input signal of a device of the OSM protocol (a button, presence or light sensor), its
	/// push value telling what the button did.
	/// </summary>
	public class DaliOsmInputSignalEventArgs : DaliInputSignalEventArgs
	{
		public DaliOsmInputSignalEventArgs(Guid lineEngineId, Guid deviceId, ushort eventValue, ulong value, ulong valueMin, ulong valueMax, byte resolution,
			PushValueType pushValue)
			: base(lineEngineId, deviceId, DaliProtocolType.DaliOsm, eventValue, value, valueMin, valueMax, resolution, pushValue)
		{
		}

		/// <summary>
		/// What the signal carries: a reading (no push value) or what a button did.
		/// </summary>
		public enum InputSignalType
		{
			Value,
			Push
		}

		public InputSignalType SignalType => PushValue == PushValueType.None ? InputSignalType.Value : InputSignalType.Push;
	}
}
