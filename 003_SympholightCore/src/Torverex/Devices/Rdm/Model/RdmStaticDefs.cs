using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// The identifiers of the elements and attributes of the RDM run-time model. The parameters the
	/// RDM manager reads are stored under their parameter's identifier
	/// (<see cref="RdmElement.GetIdentifier(RdmParameterId)"/>); the other names are elements the
	/// manager does not read, so they are not found in the model.
	/// </summary>
	public static class RdmStaticDefs
	{
		public static readonly string DeviceLabel = RdmElement.GetIdentifier(RdmParameterId.DeviceLabel);

		/// <summary>The device label as the device's own element; one element holds it here.</summary>
		public static readonly string Dev_DeviceLabel = DeviceLabel;

		public static readonly string NameOfManufacturer = RdmElement.GetIdentifier(RdmParameterId.ManufacturerLabel);

		public static readonly string DmxStartAddress = RdmElement.GetIdentifier(RdmParameterId.DmxStartAddress);

		public static readonly string DMXAddress = DmxStartAddress;

		public const string DeviceName = "DeviceName";

		public const string PortName = "PortName";

		public const string Personality = "DmxPersonality";

		public const string DmxPersonalityCount = "DmxPersonalityCount";

		public const string DmxPersonalityDescription = "DmxPersonalityDescription";

		/// <summary>The prefix of the elements holding one personality's description each ("prefix_number").</summary>
		public const string PersonalityDescription = "DmxPersonalityDescription";

		public const string Dev_Description = "Description";

		public const string SensorCount = "SensorCount";

		/// <summary>
		/// The identifier the value of a parameter is stored under.
		/// </summary>
		public static string GetIdentifierByPid(RdmParameterId parameterId)
		{
			return RdmElement.GetIdentifier(parameterId);
		}

		/// <summary>
		/// Whether the identifier names a family of elements (prefix plus "_" and a number) rather
		/// than one element.
		/// </summary>
		public static bool IsPrefixIdentifier(string identifier)
		{
			return identifier == PersonalityDescription;
		}
	}
}
