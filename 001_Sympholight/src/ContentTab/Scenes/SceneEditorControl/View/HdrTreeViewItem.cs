using System;
using System.Windows.Threading;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	sealed class HdrTreeViewItem : ModelTreeViewItem<HdrIntensity>
	{
		public HdrTreeViewItem(DeviceModel model, ChannelInControl[] channels, ModelTreeViewItem<HdrIntensity> parent
			, UntouchCommand untouchDeviceCommand)
			: base(model, channels, parent, untouchDeviceCommand)
		{
			// Any channel count other than two throws before indices 0 and 1 are used.
			if (Channels.Length != 2)
				throw new ArgumentException();
			Value = ReadValueFromChannels();
		}


		protected override HdrIntensity ReadValueFromChannels()
		{
			// A nullable channel with no value reads as the default of 1.
			float intensity = RasterValueOfFloatChannel(0, 1);
			float ampermeter = RasterValueOfFloatChannel(1, 1);
			return new HdrIntensity(intensity, ampermeter);
		}

		protected override bool WriteValueToChannels(HdrIntensity value)
		{
			SetFloatChannel(0, value.I);
			SetFloatChannel(1, value.A);
			return true;
		}
	}
}
