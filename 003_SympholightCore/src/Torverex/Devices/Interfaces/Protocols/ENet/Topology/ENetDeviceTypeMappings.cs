using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device type that stands for an ENet device type in the system model (named
	/// after the ENet device type; hardwareType tells variants of one ENet type apart).
	/// </summary>
	public static class ENetDeviceTypeMappings
	{
		public static ISystemDeviceType FindSystemDeviceType(ENetDeviceType deviceType, int hardwareType)
		{
			var name = hardwareType == 0 ? deviceType.ToString() : deviceType + "." + hardwareType;
			return new ENetSystemDeviceType(name);
		}

		/// <summary>
		/// True for the system device types that stand for ENet device types (controllers).
		/// </summary>
		public static bool IsENetDeviceType(ISystemDeviceType systemDeviceType)
		{
			var name = systemDeviceType?.Name;
			if (string.IsNullOrEmpty(name))
				return false;

			var dot = name.IndexOf('.');
			return System.Enum.TryParse<ENetDeviceType>(dot < 0 ? name : name.Substring(0, dot), out var deviceType)
			       && deviceType != ENetDeviceType.Unspecified;
		}

		private sealed class ENetSystemDeviceType : ISystemDeviceType
		{
			public ENetSystemDeviceType(string name)
			{
				Name = name;
			}

			public string Name { get; }

			public string Manufacturer => string.Empty;

			public string DisplayName => Name;

			public Torverex.Devices.Contracts.Internal.Configuration.Descriptors.ILayoutDescriptor LayoutDescriptor => null;
		}
	}
}
