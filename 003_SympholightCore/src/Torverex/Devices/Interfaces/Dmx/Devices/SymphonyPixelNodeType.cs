using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Pixel node (model SymplPixel); SymplNodeTypes.SymplPixel is its instance.
	/// </summary>
	public sealed class SymphonyPixelNodeType : SystemDeviceType
	{
		public SymphonyPixelNodeType()
			: base("Torverex", null, "Sympl Pixel", null, "SymplPixel", false, null, null)
		{
		}
	}
}
