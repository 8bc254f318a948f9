using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The system device types of the Sympl nodes (ENet2 controllers), one per model; the model
	/// identifier is the field's name.
	/// </summary>
	public static class SymplNodeTypes
	{
		public static readonly SystemDeviceType SymplBridge = Create("SymplBridge", "Sympl Bridge");

		public static readonly SystemDeviceType SymplDali = Create("SymplDali", "Sympl DALI");

		public static readonly SystemDeviceType SymplDmx = Create("SymplDmx", "Sympl DMX");

		public static readonly SystemDeviceType SymplEpix = Create("SymplEpix", "Sympl ePix");

		public static readonly SystemDeviceType SymplEssential = Create("SymplEssential", "Sympl Essential");

		public static readonly SystemDeviceType SymplEssential2 = Create("SymplEssential2", "Sympl Essential 2");

		public static readonly SystemDeviceType SymplFastDmx = Create("SymplFastDmx", "Sympl Fast DMX");

		public static readonly SystemDeviceType SymplInput = Create("SymplInput", "Sympl Input");

		public static readonly SystemDeviceType SymplPixel = Create("SymplPixel", "Sympl Pixel");

		public static readonly SystemDeviceType SymplProDmx = Create("SymplProDmx", "Sympl Pro DMX");

		public static readonly SystemDeviceType SymplProEpix = Create("SymplProEpix", "Sympl Pro ePix");

		public static readonly SystemDeviceType SymplPure = Create("SymplPure", "Sympl Pure");

		public static readonly SystemDeviceType SymplPureSalesSample = Create("SymplPureSalesSample", "Sympl Pure (sales sample)");

		public static readonly SystemDeviceType SymplRelay = Create("SymplRelay", "Sympl Relay");

		public static readonly SystemDeviceType SymplSerial = Create("SymplSerial", "Sympl Serial");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
