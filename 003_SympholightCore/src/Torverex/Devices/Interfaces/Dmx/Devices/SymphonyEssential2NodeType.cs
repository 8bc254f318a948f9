using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Essential 2 node (model SymplEssential2); SymplNodeTypes.SymplEssential2 is its instance.
	/// </summary>
	public sealed class SymphonyEssential2NodeType : SystemDeviceType
	{
		public SymphonyEssential2NodeType()
			: base("Torverex", null, "Sympl Essential 2", null, "SymplEssential2", false, null, null)
		{
		}
	}
}
