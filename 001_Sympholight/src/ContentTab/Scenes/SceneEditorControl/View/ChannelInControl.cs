using System;
using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.Common;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// One channel shown in a device item of the scene tree: its item and its value as text (null
	/// when a group's members differ).
	/// </summary>
	internal abstract class ChannelInControl : NotifyChangeBase
	{
		private ModelTreeViewItem _parent;

		private readonly ChannelType _type;

		protected ChannelInControl(ChannelType type)
			: base(null)
		{
			_type = type;
		}

		public ChannelType Type
		{
			get { return _type; }
		}

		public ModelTreeViewItem Parent
		{
			get { return _parent; }
			set { SetProperty(ref _parent, value); }
		}

		public abstract string Value { get; }

		public event EventHandler<ChannelValueChangedEventArgs> ChannelValueChanged;

		protected void OnChannelValueChanged(ChannelValueChangedEventArgs e)
		{
			ChannelValueChanged?.Invoke(this, e);
		}
	}
}
