using System;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
using Torverex.Dali;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// The scene editor's step down of the channel it is executed with (the channel view models'
    /// command of the same name is bound to one channel).
    /// </summary>
    internal sealed class DecreaseValueCommand
    {
        private ChannelModel _channel;
        private readonly Common.Utils.DelegateCommand<ChannelModel> _command;

        /// <summary>
        /// The command steps the channel it is executed with, in the channel's display mode.
        /// </summary>
        public DecreaseValueCommand()
        {
            _command = new Common.Utils.DelegateCommand<ChannelModel>(channel => { Channel = channel; ExecuteDecreaseValue(channel.UsePercentage); });
        }

        internal ChannelModel Channel { get { return _channel; } set { _channel = value;} }

        internal Common.Utils.DelegateCommand<ChannelModel> Command { get { return _command; } }

        /// <summary>
        /// Steps down by one percent, or to the previous DALI percentage, or by one raw unit. The
        /// result is always written as text through Value, so the converter clamps it.
        /// </summary>
        public void ExecuteDecreaseValue(bool usePercentage)
        {
            if (usePercentage)
            {
                double value;
                if (!double.TryParse(_channel.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value))
                    value = 0;

                if (_channel is DaliChannel)
                {
                    value = DaliGeneric.GetPrevPercentage(value);
                }
                else if (value < 0)
                {
                    // A negative displayed value is raised to 0. Otherwise one percent is
                    // subtracted and any negative result is left for the converter's clamp.
                    value = 0;
                }
                else
                {
                    value = value - 1;
                    value = Math.Round(value, 1);
                }

                _channel.Value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // A null nullable value stays 0, so stepping down from null writes 0.
                byte value = 0;

                var byteChannel = _channel as EnhancedValueChannel<byte>;
                if(byteChannel != null)
                {
                    value = byteChannel.ValueInternal;
                    value = (byte) (value - 1);
                }

                var nullableChannel = _channel as EnhancedValueChannel<byte?>;
                if (nullableChannel != null)
                {
                    if (nullableChannel.ValueInternal != null)
                    {
                        value = nullableChannel.ValueInternal.Value;
                        value = (byte)(value - 1);
                    }
                }

                // Decrementing 0 wraps the byte to 255, which is mapped back to 0 so the step
                // stays at the floor.
                if (value == 255)
                    value = 0;

                _channel.Value = value.ToString();
            }
        }
    }
}
