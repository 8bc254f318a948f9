using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The colour type of the ballast (IEC 62386-209) a show's colour set-up drives.
	/// </summary>
	public static class DaliBallastColorConvert
	{
		public static DaliBallastColorType ConvertToDaliBallastColorType(DaliBallastColor color)
		{
			switch (color)
			{
				case DaliBallastColor.None:
				case DaliBallastColor.Monochrome:
					return DaliBallastColorType.None;
				case DaliBallastColor.MirekSingleCCT:
					return DaliBallastColorType.MirekOnly;
				case DaliBallastColor.ColorTemperature:
				case DaliBallastColor.KelvinSingleCCT:
				case DaliBallastColor.ColorTc:
				case DaliBallastColor.MirekHSL:
					return DaliBallastColorType.Temperature;
				case DaliBallastColor.Xy:
					return DaliBallastColorType.XY;
				case DaliBallastColor.RGB:
					return DaliBallastColorType.Rgb;
				case DaliBallastColor.RGBW:
				case DaliBallastColor.ColorRGBW:
				case DaliBallastColor.HslRgbw:
				case DaliBallastColor.HslRgbw4:
				case DaliBallastColor.RGBWW:
					return DaliBallastColorType.Rgbw;
				case DaliBallastColor.ColorRGBWA:
					return DaliBallastColorType.Rgbwa;
				case DaliBallastColor.Rgbwaf:
				case DaliBallastColor.RGBCCT:
				case DaliBallastColor.PrimaryN:
					return DaliBallastColorType.Rgbwaf;
				default:
					return DaliBallastColorType.Undefined;
			}
		}
	}
}
