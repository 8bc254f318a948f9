using System;
using System.Globalization;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// Steps the value of the channel it is executed with up or down by one unit of what is shown
    /// (one percent, or one raw step). The result is written as text through Value, so the
    /// channel's converter clamps it to the channel's range; below zero stays zero.
    /// </summary>
    internal sealed class ChannelValueStepCommand
    {
        private readonly int _step;

        public ChannelValueStepCommand(int step)
        {
            _step = step;
            Command = new Common.Utils.DelegateCommand<ChannelModel>(Execute);
        }

        public Common.Utils.DelegateCommand<ChannelModel> Command { get; }

        private void Execute(ChannelModel channel)
        {
            if (channel == null)
            {
                return;
            }

            // An empty or unreadable value (no value in the scene yet) counts as 0.
            if (!double.TryParse(channel.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
            {
                value = 0;
            }

            value = Math.Max(0, Math.Round(value + _step, 1));
            channel.Value = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
