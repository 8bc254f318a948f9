using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	/// <summary>
	/// A channel holding a typed value. ChannelValue is what the user edits and raises
	/// ChannelValueChanged with the old and new value; ValueInternal is set by the item and only
	/// notifies the view.
	/// </summary>
	internal class ChannelInControl<T> : ChannelInControl
	{
		private T _value;

		public ChannelInControl(ChannelType type, T value)
			: base(type)
		{
			_value = value;
		}

		public override string Value
		{
			get
			{
				object value = _value;
				return value?.ToString();
			}
		}

		public T ChannelValue
		{
			get { return _value; }
			set
			{
				T oldValue = _value;
				if (Equals(oldValue, value))
					return;
				ValueInternal = value;
				OnChannelValueChanged(new ChannelValueChangedEventArgs<T>(oldValue, value));
			}
		}

		internal T ValueInternal
		{
			get { return _value; }
			set
			{
				if (Equals(_value, value))
					return;
				_value = value;
				OnPropertyChanged(nameof(Value));
				OnPropertyChanged(nameof(ChannelValue));
			}
		}
	}
}
