using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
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

		/// <summary>
		/// The DALI gateway: a master port of a DALI line (one; the model's real count is in no file).
		/// </summary>
		public static readonly SystemDeviceType SymplDali = Create("SymplDali", "Sympl DALI", new BusInterfaceDescriptor("DALI 1", DaliLineOutputBusInterface.Type));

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

		/// <summary>
		/// The serial node: the master port of an RS-485 line (one; the model's real count is in no file).
		/// </summary>
		public static readonly SystemDeviceType SymplSerial = Create("SymplSerial", "Sympl Serial", new BusInterfaceDescriptor("RS-485 1", SerialRs485MasterBusInterface.Type));

		private static SystemDeviceType Create(string modelId, string displayName, params object[] descriptors)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, descriptors, null);
		}
	}
}
