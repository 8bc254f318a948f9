using System;
using Newtonsoft.Json.Linq;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
	/// <summary>
	/// A SymplTrace controller of a device of the show: it switches a light and a relay, sends its
	/// sensor values as they change and the tracking tags it detects.
	/// </summary>
	public interface ISymplTraceController : ISymplTraceInterface
	{
		event EventHandler<ValueEventArgs<SymplTraceSensorData>> SensorDataTransmitted;

		/// <summary>
		/// A tracking tag was detected; the value is the detection as the controller reports it.
		/// </summary>
		event EventHandler<ValueEventArgs<JObject>> TrackingTagDetectionTransmitted;

		/// <summary>
		/// Sends every current sensor value once more (through SensorDataTransmitted).
		/// </summary>
		void UpdateAllSensorData();

		void SetLightValue(double value);

		void SetRelayState(RelayState state);
	}
}
