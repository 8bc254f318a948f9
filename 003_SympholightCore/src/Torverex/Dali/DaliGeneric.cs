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
	}
}
