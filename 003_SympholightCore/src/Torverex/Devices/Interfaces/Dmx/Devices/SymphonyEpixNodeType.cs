using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl ePix node (model SymplEpix); SymplNodeTypes.SymplEpix is its instance.
	/// </summary>
	public sealed class SymphonyEpixNodeType : SystemDeviceType
	{
		public SymphonyEpixNodeType()
			: base("Torverex", null, "Sympl ePix", null, "SymplEpix", false, null, null)
		{
		}
	}
}
