using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali.Topology
{
	/// <summary>
	/// A DALI line port of a controller, the master of a DALI line.
	/// </summary>
	public static class DaliLineOutputBusInterface
	{
		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(DaliLineOutputBusInterface));
	}
}
