namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// The kind of a DALI device found on a line.
	/// </summary>
	public enum DaliDeviceType
	{
		Ballast,
		BallastPowerSupply,
		Input,
		InvalidInput,
		PushButton,
		LightSensor,
		PirSensor,
		StdInput,
		StdGeneric,
		StdPushButton,
		StdAbsolute,
		StdOccupanySensor,
		StdLightSensor
	}
}
