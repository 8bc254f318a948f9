using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device types of the older ENet controllers (Butler family, Eth2Dali), one per
	/// model; the model identifier is the field's name.
	/// </summary>
	public static class LegacyENetControllerTypes
	{
		public static readonly SystemDeviceType ButlerClassic = Create("ButlerClassic", "Butler Classic");

		public static readonly SystemDeviceType ButlerPro = Create("ButlerPro", "Butler Pro");

		public static readonly SystemDeviceType ButlerProepix = Create("ButlerProepix", "Butler Pro ePix");

		public static readonly SystemDeviceType ButlerS2 = Create("ButlerS2", "Butler S2");

		public static readonly SystemDeviceType ButlerXt = Create("ButlerXt", "Butler XT");

		public static readonly SystemDeviceType ButlerXt2 = Create("ButlerXt2", "Butler XT2");

		public static readonly SystemDeviceType Eth2Dali = Create("Eth2Dali", "Eth2Dali");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
