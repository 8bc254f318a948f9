using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Pure node (model SymplPure); SymplNodeTypes.SymplPure is its instance.
	/// </summary>
	public sealed class SymphonyPureNodeType : SystemDeviceType
	{
		public SymphonyPureNodeType()
			: base("Torverex", null, "Sympl Pure", null, "SymplPure", false, null, null)
		{
		}
	}
}
