using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The RESET_DEVICE parameter of a found device: holds no value read from the device; a reset is
	/// sent as a SET command through the RDM manager that found the device.
	/// </summary>
	public sealed class RdmResetDeviceEventAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmResetDeviceEventAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.ResetDevice))
		{
			_rdmManager = rdmManager;
		}

		public override object GetValue()
		{
			return null;
		}

		/// <summary>
		/// Sends the reset to the device of the attribute; true when the device acknowledged.
		/// </summary>
		public bool ExecuteReset(RdmResetDevice resetType)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			return fixture != null && _rdmManager.Set(fixture.Value, RdmParameterId.ResetDevice, new[] { (byte) resetType });
		}

		/// <summary>
		/// Gives a found device its reset parameter, once.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var identifier = RdmElement.GetIdentifier(RdmParameterId.ResetDevice);
			var element = device.GetOrAddElement(identifier);
			if (element.GetAttribute(identifier) == null)
				element.SetAttribute(new RdmResetDeviceEventAttribute(rdmManager));
		}
	}
}
