using Torverex.Dali;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The system device type of a DALI ballast (control gear) and its settings. Levels are light
	/// output in percent; their defaults are the reset values of IEC 62386-102 (maximum, power-on
	/// and system failure level 254, minimum level 1).
	/// </summary>
	public static class DaliBallastType
	{
		public static readonly AttributeDescriptor<double> AttributeMaxLevel = new AttributeDescriptor<double>("MaxLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, false));

		public static readonly AttributeDescriptor<double> AttributeMinLevel = new AttributeDescriptor<double>("MinLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(1, false));

		public static readonly AttributeDescriptor<double> AttributePowerOnLevel = new AttributeDescriptor<double>("PowerOnLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, true));

		public static readonly AttributeDescriptor<double> AttributeSystemFailureLevel = new AttributeDescriptor<double>("SystemFailureLevel", DaliGeneric.ConvertArcLogarithmicByteToPercent(254, true));

		/// <summary>
		/// The 16 scenes of the ballast.
		/// </summary>
		public static readonly AttributeDescriptor<DaliDeviceSceneDefinition> AttributeSceneDefinition = new AttributeDescriptor<DaliDeviceSceneDefinition>("SceneDefinition", null);

		public static readonly SystemDeviceType DaliBallast = new SystemDeviceType("Torverex", null, "DALI Ballast", null, nameof(DaliBallast), false, null, null);
	}
}
