using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The CAPTURE_PRESET parameter of a found device: holds no value read from the device; a capture
	/// is sent as a SET command through the RDM manager that found the device.
	/// </summary>
	public sealed class RdmCapturePresetEventAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmCapturePresetEventAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.CapturePreset))
		{
			_rdmManager = rdmManager;
		}

		public override object GetValue()
		{
			return null;
		}

		/// <summary>
		/// Stores the current look of the device as the scene; times in tenths of a second (ANSI
		/// E1.20: scene, up fade, down fade, wait time, each two bytes, high byte first). True when
		/// the device acknowledged.
		/// </summary>
		public bool CapturePreset(ushort scene, ushort upFadeTenths, ushort downFadeTenths, ushort waitTimeTenths)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			var data = new[]
			{
				(byte) (scene >> 8), (byte) scene, (byte) (upFadeTenths >> 8), (byte) upFadeTenths,
				(byte) (downFadeTenths >> 8), (byte) downFadeTenths, (byte) (waitTimeTenths >> 8), (byte) waitTimeTenths
			};
			return fixture != null && _rdmManager.Set(fixture.Value, RdmParameterId.CapturePreset, data);
		}

		/// <summary>
		/// Gives a found device its capture parameter, once.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var identifier = RdmElement.GetIdentifier(RdmParameterId.CapturePreset);
			var element = device.GetOrAddElement(identifier);
			if (element.GetAttribute(identifier) == null)
				element.SetAttribute(new RdmCapturePresetEventAttribute(rdmManager));
		}
	}
}
