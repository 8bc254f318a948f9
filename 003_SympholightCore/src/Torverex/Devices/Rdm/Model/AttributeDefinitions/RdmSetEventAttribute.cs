using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// A parameter of a found device that is an action: it holds no value read from the device;
	/// invoking it sends a SET of the parameter without data through the RDM manager that found
	/// the device.
	/// </summary>
	public class RdmSetEventAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;
		private readonly RdmParameterId _parameterId;

		public RdmSetEventAttribute(SympholightRdmManager rdmManager, RdmParameterId parameterId)
			: base(RdmElement.GetIdentifier(parameterId))
		{
			_rdmManager = rdmManager;
			_parameterId = parameterId;
		}

		public override object GetValue()
		{
			return null;
		}

		/// <summary>
		/// Sends the action to the device of the attribute; true when the device acknowledged.
		/// </summary>
		public bool Invoke()
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			return fixture != null && _rdmManager.Set(fixture.Value, _parameterId, new byte[0]);
		}
	}
}
