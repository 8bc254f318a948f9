/*
 * Command that sets a channel to full level: Execute passes the channel and 255 to the
 * SetChannelValue method of the category that owns the channel's tree item.
 */
using Sympholight.Common.Utils;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	internal sealed class ChannelFullCommand
	{
		private readonly SceneViewModel _scene;
		private readonly DelegateCommand<ChannelModel> _command;

		public ChannelFullCommand(SceneViewModel scene)
		{
			_command = new DelegateCommand<ChannelModel>(Execute);
			_scene = scene;
		}

		public SceneViewModel Scene
		{
			get { return _scene; }
		}

		public DelegateCommand<ChannelModel> Command
		{
			get { return _command; }
		}

		public void Execute(ChannelModel channel)
		{
			// channel.Parent is assigned in the ModelTreeViewItem<T> constructor, and
			// ParentCategory has to be set on that item before this runs.
			channel.Parent.ParentCategory.SetChannelValue(channel, 255);
		}
	}
}
