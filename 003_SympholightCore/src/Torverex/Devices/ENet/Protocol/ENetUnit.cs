namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Unit of a measured value.
	/// </summary>
	public enum ENetUnit : byte
	{
		None = 0,
		Celsius = 1,
		Degree = Celsius,
		DegreesCelsius = Celsius,
		Kelvin = 2
	}
}
