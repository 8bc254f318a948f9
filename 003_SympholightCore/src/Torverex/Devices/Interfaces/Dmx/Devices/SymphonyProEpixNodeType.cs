using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Pro ePix node (model SymplProEpix); SymplNodeTypes.SymplProEpix is its instance.
	/// </summary>
	public sealed class SymphonyProEpixNodeType : SystemDeviceType
	{
		public SymphonyProEpixNodeType()
			: base("Torverex", null, "Sympl Pro ePix", null, "SymplProEpix", false, null, null)
		{
		}
	}
}
