using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Torverex.Devices.Rdm.Model.AttributeDefinitions
{
	/// <summary>
	/// The PRESET_PLAYBACK parameter of a found device: the scene and level last played on it through
	/// this program (scene 0 = off, 0xFFFF = all scenes); a playback is sent as a SET command through
	/// the RDM manager that found the device.
	/// </summary>
	public sealed class RdmPresetPlaybackEventAttribute : RdmAttributeBase
	{
		private readonly SympholightRdmManager _rdmManager;

		private RdmPresetPlaybackEventAttribute(SympholightRdmManager rdmManager)
			: base(RdmElement.GetIdentifier(RdmParameterId.PresetPlayback))
		{
			_rdmManager = rdmManager;
		}

		public RdmRunTimeModel RdmRunTimeModel => _rdmManager.ModelManager.RunTimeModel;

		public ushort SceneNumber { get; private set; }

		public byte SceneLevel { get; private set; }

		public override object GetValue()
		{
			return SceneNumber;
		}

		/// <summary>
		/// Plays the scene at the level (ANSI E1.20: scene two bytes, high byte first, then the
		/// level); the scene and level are kept when the device acknowledged.
		/// </summary>
		public bool PlayPreset(ushort sceneNumber, byte sceneLevel)
		{
			var fixture = Parent?.Parent?.Id.ToFixtureIdentifier();
			if (fixture == null || !_rdmManager.Set(fixture.Value, RdmParameterId.PresetPlayback, new[] { (byte) (sceneNumber >> 8), (byte) sceneNumber, sceneLevel }))
				return false;

			SceneNumber = sceneNumber;
			SceneLevel = sceneLevel;
			RdmRunTimeModel.NotifyAttributeChanged(this);
			return true;
		}

		/// <summary>
		/// Gives a found device its playback parameter, once.
		/// </summary>
		internal static void AddTo(RdmTopologyElement device, SympholightRdmManager rdmManager)
		{
			var identifier = RdmElement.GetIdentifier(RdmParameterId.PresetPlayback);
			var element = device.GetOrAddElement(identifier);
			if (element.GetAttribute(identifier) == null)
				element.SetAttribute(new RdmPresetPlaybackEventAttribute(rdmManager));
		}
	}
}
