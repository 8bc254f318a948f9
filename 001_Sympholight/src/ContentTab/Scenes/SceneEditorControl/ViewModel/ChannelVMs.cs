/*
 * View models for one device's channels in the scene editor. Each ChannelVM<T> holds a raw value
 * and shows it as text through a ChannelValueConverter; the alias makes IValueConverter mean that
 * model type, not the WPF interface. Setting Value converts the text back and, on a real change,
 * raises ChannelValueChanged and then PropertyChanged. The paired Increase and Decrease commands
 * read the current value, step it, and write it back through Value with StepValueChange set, so
 * listeners see IsDirectValue true. The color channels also keep a background color whose alpha
 * follows the value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects;
using Torverex.Dali;
using Torverex.Scripting.Compatibility;
using Torverex.Devices.Contracts.Internal.Rendering;
using IValueConverter = Sympholight.ContentTab.Scenes.SceneEditorControl.Model.ChannelValueConverter;
using Parent = Sympholight.ContentTab.Scenes.SceneEditorControl.Model.DeviceModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// Converts between a boxed byte and display text, clamped to 0..Maximum, with "N/A" for values
    /// that are absent or not bytes.
    /// </summary>
    public class ChannelPercentageValueConverter : IValueConverter
    {
        private readonly string _invalidValueText;
        private readonly byte _maximumDisplayValue;

        public ChannelPercentageValueConverter()
        {
            _maximumDisplayValue = 100;
            _invalidValueText = "N/A";
        }

        public byte Maximum => _maximumDisplayValue;

        /// <summary>
        /// Only a boxed byte is converted; null or any other type gives "N/A". Because Maximum is
        /// 100, the percentage scaling leaves the number unchanged: 37 becomes round(37*100/100) =
        /// 37.
        /// </summary>
        public string Convert(object value, bool usePercentage)
        {
            int result;
            if (value is byte modelValue) result = modelValue;
            else return _invalidValueText;

            if (usePercentage) result = (int) Math.Round((double) result * 100 / Maximum);
            return result.ToString();
        }

        public object ConvertBack(string value, bool usePercentage, Type targetType)
        {
            // Removing the "N/A" marker turns the text shown for an absent value into an empty
            // string, which then fails to parse.
            value = value.Replace(_invalidValueText, "");

            int result;
            // On a parse failure the nested else binds to the inner if: a byte? target returns
            // null, a byte target returns 0, and any other type falls through with result 0.
            if (!int.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
                            if (targetType == typeof(byte?)) return null;
            else if (targetType == typeof(byte)) return (byte) 0;

            if (usePercentage) result = (int) Math.Round((double) result*Maximum/100);

            // The result is clamped to 0..Maximum: "150" gives 100 and "-5" gives 0.
            if (result < 0) result = 0;
            if (result > Maximum) result = Maximum;

            // Both byte and byte? targets get a boxed byte, which the generic setter can cast to
            // either; other targets get a boxed int.
            if (targetType == typeof(byte?)) return (byte) result;
            else if (targetType == typeof(byte)) return (byte) result;
            return result;
        }
    }

    /// <summary>
    /// IsDirectValue carries the channel's StepValueChange flag at the time of the change, so it is
    /// true for changes made by the step commands.
    /// </summary>
    public class ChannelVmValueChangedEventArgs : EventArgs
    {
        public ChannelVmValueChangedEventArgs(ChannelVM channel, bool direct)
        {
            Source = channel;
            IsDirectValue = direct;
        }

        public ChannelVM Source { get; private set; }
        public bool IsDirectValue { get; private set; }
    }

    public class ChannelVmValueChangedEventArgs<TValueType> : ChannelVmValueChangedEventArgs
    {
        public ChannelVmValueChangedEventArgs(ChannelVM channel, TValueType oldValue, TValueType newValue, bool direct)
            : base(channel, direct)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public TValueType OldValue { get; private set; }
        public TValueType NewValue { get; private set; }
    }

    public abstract class ChannelVM : INotifyPropertyChanged
    {
        private bool _usePercentage;
        private string _name;
        private int _index;
        private string _shortName;
        private Parent _parent;
        private IValueConverter _channelValueConverter;
        private readonly IncreaseValueCommand _increaseValueCommand;
        private readonly DecreaseValueCommand _decreaseValueCommand;
        private ProPhotoColor _backgroundColor = ProPhotoColors.Black;
        private ProPhotoColor _targetColor;
        private readonly ChannelType _type;
        private bool _stepValueChange;

        /// <summary>
        /// _type must be assigned before Name, because Name is read from Type. The type name must
        /// have at least two characters, or Substring throws; for example "Red" gives "Re:". Each
        /// command passed in is bound back to this channel, so a command instance shared between
        /// channels ends up serving the last one constructed.
        /// </summary>
        protected ChannelVM(int index, ChannelType type, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
        {
            Index = index;
            _type = type;
            Name = Type.Name;

            _increaseValueCommand = increaseCmd;
            IncreaseValueCommand.Channel = this;
            _decreaseValueCommand = decreaseCmd;
            DecreaseValueCommand.Channel = this;

            ShortName = Name.Substring(0, 2) + ":";
        }

        internal IValueConverter ChannelValueConverter { get { return _channelValueConverter; } set { _channelValueConverter = value; } }

        public abstract string Value { get; set;}
        /// <summary>
        /// PropertyChanged is raised only when the color actually differs.
        /// </summary>
        public ProPhotoColor BackgroundColor { get { return _backgroundColor; } set { if (value!=_backgroundColor){ _backgroundColor = value; OnPropertyChanged("BackgroundColor"); }} }

        public IncreaseValueCommand IncreaseValueCommand { get { return _increaseValueCommand; } }
        public DecreaseValueCommand DecreaseValueCommand { get { return _decreaseValueCommand; } }
        
        public ProPhotoColor TargetColor { get { return _targetColor; } protected set {_targetColor = value;} }
        public int Index { get { return _index; } protected set {_index = value; OnPropertyChanged("Index"); } }

        /// <summary>
        /// This reads Parent.Channels, so Parent must be set before it is used.
        /// </summary>
        public bool CanMoveRight { get { return Index < Parent.Channels.Length-1; } }
        public bool CanMoveLeft { get { return Index > 0; } }

        public ChannelType Type { get { return _type; } }
        public string Name { get { return _name;} protected set {_name=value; OnPropertyChanged("Name"); }}
        public string ShortName { get { return _shortName; } protected set { _shortName = value; OnPropertyChanged("ShortName"); } }
        internal Parent Parent { get { return _parent; } set { _parent = value; OnPropertyChanged("Parent"); } }

        /// <summary>
        /// The event raised is for "Value", because the displayed text depends on this flag.
        /// </summary>
        public bool UsePercentage { get { return _usePercentage; } set { if(_usePercentage != value) { _usePercentage = value; OnPropertyChanged("Value");} } }

        /// <summary>
        /// This is a one-shot flag. The Value setter clears it only when the value really changes,
        /// so a set with an equal value leaves it true for the next set.
        /// </summary>
        public bool StepValueChange { get { return _stepValueChange; } set { _stepValueChange = value; } }


        public event EventHandler<ChannelVmValueChangedEventArgs> ChannelValueChanged;
        protected void FireChannelValueChanged(ChannelVmValueChangedEventArgs e)
        {
            var handler = ChannelValueChanged;
            if (handler != null) handler(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class CommonColorChannelVM : ChannelVM<byte?>
    {
        private ProPhotoColor _lampColor;

        internal CommonColorChannelVM(int index, byte? initialValue, RgbXColorChannelDefinition definition, IValueConverter channelValueConverter, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
            : base(index, definition.ChannelType, initialValue, increaseCmd, decreaseCmd)
        {
            this.ChannelValueConverter = channelValueConverter;

            // The color is normalized so that its strongest part is 255: factors 0.5, 0.25 and 0
            // give (255, 127, 0) after truncation. Factors near zero give black, which avoids
            // dividing by zero.
            float maxPartFactor = Math.Max(definition.RedPartFactor, Math.Max(definition.GreenPartFactor, definition.BluePartFactor));
            if (Math.Abs(maxPartFactor) < 0.0001f)
            {
                _lampColor = ProPhotoColors.Black;
            }
            else
            {
                _lampColor = new ProPhotoColor(
                    (byte) (definition.RedPartFactor/maxPartFactor*255),
                    (byte) (definition.GreenPartFactor/maxPartFactor*255),
                    (byte) (definition.BluePartFactor/maxPartFactor*255),
                    (byte) 255);
            }

            // TargetColor is taken at full alpha, before the alpha is overwritten with the channel
            // value.
            TargetColor = _lampColor;
            // The alpha follows the channel value, and a null value becomes alpha 0.
            _lampColor.A = initialValue.GetValueOrDefault();
            BackgroundColor = _lampColor;
        }

        /// <summary>
        /// The base events are raised first; the background alpha is updated afterwards and raises
        /// its own notification.
        /// </summary>
        protected override void OnValueChanged(byte? oldValue, byte? newValue, bool direct)
        {
            base.OnValueChanged(oldValue, newValue, direct);
            {
                _lampColor.A = newValue.GetValueOrDefault();
                BackgroundColor = _lampColor;
            }
        }
    }

    public class SingleColorChannelVM : ChannelVM<byte>
    {
        private ProPhotoColor _lampColor;

        internal SingleColorChannelVM(int index, byte initialValue, RgbXColorChannelDefinition definition, IValueConverter channelValueConverter, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
            : base(index, definition.ChannelType, initialValue, increaseCmd, decreaseCmd)
        {
            this.ChannelValueConverter = channelValueConverter;

            float maxPartFactor = Math.Max(definition.RedPartFactor, Math.Max(definition.GreenPartFactor, definition.BluePartFactor));
            if (Math.Abs(maxPartFactor) < 0.0001f)
            {
                _lampColor = ProPhotoColors.Black;
            }
            else
            {
                _lampColor = new ProPhotoColor(
                    (byte)(definition.RedPartFactor / maxPartFactor * 255),
                    (byte)(definition.GreenPartFactor / maxPartFactor * 255),
                    (byte)(definition.BluePartFactor / maxPartFactor * 255),
                    (byte)255);
            }

            TargetColor = _lampColor;
            _lampColor.A = initialValue;
            BackgroundColor = _lampColor;
        }

        protected override void OnValueChanged(byte oldValue, byte newValue, bool direct)
        {
            base.OnValueChanged(oldValue, newValue, direct);
            _lampColor.A = newValue;
            BackgroundColor = _lampColor;
        }
    }

    public class DaliChannelVM : ChannelVM<byte?>
    {
        internal DaliChannelVM(int index, ChannelType type, byte initialValue, IValueConverter channelValueConverter, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
            : base(index, type, initialValue, increaseCmd, decreaseCmd)
        {
            this.ChannelValueConverter = channelValueConverter;

            // An initial 255 is stored as null rather than as a byte.
            if (initialValue == 255) ValueInternal = null;

            // These replace the name and short name that the base constructor built from the
            // channel type.
            Name = "Lamp " + index;
            ShortName = "L" + index;
        }
    }

    public class ChannelVM<TValueType> : ChannelVM
    {
        private TValueType _value;

        /// <summary>
        /// This constructor leaves ChannelValueConverter unset, so a derived type must assign it
        /// before Value is read or set.
        /// </summary>
        protected ChannelVM(int index, ChannelType type, TValueType initialValue, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
            : base(index, type, increaseCmd, decreaseCmd)
        {
            _value = initialValue;
        }

        internal ChannelVM(int index, ChannelType type, TValueType initialValue, IValueConverter channelValueConverter, IncreaseValueCommand increaseCmd, DecreaseValueCommand decreaseCmd)
            : base(index, type, increaseCmd, decreaseCmd)
        {
            _value = initialValue;
            this.ChannelValueConverter = channelValueConverter;
        }

        public override string Value
        {
            get { return ChannelValueConverter.Convert(_value, UsePercentage); }
            set
            {
                var oldValue = _value;
                // The cast requires the converter to return a boxed T, or null when T is byte?.
                TValueType newValue = (TValueType) ChannelValueConverter.ConvertBack(value, UsePercentage, typeof(TValueType));
                // A null current value always counts as a change, so assigning null to a null
                // byte? channel still raises both events.
                if (_value == null || !_value.Equals(newValue))
                {
                    _value = newValue;
                    OnValueChanged(oldValue, _value, StepValueChange == true);
                    StepValueChange = false;
                }
            }
        }

        /// <summary>
        /// This path sets the value without raising ChannelValueChanged; it only notifies the
        /// "Value" property.
        /// </summary>
        internal TValueType ValueInternal { get { return _value; } set {if(_value==null || !_value.Equals(value)){ _value = value; OnPropertyChanged("Value"); }} }

        protected virtual void OnValueChanged(TValueType oldValue, TValueType newValue, bool direct)
        {
            FireChannelValueChanged(new ChannelVmValueChangedEventArgs<TValueType>(this, oldValue, newValue, direct));
            OnPropertyChanged(nameof(Value));
        }
    }

    public class DecreaseValueCommand
    {
        private ChannelVM _channel;
        private readonly Common.Utils.DelegateCommand<bool> _command;

        public DecreaseValueCommand()
        {
            _command = new Common.Utils.DelegateCommand<bool>(ExecuteDecreaseValue);
        }

        public ChannelVM Channel { get { return _channel; } set { _channel = value;} }

        public Common.Utils.DelegateCommand<bool> Command { get { return _command; } }

        /// <summary>
        /// The usePercentage argument chooses only how the step is computed. Writing back through
        /// Value still converts with the channel's own UsePercentage.
        /// </summary>
        public void ExecuteDecreaseValue(bool usePercentage)
        {
            if (usePercentage)
            {
                double value;
                // Display text that cannot be parsed, such as "N/A", is treated as 0.
                if (!double.TryParse(_channel.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                    value = 0;

                // The step for DALI channels comes from DaliGeneric rather than a fixed 1.
                if (_channel is DaliChannelVM)
                {
                    value = DaliGeneric.GetPrevPercentage(value);
                }
                else if (value < 0)
                {
                    value = 0;
                }
                else
                {
                    // The text comes from Convert as an integer, so 0 steps to -1; the converter
                    // then clamps that back to 0 when it is written.
                    value = value - 1;
                    value = Math.Round(value, 1);
                }

                _channel.StepValueChange = true;
                _channel.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // A byte? channel holding null keeps value 0, so stepping down sets it to 0.
                byte value = 0;

                var byteChannel = _channel as ChannelVM<byte>;
                if(byteChannel != null)
                {
                    value = byteChannel.ValueInternal;
                    value = (byte) (value - 1);
                }

                var nullableChannel = _channel as ChannelVM<byte?>;
                if (nullableChannel != null)
                {
                    if (nullableChannel.ValueInternal != null)
                    {
                        value = nullableChannel.ValueInternal.Value;
                        value = (byte)(value - 1);
                    }
                }

                // The only way to reach 255 here is by wrapping below 0, since (byte)(0 - 1) is
                // 255; mapping it back to 0 keeps the value floored at 0.
                if (value == 255)
                    value = 0;

                // The flag is set just before the write so the resulting change is reported with
                // IsDirectValue true.
                _channel.StepValueChange = true;
                _channel.Value = value.ToString();
            }
        }
    }

    public class IncreaseValueCommand
    {
        private ChannelVM _channel;
        private Common.Utils.DelegateCommand<bool> _command;

        public IncreaseValueCommand()
        {
            Command = new Common.Utils.DelegateCommand<bool>(ExecuteIncreaseValue);
        }

        public ChannelVM Channel { get { return _channel; } set { _channel = value; } }
        public Common.Utils.DelegateCommand<bool> Command { get { return _command; } private set { _command = value; } }

        public void ExecuteIncreaseValue(bool usePercentage)
        {
            if (usePercentage)
            {
                double value;
                if (!double.TryParse(_channel.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                    value = 0;

                // The step for DALI channels comes from DaliGeneric; other channels step by 1 and
                // are capped at 100.
                if (_channel is DaliChannelVM)
                {
                    value = DaliGeneric.GetNextPercentage(value);
                }
                else if (value < 100)
                {
                    value += 1;
                    value = Math.Round(value, 1);
                }
                else
                {
                    value = 100;
                }

                _channel.StepValueChange = true;
                _channel.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // A byte? channel holding null starts from 0, so stepping up sets it to 1.
                byte value = 0;

                var byteChannel = _channel as ChannelVM<byte>;
                if (byteChannel != null)
                {
                    value = byteChannel.ValueInternal;
                }

                var nullableChannel = _channel as ChannelVM<byte?>;
                if (nullableChannel != null)
                {
                    if (nullableChannel.ValueInternal != null)
                    {
                        value = nullableChannel.ValueInternal.Value;
                    }
                }

                // The step is capped at the converter's Maximum. At the cap the same text is
                // written back, so nothing changes, no event fires, and StepValueChange stays set.
                if (value < Channel.ChannelValueConverter.Maximum)
                    value = (byte) (value + 1);

                _channel.StepValueChange = true;
                _channel.Value = value.ToString();
            }
        }
    }
}
