/*
 * Tree item for a device whose value is a ProPhotoColor. Reading and writing the channels are both
 * done by functions the caller supplies, so this class holds no channel layout of its own and
 * leaves the conversion entirely to those delegates.
 */
using System;
using System.Windows.Threading;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	sealed class ProPhotoColorTreeViewItem : ModelTreeViewItem<ProPhotoColor>
	{
		private readonly Func<ChannelInControl[], ProPhotoColor> _getter;
		private readonly Func<ProPhotoColor, ChannelInControl[], bool> _valueSetter;

		#region Constructors

		public ProPhotoColorTreeViewItem(DeviceModel model, ChannelInControl[] channels,
			Func<ProPhotoColor, ChannelInControl[], bool> valueSetter, Func<ChannelInControl[], ProPhotoColor> getter,
			ModelTreeViewItem<ProPhotoColor> parent, UntouchCommand untouchDeviceCommand)
			: base(model, channels, parent, untouchDeviceCommand)
		{
			// Both delegates must be stored before the Value line below, because
			// ReadValueFromChannels calls _getter. The setter may also call _valueSetter.
			_valueSetter = valueSetter;
			_getter = getter;
			Value = ReadValueFromChannels();
		}

		#endregion

		protected override ProPhotoColor ReadValueFromChannels()
		{
			return _getter(Channels);
		}

		protected override bool WriteValueToChannels(ProPhotoColor value)
		{
			return _valueSetter(value, Channels);
		}
	}
}
