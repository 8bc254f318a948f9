/*
 * Typed layer of the device tree item. It converts between the item's channel controls and a
 * single value of type T through the abstract ReadValueFromChannels and WriteValueToChannels
 * methods. The constructor attaches each channel to this item and registers the item with its
 * parent's SubDevices. When a channel reports a change, the value is read again from the channels
 * and the new byte is forwarded to the parent category. Values go the other way through the Value
 * setter or ApplyTargetValues. For groups, RefreshGroupChannels shows a channel value only where
 * all sub-devices agree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.View
{
	internal abstract class ModelTreeViewItem<T> : ModelTreeViewItem
	{
		private T _value;

		#region Constructors

		protected ModelTreeViewItem(DeviceModel model, ChannelInControl[] channels, ModelTreeViewItem<T> parent,
			UntouchCommand untouchDeviceCommand)
			: base(model, channels, parent, untouchDeviceCommand)
		{
			// The channel's Parent is the link that ChannelFullCommand and ChannelZeroCommand
			// follow to reach the category.
			foreach (var channel in channels)
			{
				channel.Parent = this;
				channel.ChannelValueChanged += Channel_ChannelValueChanged;
			}

			Parent?.SubDevices.Add(this);
		}

		#endregion

		protected abstract T ReadValueFromChannels();

		protected abstract bool WriteValueToChannels(T value);

		public T Value
		{
			get { return _value; }
			set
			{
				// The channels are written and the change is announced only when the new value
				// differs from the stored one.
				if (!_value.Equals(value))
				{
					_value = value;
					WriteValueToChannels(_value);
					OnPropertyChanged("Value");
				}
			}
		}

		public override void RefreshFromTargets()
		{
		}

		/// <summary>
		/// For each channel index, the group's channel takes the sub-devices' value if they all
		/// match and becomes null if they differ. For example, sub-values "10","10" give 10, while
		/// "10","20" give null.
		/// </summary>
		public void RefreshGroupChannels()
		{
			if (!IsGroupElement || SubDevices.Count == 0)
				return;

			for (int i = 0; i < Channels.Length; i++)
			{
				var groupChannel = (ChannelInControl<byte?>) Channels[i];
				string commonValue = SubDevices[0].Channels[i].Value;
				for (int j = 1; j < SubDevices.Count; j++)
				{
					ChannelInControl subChannel = SubDevices[j].Channels[i];
					if (commonValue != subChannel.Value)
					{
						commonValue = null;
						break;
					}
				}

				if (commonValue != groupChannel.Value)
				{
					if (commonValue != null)
						groupChannel.ValueInternal = ((ChannelInControl<byte>) SubDevices[0].Channels[i]).ValueInternal;
					else
						groupChannel.ValueInternal = null;
				}
			}
		}

		/// <summary>
		/// The float is scaled to a byte by truncation, so 0.5 gives 127.5, which is stored as 127.
		/// Channel types other than byte and byte? are left unchanged.
		/// </summary>
		protected void SetFloatChannel(int index, float value)
		{
			var byteChannel = Channels[index] as ChannelInControl<byte>;
			if (byteChannel != null)
			{
				byteChannel.ValueInternal = (byte) (value * 255f);
				return;
			}

			var nullableChannel = Channels[index] as ChannelInControl<byte?>;
			if (nullableChannel != null)
				nullableChannel.ValueInternal = (byte) (value * 255f);
		}

		/// <summary>
		/// Reverses SetFloatChannel, so 127 reads back as about 0.498. A null nullable value or any
		/// other channel type gives defaultValue.
		/// </summary>
		protected float RasterValueOfFloatChannel(int index, float defaultValue = 1f)
		{
			float result = defaultValue;
			var byteChannel = Channels[index] as ChannelInControl<byte>;
			if (byteChannel != null)
			{
				result = byteChannel.ValueInternal / 255f;
			}
			else
			{
				var nullableChannel = Channels[index] as ChannelInControl<byte?>;
				if (nullableChannel != null && nullableChannel.ValueInternal.HasValue)
					result = nullableChannel.ValueInternal.Value / 255f;
			}
			return result;
		}

		/// <summary>
		/// The field is assigned directly, without going through the setter, so nothing is written
		/// back to the channels. The Value notification is queued at Background priority on the
		/// current thread's dispatcher.
		/// </summary>
		internal T RefreshValue()
		{
			_value = ReadValueFromChannels();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
				new PropertyChangedCallback(OnPropertyChanged), "Value");
			return _value;
		}

		/// <summary>
		/// For a group, Value takes the value at the first target index, and the result is true
		/// only if every later index is not -1 and points to an equal value. For example, indices
		/// [2,5] give true only when values[2] equals values[5]. A negative first index returns
		/// false before anything is changed.
		/// </summary>
		internal bool ApplyTargetValues(IList<T> values)
		{
			if (IsGroupElement)
			{
				if (ValueTargetIndices[0] < 0)
					return false;
				T first = values[ValueTargetIndices[0]];
				Value = first;
				WriteValueToChannels(_value);
				for (int i = 1; i < ValueTargetIndices.Length; i++)
				{
					if (ValueTargetIndices[i] != -1 && values[ValueTargetIndices[i]].Equals(first))
						continue;
					return false;
				}
			}
			else if (ValueTargetIndices[0] >= 0)
			{
				Value = values[ValueTargetIndices[0]];
			}
			return true;
		}

		/// <summary>
		/// A null byte? reaches the category as 0.
		/// </summary>
		private void Channel_ChannelValueChanged(object sender, ChannelValueChangedEventArgs e)
		{
			var channel = sender as ChannelInControl;
			if (channel == null)
				return;

			RefreshValue();
			byte newValue = 0;
			var byteArgs = e as ChannelValueChangedEventArgs<byte>;
			if (byteArgs != null)
			{
				newValue = byteArgs.NewValue;
			}
			else
			{
				var nullableArgs = e as ChannelValueChangedEventArgs<byte?>;
				if (nullableArgs != null)
					newValue = nullableArgs.NewValue.GetValueOrDefault();
			}
			ParentCategory.SetChannelValue(channel, newValue);
		}

		private delegate void PropertyChangedCallback(string propertyName);
	}
}
