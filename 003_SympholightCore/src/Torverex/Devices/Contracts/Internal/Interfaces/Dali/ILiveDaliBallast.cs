using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A ballast (control gear) found on a DALI line, with the values it reported. Levels are in
	/// percent, colour temperatures in Kelvin.
	/// </summary>
	public interface ILiveDaliBallast : ILiveDaliDevice
	{
		DaliBallastDimmingCurveType DimmingCurve { get; }

		double TargetLevel { get; }

		double MinLevel { get; }

		double MaxLevel { get; }

		double PowerOnLevel { get; }

		double SystemFailureLevel { get; }

		DaliBallastFadeTime FadeTime { get; }

		DaliBallastFadeRate FadeRate { get; }

		DaliBallastMemberOfGroups MemberOfGroups { get; }

		int TargetColorTemperatureKelvin { get; }

		int MinColorTemperatureKelvin { get; }

		int MaxColorTemperatureKelvin { get; }

		/// <summary>
		/// The ballast supports the dimming curves of device type 6 (LED modules).
		/// </summary>
		bool IsDt6DimmingCurveSupport { get; }

		/// <summary>
		/// The ballast supports colour temperature (device type 8, Tc).
		/// </summary>
		bool IsDt8ColorTemperatureSupport { get; }

		/// <summary>
		/// The ballast supports RGB colour (device type 8, RGBWAF).
		/// </summary>
		bool IsDt8ColorRgbSupport { get; }

		/// <summary>
		/// The ballast's values can be changed live: it is online and its values were read.
		/// </summary>
		bool IsLivePropertyEditable { get; }

		void SetBallastTargetLevel(double percent);

		void SetBallastMinLevel(double percent);

		void SetBallastMaxLevel(double percent);

		void SetBallastPowerOnLevel(double percent);

		void SetBallastSystemFailureLevel(double percent);

		void SetBallastDimmingCurve(DaliBallastDimmingCurveType dimmingCurve);

		void SetBallastFadeTime(DaliBallastFadeTime fadeTime);

		void SetBallastFadeRate(DaliBallastFadeRate fadeRate);

		void SetIsMemberOfGroups(DaliBallastMemberOfGroups groups);

		void SetDt6DimmingCurveSupport(bool support);

		void SetDt8ColorTemperatureSupport(bool support);

		void SetDt8ColorRgbSupport(bool support);

		void SetBallastTargetColorTemperatureKelvin(int kelvin);

		void SetBallastMinColorTemperatureKelvin(int kelvin);

		void SetBallastMaxColorTemperatureKelvin(int kelvin);
	}
}
