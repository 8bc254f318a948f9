namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model
{
	/// <summary>
	/// How the colour of a DALI ballast (colour control gear, IEC 62386-209) is controlled: not at
	/// all, by colour temperature, by primaries or by CIE 1931 coordinates, and the simulated kinds.
	/// </summary>
	public enum DaliBallastColorType
	{
		Undefined,
		None,
		Temperature,
		MirekOnly,
		ExtendedTemperature,
		ExtendedTemperatureAndCycleMethod,
		CwTunable,
		XY,
		Rgb,
		Rgbw,
		Rgba,
		Rgbwa,
		Rgbaf,
		Rgbwaf,
		RgbCIE1931,
		RgbwCIE1931,
		RgbGel,
		HueAndSaturation,
		HueSaturation,
		SimulatorDualWhite,
		SimulatorHsi,
		SimulatorHsv,
		SimulatorTunableWhite,
		SimulatorWarmWhite
	}
}
