using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler XT2 ENet controller (model ButlerXt2); LegacyENetControllerTypes.ButlerXt2 is its instance.
	/// </summary>
	public sealed class eNetController2XtType : SystemDeviceType
	{
		public eNetController2XtType()
			: base("Torverex", null, "Butler XT2", null, "ButlerXt2", false, null, null)
		{
		}
	}
}
