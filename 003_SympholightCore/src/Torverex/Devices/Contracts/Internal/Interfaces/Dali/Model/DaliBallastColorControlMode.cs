namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// How a colour ballast block sends its colour: as a graphic (RGB, RGBWAF) colour, or directly
	/// as hue, saturation and level (HSL), which the AHSL command marks with a switch flag of 1.
	/// </summary>
	public enum DaliBallastColorControlMode
	{
		Graphic = 0,
		Rgb = Graphic,
		RGBWAF = Graphic,
		Direct = 1,
		Hsl = Direct
	}
}
