namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// How the colour of a DALI ballast is set up in the show. The kinds that are a colour type of
	/// the ballast itself have the number of that DaliBallastColorType (None, ColorTemperature,
	/// MirekSingleCCT, Xy, RGB, RGBW, Rgbwaf); the others are ways of driving them (see
	/// DaliBallastColorConvert).
	/// </summary>
	public enum DaliBallastColor
	{
		None = 1,
		ColorTemperature = 2,
		MirekSingleCCT = 3,
		Xy = 7,
		RGB = 8,
		RGBW = 9,
		Rgbwaf = 13,

		Monochrome = 100,
		KelvinSingleCCT,
		ColorTc,
		MirekHSL,
		HslRgbw,
		HslRgbw4,
		ColorRGBW,
		ColorRGBWA,
		RGBWW,
		RGBCCT,
		PrimaryN
	}
}
