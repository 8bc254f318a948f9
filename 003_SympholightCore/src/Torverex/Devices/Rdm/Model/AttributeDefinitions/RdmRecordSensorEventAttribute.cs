using System.Text;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The RECORD_SENSORS parameter of a found device with sensors: the device's sensor definitions
	/// (SENSOR_DEFINITION) are read once into elements "SensorDefinition.n" (attributes SensorIndex:
	/// the sensor number plus one, SensorType: its recorded value support, Description, SensorUnit,
	/// SensorPrefix, SensorNormalValueMin and SensorNormalValueMax); recording
	/// is sent as a SET command through the RDM manager that found the device.
	/// </summary>
	public sealed class RdmRecordSensorEventAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmRecordSensorEventAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.RecordSensors))
		{
			_rdmManager = rdmManager;
		}

		/// <summary>Whether the device acknowledged the last recording.</summary>
		public RdmValueState ValueState { get; private set; }

		public override object GetValue()
		{
			return ValueState;
		}

		/// <summary>
		/// Records the value of the sensor of that index (a sensor's SensorIndex; 0: all sensors);
		/// true when the device acknowledged.
		/// </summary>
		public bool RecordSensors(byte index)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			var acknowledged = fixture != null && _rdmManager.Set(fixture.Value, RdmParameterId.RecordSensors, new[] { index == 0 ? (byte) 0xFF : (byte) (index - 1) });
			ValueState = acknowledged ? RdmValueState.Valid : RdmValueState.Unknown;
			_rdmManager.ModelManager.RunTimeModel.NotifyAttributeChanged(this);
			return acknowledged;
		}

		/// <summary>
		/// Gives a found device with sensors (DEVICE_INFO) its record parameter and sensor
		/// definitions, once.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var fixture = device.Id.ToFixtureIdentifier();
			var identifier = RdmElement.GetIdentifier(RdmParameterId.RecordSensors);
			if (fixture == null || device.GetElement(identifier) != null)
				return;

			var deviceInfo = rdmManager.Get(fixture.Value, RdmParameterId.DeviceInfo);
			if (deviceInfo == null || deviceInfo.Length < 19 || deviceInfo[18] == 0)
				return;

			for (var sensor = 0; sensor < deviceInfo[18]; sensor++)
			{
				var answer = rdmManager.Get(fixture.Value, RdmParameterId.SensorDefinition, new[] { (byte) sensor });
				if (answer == null || answer.Length < 13)
					continue;

				var element = device.GetOrAddElement(RdmParameterId.SensorDefinition + "." + (answer[0] + 1));
				element.SetAttribute(new RdmAttribute<byte>("SensorIndex", (byte) (answer[0] + 1)));
				element.SetAttribute(new RdmAttribute<byte>("SensorType", answer[12]));
				element.SetAttribute(new RdmAttribute<string>("Description", Encoding.ASCII.GetString(answer, 13, answer.Length - 13).TrimEnd('\0')));
				element.SetAttribute(new RdmAttribute<RdmSensorUnit>("SensorUnit", (RdmSensorUnit) answer[2]));
				element.SetAttribute(new RdmAttribute<RdmSensorPrefix>("SensorPrefix", (RdmSensorPrefix) answer[3]));
				element.SetAttribute(new RdmAttribute<short>("SensorNormalValueMin", (short) (answer[8] << 8 | answer[9])));
				element.SetAttribute(new RdmAttribute<short>("SensorNormalValueMax", (short) (answer[10] << 8 | answer[11])));
			}

			device.GetOrAddElement(identifier).SetAttribute(new RdmRecordSensorEventAttribute(rdmManager));
		}
	}
}
