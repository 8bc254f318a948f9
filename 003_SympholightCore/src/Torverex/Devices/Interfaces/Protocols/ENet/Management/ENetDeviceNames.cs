using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// Names of the kinds of ENet devices, for logs.
	/// </summary>
	public static class ENetDeviceNames
	{
		public static string GetDeviceTypeName(IManagedENetInterface managedInterface)
		{
			return managedInterface.DeviceType + " " + managedInterface.ENetDeviceType;
		}
	}
}
