namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// Kind of live device, after the protocol it is reached by.
	/// </summary>
	public enum LiveDeviceType
	{
		Unknown = 0,
		ENet1,
		ENet2Legacy,
		ENet2Sympl,
		ENET2,
		ENet2Sympholight = ENET2,
		ENet2RenderEngine,

		/// <summary>
		/// A device on a DALI line (ballast or input device).
		/// </summary>
		Dali,
		DaliDevice = Dali,
		/// <summary>
		/// A TI USB interface (LCE) connected to this computer.
		/// </summary>
		TiUsb,
		SymplTraceController,
		SymplTraceSensor
	}
}
