namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// The type of an instance of a DALI input device: the instance types of IEC 62386-103
	/// (generic 0, push button 1, absolute input 2, occupancy sensor 3, light sensor 4), and the
	/// names the polled (manufacturer) input devices use for them.
	/// </summary>
	public enum DaliInputInstanceType
	{
		Generic = 0,
		PushButton = 1,
		AbsoluteInput = 2,
		OccupancySensor = 3,
		LightSensor = 4,

		/// <summary>
		/// An absolute input working as a switch (on/off).
		/// </summary>
		Switch = 5,

		Button = PushButton,
		Pir = OccupancySensor,
		Light = LightSensor,
		Abstract = AbsoluteInput
	}
}
