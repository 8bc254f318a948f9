namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// Which instances of DALI-2 input devices a block listens to: one instance type (numbered as
	/// in IEC 62386-103) or, with InputDevice, every instance of the device.
	/// </summary>
	public enum DaliInputInstanceTypeFilter : byte
	{
		Generic = 0,
		PushButton = 1,
		AbsoluteInput = 2,
		OccupancySensor = 3,
		LightSensor = 4,
		InputDevice = 32
	}
}
