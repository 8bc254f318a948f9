using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The PERFORM_SELFTEST parameter of a found device: a test is started as a SET command through
	/// the RDM manager that found the device, and the device is then asked whether a test runs.
	/// </summary>
	public sealed class RdmPerformSelfTestStateAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmPerformSelfTestStateAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.PerformSelfTest))
		{
			_rdmManager = rdmManager;
		}

		public RdmRunTimeModel RdmRunTimeModel => _rdmManager.ModelManager.RunTimeModel;

		public RdmValueState ValueState { get; private set; }

		public RdmPerformSelfTestState State { get; private set; }

		public override object GetValue()
		{
			return State;
		}

		/// <summary>
		/// Starts the self test of that number (0xFF: all tests); true when the device acknowledged.
		/// The state is read back from the device afterwards.
		/// </summary>
		public bool PerformTest(byte testId)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			if (fixture == null)
				return false;

			var acknowledged = _rdmManager.Set(fixture.Value, RdmParameterId.PerformSelfTest, new[] { testId });
			var answer = _rdmManager.Get(fixture.Value, RdmParameterId.PerformSelfTest);
			ValueState = answer != null && answer.Length == 1 ? RdmValueState.Valid : RdmValueState.Unknown;
			State = ValueState == RdmValueState.Valid && answer[0] != 0 ? RdmPerformSelfTestState.InProgress : RdmPerformSelfTestState.NotInProgress;
			RdmRunTimeModel.NotifyAttributeChanged(this);
			return acknowledged;
		}

		/// <summary>
		/// Gives a found device its self test parameter, once.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var identifier = RdmElement.GetIdentifier(RdmParameterId.PerformSelfTest);
			var element = device.GetOrAddElement(identifier);
			if (element.GetAttribute(identifier) == null)
				element.SetAttribute(new RdmPerformSelfTestStateAttribute(rdmManager));
		}
	}
}
