using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device types of the older ENet controllers (Butler family, Eth2Dali), one per
	/// model; the model identifier is the field's name.
	/// </summary>
	public static class LegacyENetControllerTypes
	{
		public static readonly SystemDeviceType ButlerClassic = new eNetControllerType();

		public static readonly SystemDeviceType ButlerPro = new eNetControllerProType();

		public static readonly SystemDeviceType ButlerProepix = new eNetControllerProEpixType();

		public static readonly SystemDeviceType ButlerS2 = new eNetControllerS2Type();

		public static readonly SystemDeviceType ButlerXt = new eNetControllerXtType();

		public static readonly SystemDeviceType ButlerXt2 = new eNetController2XtType();

		public static readonly SystemDeviceType Eth2Dali = new Eth2DaliType();

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
