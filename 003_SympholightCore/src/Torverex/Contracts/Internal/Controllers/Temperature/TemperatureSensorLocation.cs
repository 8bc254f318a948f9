namespace Torverex.Contracts.Internal.Controllers.Temperature
{
	/// <summary>
	/// Where a temperature sensor of the controller sits: primary is the processor (core),
	/// secondary the chassis.
	/// </summary>
	public enum TemperatureSensorLocation
	{
		Primary = 0,
		Secondary = 1,
		Inner = 2,
		Outer = 3
	}
}
