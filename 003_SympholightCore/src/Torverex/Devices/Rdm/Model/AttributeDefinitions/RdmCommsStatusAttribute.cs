using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Structs;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The COMMS_STATUS parameter of a found device, read through the RDM manager that found the
	/// device; clearing it is sent as a SET command and the counts are read again.
	/// </summary>
	public sealed class RdmCommsStatusAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmCommsStatusAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.CommsStatus))
		{
			_rdmManager = rdmManager;
		}

		public RdmRunTimeModel RdmRunTimeModel => _rdmManager.ModelManager.RunTimeModel;

		public RdmCommsStatus Value { get; private set; }

		public RdmValueState ValueState { get; private set; }

		public override object GetValue()
		{
			return Value;
		}

		/// <summary>
		/// Sets the counts of the device to zero; true when the device acknowledged. The counts are
		/// read again afterwards.
		/// </summary>
		public bool ClearCommStatus()
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			if (fixture == null)
				return false;

			var acknowledged = _rdmManager.Set(fixture.Value, RdmParameterId.CommsStatus, new byte[0]);
			Read(fixture.Value);
			return acknowledged;
		}

		private void Read(RdmIdentifier fixture)
		{
			var answer = _rdmManager.Get(fixture, RdmParameterId.CommsStatus);
			ValueState = answer != null && answer.Length == 6 ? RdmValueState.Valid : RdmValueState.Unknown;
			Value = ValueState == RdmValueState.Valid
				? new RdmCommsStatus((ushort) (answer[0] << 8 | answer[1]), (ushort) (answer[2] << 8 | answer[3]), (ushort) (answer[4] << 8 | answer[5]))
				: default(RdmCommsStatus);
			RdmRunTimeModel.NotifyAttributeChanged(this);
		}

		/// <summary>
		/// Gives a found device its comms status parameter, once, and reads it.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var identifier = RdmElement.GetIdentifier(RdmParameterId.CommsStatus);
			var element = device.GetOrAddElement(identifier);
			if (element.GetAttribute(identifier) != null)
				return;

			var attribute = new RdmCommsStatusAttribute(rdmManager);
			element.SetAttribute(attribute);
			var fixture = device.Id.ToFixtureIdentifier();
			if (fixture != null)
				attribute.Read(fixture.Value);
		}
	}
}
