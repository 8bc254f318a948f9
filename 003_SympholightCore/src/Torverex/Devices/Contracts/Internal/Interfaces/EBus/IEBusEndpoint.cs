using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// An endpoint on an eBus line (a Glasstouch panel): its keys, jog wheel and infrared receiver
	/// report through events, and its LEDs are set all at once.
	/// </summary>
	public interface IEBusEndpoint
	{
		event EventHandler<EBusEndpointEventArgs> KeyPressed;

		event EventHandler<EBusEndpointEventArgs> KeyReleased;

		event EventHandler<EBusEndpointEventArgs> JogModified;

		event EventHandler<EBusEndpointEventArgs> InfraredReceived;

		/// <summary>
		/// Sets the LEDs; index i of <paramref name="ledStates"/> is LED i.
		/// </summary>
		void SetLedState(EBusLedState[] ledStates);
	}
}
