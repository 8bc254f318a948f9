using Sympholight.Common.Utils;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// Command that drives one channel to full (255) through the owning item's category.
	/// </summary>
	internal sealed class ChannelFullCommand
	{
		private readonly SceneModel _scene;
		private readonly DelegateCommand<ChannelInControl> _command;

		public ChannelFullCommand(SceneModel scene)
		{
			_command = new DelegateCommand<ChannelInControl>(Execute);
			_scene = scene;
		}

		public SceneModel Scene
		{
			get { return _scene; }
		}

		public DelegateCommand<ChannelInControl> Command
		{
			get { return _command; }
		}

		public void Execute(ChannelInControl channel)
		{
			// The channel must have been attached to an item whose ParentCategory is set.
			channel.Parent.ParentCategory.SetChannelValue(channel, 255);
		}
	}
}
