using System;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
using Torverex.Dali;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// The scene editor's step up of the channel it is executed with (the channel view models'
    /// command of the same name is bound to one channel).
    /// </summary>
    internal sealed class IncreaseValueCommand
    {
        private ChannelModel _channel;
        private Common.Utils.DelegateCommand<ChannelModel> _command;

        public IncreaseValueCommand()
        {
            Command = new Common.Utils.DelegateCommand<ChannelModel>(channel => { Channel = channel; ExecuteIncreaseValue(channel.UsePercentage); });
        }

        internal ChannelModel Channel { get { return _channel; } set { _channel = value; } }
        internal Common.Utils.DelegateCommand<ChannelModel> Command { get { return _command; } private set { _command = value; } }

        /// <summary>
        /// Mirrors ExecuteDecreaseValue upward. Percentage steps cap at 100, and raw steps stop at
        /// the converter's Maximum.
        /// </summary>
        public void ExecuteIncreaseValue(bool usePercentage)
        {
            if (usePercentage)
            {
                double value;
                if (!double.TryParse(_channel.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                    value = 0;

                if (_channel is DaliChannel)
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

                _channel.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                byte value = 0;

                var byteChannel = _channel as EnhancedValueChannel<byte>;
                if (byteChannel != null)
                {
                    value = byteChannel.ValueInternal;
                }

                var nullableChannel = _channel as EnhancedValueChannel<byte?>;
                if (nullableChannel != null)
                {
                    if (nullableChannel.ValueInternal != null)
                    {
                        value = nullableChannel.ValueInternal.Value;
                    }
                }

                // A raw step stops at Maximum instead of 255. A null nullable value steps from 0
                // to 1.
                if (value < Channel.ChannelValueConverter.Maximum)
                    value = (byte) (value + 1);

                _channel.Value = value.ToString();
            }
        }
    }
}
