/*
 * Tree item for a device whose value is an RgbwColor stored in exactly five channels. The
 * constructor finds each channel by its type, not by its position, and stores the index found for
 * each of the five default channel types. Reads and writes then go through those indices, using
 * the base class's byte-to-float scaling.
 */
using System;
using System.Windows.Threading;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.OldRenderEngine.Rendering.Data;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	sealed class RgbwTreeViewItem : ModelTreeViewItem<RgbwColor>
	{
		private readonly int[] _positions;

		#region Constructors

		public RgbwTreeViewItem(DeviceModel model, ChannelInControl[] channels,
			ModelTreeViewItem<RgbwColor> parent, UntouchCommand untouchDeviceCommand)
			: base(model, channels, parent, untouchDeviceCommand)
		{
			const int amberIdx = 4;
			ChannelType[] channelTypes =
			{
				ColorDefaults.DefaultChannelsRed, ColorDefaults.DefaultChannelsGreen, ColorDefaults.DefaultChannelsBlue,
				ColorDefaults.DefaultChannelsWhite,
				ColorDefaults.DefaultChannelsAmber
			};
			// Exactly five channels are required, one for each entry in channelTypes.
			if (channels.Length != amberIdx + 1)
				throw new ArgumentException();
			_positions = new int[channelTypes.Length];
			for (int i = 0; i < channelTypes.Length; ++i)
			{
				// Array.FindIndex returns the first channel whose Type matches, or -1 if none
				// does. _positions follows the order of channelTypes.
				_positions[i] = Array.FindIndex(channels, (c) => c.Type == channelTypes[i]);
			}
			Value = ReadValueFromChannels();
		}

		#endregion

		/// <summary>
		/// Each ColorIndex member picks a slot in _positions, which gives the channel index passed
		/// to the base helper.
		/// </summary>
		protected override RgbwColor ReadValueFromChannels()
		{
			float colorRed = RasterValueOfFloatChannel(_positions[(int) ColorIndex.R]);
			float colorGreen = RasterValueOfFloatChannel(_positions[(int) ColorIndex.G]);
			float colorBlue = RasterValueOfFloatChannel(_positions[(int) ColorIndex.B]);
			float colorWhite = RasterValueOfFloatChannel(_positions[(int) ColorIndex.W]);
			float colorAmber = RasterValueOfFloatChannel(_positions[(int) ColorIndex.A]);
			return new RgbwColor(colorRed, colorGreen, colorBlue, colorWhite, colorAmber);
		}

		protected override bool WriteValueToChannels(RgbwColor value)
		{
			// Writes use the same index mapping as ReadValueFromChannels, so a value written here
			// reads back the same, apart from byte truncation.
			SetFloatChannel(_positions[(int) ColorIndex.R], value.R);
			SetFloatChannel(_positions[(int) ColorIndex.G], value.G);
			SetFloatChannel(_positions[(int) ColorIndex.B], value.B);
			SetFloatChannel(_positions[(int) ColorIndex.W], value.W);
			SetFloatChannel(_positions[(int) ColorIndex.A], value.A);
			return true;
		}
	}
}
