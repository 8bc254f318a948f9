using Torverex.Devices.Contracts.Internal.Rendering;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// Channel holding a typed value. Text written through Value goes through the channel's
    /// converter and raises ChannelValueChanged with the old and new value; ValueInternal bypasses
    /// both and only notifies the view.
    /// </summary>
    internal abstract class EnhancedValueChannel<T> : ChannelModel
    {
        private T _value;

        protected EnhancedValueChannel(int index, ChannelType type, T value)
            : base(index, type)
        {
            _value = value;
        }

        public override string Value
        {
            get => ChannelValueConverter.Convert(_value, UsePercentage);
            set
            {
                T oldValue = _value;
                T newValue = (T)ChannelValueConverter.ConvertBack(value, UsePercentage, typeof(T));
                // When the old value is null, any new value counts as a change.
                if (_value == null || !_value.Equals(newValue))
                {
                    _value = newValue;
                    OnValueChanged(oldValue, newValue);
                }
            }
        }

        internal T ValueInternal
        {
            get => _value;
            set
            {
                if (_value == null || !_value.Equals(value))
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// A single channel has no member channels, so there is no member selection to clear.
        /// </summary>
        internal override void ClearMemberSelect()
        {
        }

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            OnChannelValueChanged(new EnhancedValueChangedEventArgs<T>(this, oldValue, newValue));
            OnPropertyChanged(nameof(Value));
        }
    }
}
