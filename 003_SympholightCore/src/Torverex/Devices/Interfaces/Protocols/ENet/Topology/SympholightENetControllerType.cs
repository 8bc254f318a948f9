using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device type of a Sympholight instance met over ENet (another instance of the
	/// program, or this one).
	/// </summary>
	public static class SympholightENetControllerType
	{
		public static readonly SystemDeviceType Sympholight = new SystemDeviceType("Torverex", null, "Sympholight", null, "Sympholight", false, null, null);
	}
}
