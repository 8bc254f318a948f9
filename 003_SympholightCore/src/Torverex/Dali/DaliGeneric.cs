using System;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Dali
{
	/// <summary>
	/// The arithmetic of DALI values: arc power levels and percentages of light output (IEC
	/// 62386-102), colour temperatures in mirek (IEC 62386-209), and bit tests.
	/// </summary>
	public static class DaliGeneric
	{
		/// <summary>
		/// The highest arc power level; 255 is MASK ("no level").
		/// </summary>
		public const byte MaxArcLevel = 254;

		public const byte Mask = 255;

		/// <summary>
		/// The percentage a settings level stands for where 255 (MASK) means "no level": -1.
		/// </summary>
		public const double NoLevelPercent = -1;

		/// <summary>
		/// The light output of arc power level <paramref name="value"/> on the standard logarithmic
		/// curve: 0 is off, 1 is 0.1 %, 254 is 100 %. With <paramref name="maskIsNoLevel"/> (power-on
		/// and system failure levels, scene levels) 255 gives -1; otherwise it counts as 254.
		/// </summary>
		public static double ConvertArcLogarithmicByteToPercent(byte value, bool maskIsNoLevel)
		{
			return ConvertArcByteToPercent(DaliBallastDimmingCurveType.Logarithmic, value, maskIsNoLevel);
		}

		/// <summary>
		/// The light output of arc power level <paramref name="value"/> on the ballast's curve (see
		/// <see cref="ConvertArcLogarithmicByteToPercent"/>); the linear curve is value / 254.
		/// </summary>
		public static double ConvertArcByteToPercent(DaliBallastDimmingCurveType curve, byte value, bool maskIsNoLevel)
		{
			if (value == Mask)
			{
				if (maskIsNoLevel)
					return NoLevelPercent;

				value = MaxArcLevel;
			}

			if (value == 0)
				return 0;

			if (curve == DaliBallastDimmingCurveType.Linear)
				return value * 100.0 / MaxArcLevel;

			return Math.Pow(10, (value - 1) / (253.0 / 3.0) - 1);
		}

		/// <summary>
		/// The arc power level nearest to <paramref name="percent"/> light output on the curve: 0 %
		/// is off (0), any other output is at least level 1, 100 % and above are 254. With
		/// <paramref name="maskIsNoLevel"/> a negative percentage is MASK (255); otherwise it is off.
		/// </summary>
		public static byte ConvertArcPercentToByte(DaliBallastDimmingCurveType curve, double percent, bool maskIsNoLevel)
		{
			if (percent < 0 || double.IsNaN(percent))
				return maskIsNoLevel ? Mask : (byte) 0;

			if (percent == 0)
				return 0;

			if (percent >= 100)
				return MaxArcLevel;

			double level = curve == DaliBallastDimmingCurveType.Linear
				? percent * MaxArcLevel / 100.0
				: 1 + (Math.Log10(percent) + 1) * (253.0 / 3.0);
			return (byte) Math.Max(1, Math.Min(MaxArcLevel, Math.Round(level, MidpointRounding.AwayFromZero)));
		}

		/// <summary>
		/// The light output of the arc power level above the one nearest to <paramref name="percent"/>
		/// on the logarithmic curve (a DALI value stepped up); 100 % stays.
		/// </summary>
		public static double GetNextPercentage(double percent)
		{
			var level = ConvertArcPercentToByte(DaliBallastDimmingCurveType.Logarithmic, percent, false);
			return ConvertArcLogarithmicByteToPercent((byte) Math.Min(MaxArcLevel, level + 1), false);
		}

		/// <summary>
		/// The light output of the arc power level below the one nearest to <paramref name="percent"/>
		/// on the logarithmic curve (a DALI value stepped down); off stays.
		/// </summary>
		public static double GetPrevPercentage(double percent)
		{
			var level = ConvertArcPercentToByte(DaliBallastDimmingCurveType.Logarithmic, percent, false);
			return ConvertArcLogarithmicByteToPercent((byte) Math.Max(0, level - 1), false);
		}

		/// <summary>
		/// The colour temperature <paramref name="kelvin"/> in mirek (1 000 000 / K), as DALI
		/// colour control gear takes it; 0 K gives 0.
		/// </summary>
		public static uint KelvinToMirek(uint kelvin)
		{
			return kelvin == 0 ? 0 : (uint) Math.Round(1000000.0 / kelvin, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// The colour temperature <paramref name="mirek"/> in kelvin; 0 mirek gives 0.
		/// </summary>
		public static uint MirekToKelvin(uint mirek)
		{
			return mirek == 0 ? 0 : (uint) Math.Round(1000000.0 / mirek, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Whether bit <paramref name="bit"/> (0 the lowest) of <paramref name="value"/> is set.
		/// </summary>
		public static bool IsBitSet(int value, int bit)
		{
			return (value & (1 << bit)) != 0;
		}

		/// <summary>
		/// The value held within min and max.
		/// </summary>
		public static T Limit<T>(T min, T max, T value) where T : IComparable<T>
		{
			if (value.CompareTo(min) < 0)
				return min;
			return value.CompareTo(max) > 0 ? max : value;
		}

		/// <summary>
		/// Limits <paramref name="value"/> to the range <paramref name="min"/>..<paramref name="max"/>.
		/// </summary>
		public static double CorrectValueByMinMax(double value, double min, double max)
		{
			return Math.Max(min, Math.Min(max, value));
		}

		/// <summary>
		/// One word of four colour channels: white in the top byte (where an ARGB word has alpha),
		/// then red, green and blue.
		/// </summary>
		public static uint RgbwToUInt(byte r, byte g, byte b, byte w)
		{
			return (uint) (w << 24 | r << 16 | g << 8 | b);
		}

		/// <summary>
		/// One word of an AHSL colour: alpha in the top byte, then hue, saturation and lightness,
		/// each channel a byte.
		/// </summary>
		public static uint AhslToUInt(byte a, byte h, byte s, byte l)
		{
			return (uint) (a << 24 | h << 16 | s << 8 | l);
		}

		/// <summary>
		/// The word of a single level: white light (all channels at <paramref name="value"/>) or only
		/// red.
		/// </summary>
		public static uint RgbwToUInt(byte value, bool isWhite)
		{
			return isWhite ? RgbwToUInt(value, value, value, value) : RgbwToUInt(value, 0, 0, 0);
		}

		/// <summary>
		/// The channels of a word made by <see cref="RgbwToUInt(byte, byte, byte, byte)"/> (alpha or
		/// white first).
		/// </summary>
		public static void UIntToArgb(uint value, out byte a, out byte r, out byte g, out byte b)
		{
			a = (byte) (value >> 24);
			r = (byte) (value >> 16);
			g = (byte) (value >> 8);
			b = (byte) value;
		}

		/// <summary>
		/// Red, green and blue (0..1) of a colour given by hue, saturation and value (brightness),
		/// each 0..1: value 1 is the full colour, saturation 0 is white (grey); white is the part
		/// all three share.
		/// </summary>
		public static void HslToRgbw(double hue, double saturation, double value, out double r, out double g, out double b, out double w)
		{
			hue = (CorrectValueByMinMax(hue, 0, 1) * 6) % 6;
			saturation = CorrectValueByMinMax(saturation, 0, 1);
			value = CorrectValueByMinMax(value, 0, 1);
			double c = value * saturation;
			double x = c * (1 - Math.Abs(hue % 2 - 1));
			double m = value - c;
			switch ((int) hue)
			{
				case 0: r = c; g = x; b = 0; break;
				case 1: r = x; g = c; b = 0; break;
				case 2: r = 0; g = c; b = x; break;
				case 3: r = 0; g = x; b = c; break;
				case 4: r = x; g = 0; b = c; break;
				default: r = c; g = 0; b = x; break;
			}

			r += m;
			g += m;
			b += m;
			w = Math.Min(r, Math.Min(g, b));
		}

		/// <summary>
		/// The RGB word (see <see cref="RgbwToUInt(byte, byte, byte, byte)"/>, no white) of hue in
		/// degrees and saturation and value in percent.
		/// </summary>
		public static uint HslPercentToRgb(double hue, double saturation, double value)
		{
			HslToRgbw(hue / 360.0, saturation / 100.0, value / 100.0, out double r, out double g, out double b, out _);
			return RgbwToUInt((byte) Math.Round(r * 255), (byte) Math.Round(g * 255), (byte) Math.Round(b * 255), 0);
		}

		/// <summary>
		/// The ARGB word of the light of a black body at <paramref name="kelvin"/> (1000 K to 40000 K;
		/// an approximation of its colour) at arc level <paramref name="level"/> (254 is full).
		/// </summary>
		public static uint BlackBodyColorTemperatureKelvinToArgb(uint kelvin, byte level)
		{
			double t = CorrectValueByMinMax(kelvin, 1000, 40000) / 100.0;
			double r = t <= 66 ? 255 : 329.698727446 * Math.Pow(t - 60, -0.1332047592);
			double g = t <= 66 ? 99.4708025861 * Math.Log(t) - 161.1195681661 : 288.1221695283 * Math.Pow(t - 60, -0.0755148492);
			double b = t >= 66 ? 255 : t <= 19 ? 0 : 138.5177312231 * Math.Log(t - 10) - 305.0447927307;
			double scale = Math.Min(level, MaxArcLevel) / (double) MaxArcLevel;
			return RgbwToUInt(Channel(r, scale), Channel(g, scale), Channel(b, scale), 0xFF);
		}

		/// <summary>
		/// Splits the event value of an occupancy sensor instance into its flags, one bit each from
		/// bit 0 up, in the order of the out parameters.
		/// </summary>
		public static void GetInputOccupancyEventValues(ushort eventValue, out bool isOccupied, out bool statusFunctional, out bool lampFailure,
			out bool ballastFailure, out bool missingShortAddress, out bool notPresent, out bool ignoredHoldTime)
		{
			isOccupied = (eventValue & 0x01) != 0;
			statusFunctional = (eventValue & 0x02) != 0;
			lampFailure = (eventValue & 0x04) != 0;
			ballastFailure = (eventValue & 0x08) != 0;
			missingShortAddress = (eventValue & 0x10) != 0;
			notPresent = (eventValue & 0x20) != 0;
			ignoredHoldTime = (eventValue & 0x40) != 0;
		}

		/// <summary>
		/// Splits the event value of a push button instance into its flags, one bit each from bit 0
		/// up, in the order of the out parameters.
		/// </summary>
		public static void GetInputPushButtonEventValues(ushort eventValue, out bool isActive, out bool isToggleMode, out bool isDoubleClickDetected,
			out bool isShortPressDetected, out bool isLongPressDetected, out bool isLongPressFinished, out bool isLongRepeatTimerExpired,
			out bool isFreeProgrammableExpired, out bool isPresent)
		{
			isActive = (eventValue & 0x001) != 0;
			isToggleMode = (eventValue & 0x002) != 0;
			isDoubleClickDetected = (eventValue & 0x004) != 0;
			isShortPressDetected = (eventValue & 0x008) != 0;
			isLongPressDetected = (eventValue & 0x010) != 0;
			isLongPressFinished = (eventValue & 0x020) != 0;
			isLongRepeatTimerExpired = (eventValue & 0x040) != 0;
			isFreeProgrammableExpired = (eventValue & 0x080) != 0;
			isPresent = (eventValue & 0x100) != 0;
		}

		private static byte Channel(double value, double scale)
		{
			return (byte) Math.Round(CorrectValueByMinMax(value, 0, 255) * scale);
		}
	}
}
