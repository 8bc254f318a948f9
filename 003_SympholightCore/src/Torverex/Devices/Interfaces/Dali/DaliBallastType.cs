using Torverex.Dali;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The system device type of a DALI ballast (control gear) and its settings. Levels are light
	/// output in percent; their defaults are the reset values of IEC 62386-102 (maximum, power-on
	/// and system failure level 254, minimum level 1).
	/// </summary>
	public static class DaliBallastType
	{
		public static readonly DoubleAttributeDescriptor AttributeMaxLevel = new DoubleAttributeDescriptor("MaxLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, false), DaliGeneric.ConvertArcLogarithmicByteToPercent(1, false), DaliGeneric.ConvertArcLogarithmicByteToPercent(254, false));

		public static readonly AttributeDescriptor<double> AttributeMinLevel = new AttributeDescriptor<double>("MinLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(1, false));

		public static readonly AttributeDescriptor<double> AttributePowerOnLevel = new AttributeDescriptor<double>("PowerOnLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, true));

		public static readonly AttributeDescriptor<double> AttributeSystemFailureLevel = new AttributeDescriptor<double>("SystemFailureLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, true));

		/// <summary>
		/// The dimming curve (DaliBallastDimmingCurveType), the fade time and rate of the ballast.
		/// </summary>
		public static readonly AttributeDescriptor<DaliBallastDimmingCurveType> AttributeDimmingCurve = new AttributeDescriptor<DaliBallastDimmingCurveType>("DimmingCurve", DaliBallastDimmingCurveType.Logarithmic);

		public static readonly AttributeDescriptor<DaliBallastFadeTime> AttributeFadeTime = new AttributeDescriptor<DaliBallastFadeTime>("FadeTime", DaliBallastFadeTime.NoFade);

		public static readonly AttributeDescriptor<DaliBallastFadeRate> AttributeFadeRate = new AttributeDescriptor<DaliBallastFadeRate>("FadeRate", DaliBallastFadeRate.Rate45);

		/// <summary>
		/// Electric power of the ballast in watts with the light off, at minimum and at maximum
		/// level.
		/// </summary>
		public static readonly AttributeDescriptor<double> AttributeElectricPowerLightOff = new AttributeDescriptor<double>("ElectricPowerLightOff", 0.0);

		public static readonly DoubleAttributeDescriptor AttributeElectricPowerMin = new DoubleAttributeDescriptor("ElectricPowerMin", 0.0, 0.0, double.MaxValue);

		public static readonly DoubleAttributeDescriptor AttributeElectricPowerMax = new DoubleAttributeDescriptor("ElectricPowerMax", 0.0, 0.0, double.MaxValue);

		/// <summary>
		/// How the colour of the ballast is controlled, and its colour temperature range in Kelvin.
		/// </summary>
		public static readonly AttributeDescriptor<DaliBallastColor> AttributeColorType = new AttributeDescriptor<DaliBallastColor>("ColorType", DaliBallastColor.None);

		public static readonly AttributeDescriptor<int> AttributeColorTemperatureMin = new AttributeDescriptor<int>("ColorTemperatureMin", 2700);

		public static readonly AttributeDescriptor<int> AttributeColorTemperatureMax = new AttributeDescriptor<int>("ColorTemperatureMax", 6500);

		/// <summary>
		/// The 16 scenes of the ballast.
		/// </summary>
		public static readonly AttributeDescriptor<DaliDeviceSceneDefinition> AttributeSceneDefinition = new AttributeDescriptor<DaliDeviceSceneDefinition>("SceneDefinition", null);

		/// <summary>
		/// A ballast has the settings listed; its scenes are not among them (their value has no text
		/// form a show could hold).
		/// </summary>
		public static readonly SystemDeviceType DaliBallast = new SystemDeviceType("Torverex", null, "DALI Ballast", null, nameof(DaliBallast), false,
			new object[] { new Torverex.Devices.Configuration.Descriptors.BusInterfaceDescriptor("DALI", Topology.DaliLineInputBusInterface.Type), AttributeMaxLevel, AttributeMinLevel,
				AttributePowerOnLevel, AttributeSystemFailureLevel, AttributeDimmingCurve, AttributeFadeTime, AttributeFadeRate, AttributeElectricPowerLightOff,
				AttributeElectricPowerMin, AttributeElectricPowerMax, AttributeColorType, AttributeColorTemperatureMin, AttributeColorTemperatureMax }, null);

		public static bool IsDaliBallastDeviceType(Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType type)
		{
			return type == DaliBallast;
		}
	}
}
