using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Bridge node (model SymplBridge); SymplNodeTypes.SymplBridge is its instance.
	/// </summary>
	public sealed class SymphonyBridgeNodeType : SystemDeviceType
	{
		public SymphonyBridgeNodeType()
			: base("Torverex", null, "Sympl Bridge", null, "SymplBridge", false, null, null)
		{
		}
	}
}
