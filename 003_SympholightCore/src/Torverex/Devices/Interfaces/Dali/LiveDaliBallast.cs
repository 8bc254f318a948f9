using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Dali.Topology;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// A ballast (control gear) found on a DALI line, with the values the line read from it.
	/// Its values can be edited live once it is online and has told its dimming curve.
	/// </summary>
	public class LiveDaliBallast : LiveDaliDevice, ILiveDaliBallast
	{
		public LiveDaliBallast(DevicesManager devicesManager, ILiveDaliDevice parentLiveDevice, DaliDeviceAddress realDeviceAddress, IDaliLineEngine lineEngine,
			ISystemDeviceType type, StringPropertyDescriptor statusProperty, bool isCollisionDetected)
			: base(devicesManager, parentLiveDevice, realDeviceAddress, lineEngine, type, statusProperty, isCollisionDetected)
		{
		}

		public DaliBallastDimmingCurveType DimmingCurve { get; private set; } = DaliBallastDimmingCurveType.NotDefined;

		public double TargetLevel { get; private set; }

		public double MinLevel { get; private set; }

		public double MaxLevel { get; private set; }

		public double PowerOnLevel { get; private set; }

		public double SystemFailureLevel { get; private set; }

		public DaliBallastFadeTime FadeTime { get; private set; }

		public DaliBallastFadeRate FadeRate { get; private set; }

		public DaliBallastMemberOfGroups MemberOfGroups { get; private set; }

		public int TargetColorTemperatureKelvin { get; private set; }

		public int MinColorTemperatureKelvin { get; private set; }

		public int MaxColorTemperatureKelvin { get; private set; }

		public bool IsDt6DimmingCurveSupport { get; private set; }

		public bool IsDt8ColorTemperatureSupport { get; private set; }

		public bool IsDt8ColorRgbSupport { get; private set; }

		public bool IsLivePropertyEditable => IsAvailable && DimmingCurve != DaliBallastDimmingCurveType.NotDefined;

		public void SetBallastTargetLevel(double percent) { TargetLevel = percent; RaiseLivePropertyChanged(); }

		public void SetBallastMinLevel(double percent) { MinLevel = percent; RaiseLivePropertyChanged(); }

		public void SetBallastMaxLevel(double percent) { MaxLevel = percent; RaiseLivePropertyChanged(); }

		public void SetBallastPowerOnLevel(double percent) { PowerOnLevel = percent; RaiseLivePropertyChanged(); }

		public void SetBallastSystemFailureLevel(double percent) { SystemFailureLevel = percent; RaiseLivePropertyChanged(); }

		public void SetBallastDimmingCurve(DaliBallastDimmingCurveType dimmingCurve) { DimmingCurve = dimmingCurve; RaiseLivePropertyChanged(); RaiseIsLivePropertyEditableChanged(); }

		public void SetBallastFadeTime(DaliBallastFadeTime fadeTime) { FadeTime = fadeTime; RaiseLivePropertyChanged(); }

		public void SetBallastFadeRate(DaliBallastFadeRate fadeRate) { FadeRate = fadeRate; RaiseLivePropertyChanged(); }

		public void SetIsMemberOfGroups(DaliBallastMemberOfGroups groups) { MemberOfGroups = groups; RaiseLivePropertyChanged(); }

		public void SetDt6DimmingCurveSupport(bool support) { IsDt6DimmingCurveSupport = support; RaiseLivePropertyChanged(); }

		public void SetDt8ColorTemperatureSupport(bool support) { IsDt8ColorTemperatureSupport = support; RaiseLivePropertyChanged(); }

		public void SetDt8ColorRgbSupport(bool support) { IsDt8ColorRgbSupport = support; RaiseLivePropertyChanged(); }

		public void SetBallastTargetColorTemperatureKelvin(int kelvin) { TargetColorTemperatureKelvin = kelvin; RaiseLivePropertyChanged(); }

		public void SetBallastMinColorTemperatureKelvin(int kelvin) { MinColorTemperatureKelvin = kelvin; RaiseLivePropertyChanged(); }

		public void SetBallastMaxColorTemperatureKelvin(int kelvin) { MaxColorTemperatureKelvin = kelvin; RaiseLivePropertyChanged(); }
	}
}
