using System;
using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput
{
	/// <summary>
	/// The digital inputs of a device.
	/// </summary>
	public interface IDigitalInputInterface : IFunctionalInterface
	{
		int InputCount { get; }

		/// <summary>
		/// The state of all inputs: bit i is input i (input 1 is bit 0).
		/// </summary>
		int Bitmask { get; }

		event EventHandler<DigitalInputChangedEventArgs> DigitalInputChanged;
	}
}
