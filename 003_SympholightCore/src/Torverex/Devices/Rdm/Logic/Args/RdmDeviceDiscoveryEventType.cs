namespace Torverex.Devices.Rdm.Logic.Args
{
	public enum RdmDeviceDiscoveryEventType
	{
		/// <summary>A device was found on a port.</summary>
		Discovered,

		/// <summary>A device known on a port did not answer the discovery or its port is gone.</summary>
		DeviceRemoved,

		/// <summary>The discovery of a controller's ports has ended.</summary>
		Finished
	}
}
