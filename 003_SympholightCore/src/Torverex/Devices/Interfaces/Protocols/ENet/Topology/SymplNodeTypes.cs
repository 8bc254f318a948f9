using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dmx.Devices;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device types of the Sympl nodes (ENet2 controllers), one per model; the model
	/// identifier is the field's name.
	/// </summary>
	public static class SymplNodeTypes
	{
		public static readonly SystemDeviceType SymplBridge = new SymphonyBridgeNodeType();

		public static readonly SystemDeviceType SymplDali = Create("SymplDali", "Sympl DALI");

		public static readonly SystemDeviceType SymplDmx = new SymphonyDmxNodeType();

		public static readonly SystemDeviceType SymplEpix = new SymphonyEpixNodeType();

		public static readonly SystemDeviceType SymplEssential = new SymphonyEssentialNodeType();

		public static readonly SystemDeviceType SymplEssential2 = new SymphonyEssential2NodeType();

		public static readonly SystemDeviceType SymplFastDmx = new SymphonyFastDmxNodeType();

		public static readonly SystemDeviceType SymplInput = Create("SymplInput", "Sympl Input");

		public static readonly SystemDeviceType SymplPixel = new SymphonyPixelNodeType();

		public static readonly SystemDeviceType SymplProDmx = new SymphonyProDmxNodeType();

		public static readonly SystemDeviceType SymplProEpix = new SymphonyProEpixNodeType();

		public static readonly SystemDeviceType SymplPure = new SymphonyPureNodeType();

		public static readonly SystemDeviceType SymplPureSalesSample = Create("SymplPureSalesSample", "Sympl Pure (sales sample)");

		public static readonly SystemDeviceType SymplRelay = Create("SymplRelay", "Sympl Relay");

		public static readonly SystemDeviceType SymplSerial = Create("SymplSerial", "Sympl Serial");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
