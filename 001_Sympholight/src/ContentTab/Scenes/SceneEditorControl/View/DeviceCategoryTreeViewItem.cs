using System;
using System.Collections.Generic;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// A category of device items in the scene tree. A value set on a channel goes to the channel
	/// at the same position on every selected item.
	/// </summary>
	internal sealed class DeviceCategoryTreeViewItem
	{
		private readonly List<ModelTreeViewItem> _selectedDevices = new List<ModelTreeViewItem>();

		public List<ModelTreeViewItem> SelectedDevices
		{
			get { return _selectedDevices; }
		}

		public void SetChannelValue(ChannelInControl channel, byte value)
		{
			int index = channel.Parent == null ? -1 : Array.IndexOf(channel.Parent.Channels, channel);
			if (index < 0)
				return;

			foreach (ModelTreeViewItem device in _selectedDevices)
			{
				if (index >= device.Channels.Length)
					continue;

				ChannelInControl target = device.Channels[index];
				if (target is ChannelInControl<byte> byteChannel)
					byteChannel.ValueInternal = value;
				else if (target is ChannelInControl<byte?> nullableChannel)
					nullableChannel.ValueInternal = value;
			}
		}
	}
}
