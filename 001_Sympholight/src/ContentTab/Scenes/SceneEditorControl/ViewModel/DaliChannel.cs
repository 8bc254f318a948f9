/*
 * Presents one slot of a DALI scene value as an editor channel: its level goes through the
 * converter as text, and temperature, hue and saturation are exposed as typed properties. Each
 * setter builds a new DaliSceneValue from the old one with a single field replaced, stores it in
 * ValueInternal and passes old and new to OnValueChanged. The ballast colour type given at
 * construction is read by the owning device model to choose its indicator.
 */
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal sealed class DaliChannel : EnhancedValueChannel<DaliSceneValue>
    {
        private readonly DaliBallastColorType _colorType;

        internal DaliChannel(int index, ChannelType channelType, DaliSceneValue value, DaliBallastColorType colorType, ChannelValueConverter converter) : base(index, channelType, value)
        {
            ChannelValueConverter = converter;
            // Replaces the name and short label the base constructor derived from the channel
            // type, e.g. index 2 gives "Channel 2" and "CH2".
            Name = "Channel " + index;

            ShortName = "CH" + index;
            _colorType = colorType;
        }

        public override string Value
        {
            get => ChannelValueConverter.Convert(ValueInternal.Value, UsePercentage);
            set
            {
                DaliSceneValue oldValue = ValueInternal;
                // With typeof(double) as the target, ConvertBack returns the clamped double itself
                // rather than a byte, so the cast holds; the level is written and reported even
                // when it is unchanged.
                DaliSceneValue newValue = new DaliSceneValue(oldValue) { Value = (double)ChannelValueConverter.ConvertBack(value, UsePercentage, typeof(double)) };
                ValueInternal = newValue;
                OnValueChanged(oldValue, newValue);
            }
        }

        public DaliBallastColorType ColorType => _colorType;

        public int Temperature
        {
            get => (int)ValueInternal.Temperature;
            set
            {
                DaliSceneValue oldValue = ValueInternal;

                // Unlike Value, these setters compare first and do nothing on an equal value, and
                // they also raise PropertyChanged for the property itself.
                if (!oldValue.Temperature.Equals((uint)value))
                {
                    DaliSceneValue newValue = new DaliSceneValue(oldValue) { Temperature = (uint)value };
                    ValueInternal = newValue;
                    OnValueChanged(oldValue, newValue);
                    OnPropertyChanged();
                }
            }
        }

        public double Hue
        {
            get => ValueInternal.Hue;
            set
            {
                DaliSceneValue oldValue = ValueInternal;

                if (!oldValue.Hue.Equals(value))
                {
                    DaliSceneValue newValue = new DaliSceneValue(oldValue) { Hue = value };
                    ValueInternal = newValue;
                    OnValueChanged(oldValue, newValue);
                    OnPropertyChanged();
                }
            }
        }

        public double Saturation
        {
            get => ValueInternal.Saturation;
            set
            {
                DaliSceneValue oldValue = ValueInternal;

                if (!oldValue.Saturation.Equals(value))
                {
                    DaliSceneValue newValue = new DaliSceneValue(oldValue) { Saturation = value };
                    ValueInternal = newValue;
                    OnValueChanged(oldValue, newValue);
                    OnPropertyChanged();
                }
            }
        }
    }
}
