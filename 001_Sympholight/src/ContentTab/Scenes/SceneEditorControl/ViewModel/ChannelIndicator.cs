using System.Collections.Generic;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// The channels picked together in a category (e.g. the colour channels of a DALI device).
    /// </summary>
    internal sealed class ChannelIndicator
    {
        private readonly List<ChannelModel> _channelModels = new List<ChannelModel>();

        public List<ChannelModel> ChannelModels => _channelModels;

        /// <summary>
        /// A click on a channel: alone it selects only that channel, with Ctrl it toggles the
        /// channel, with Shift it selects the channels of the same device from the last one picked.
        /// </summary>
        public void ProcessUserHit(ChannelModel channel, bool isCtrlPressed, bool isShiftPressed)
        {
            if (channel == null)
            {
                return;
            }

            var anchor = _channelModels.Count > 0 ? _channelModels[_channelModels.Count - 1] : null;
            if (isCtrlPressed)
            {
                if (_channelModels.Remove(channel))
                {
                    channel.IsSelected = false;
                }
                else
                {
                    Select(channel);
                }

                return;
            }

            Clear();
            if (isShiftPressed && anchor != null && anchor.Parent != null && ReferenceEquals(anchor.Parent, channel.Parent))
            {
                var step = channel.Index >= anchor.Index ? 1 : -1;
                for (var i = anchor.Index; i != channel.Index; i += step)
                {
                    Select(channel.Parent.Channels[i]);
                }
            }

            Select(channel);
        }

        /// <summary>
        /// A channel got the focus from a mouse-up or the keyboard: moving with Tab selects only the
        /// channel reached; otherwise it is a click on the channel.
        /// </summary>
        public void MouseUpStealFocus(ChannelModel channel, bool isCtrlPressed, bool isShiftPressed, bool isTabPressed)
        {
            ProcessUserHit(channel, isCtrlPressed && !isTabPressed, isShiftPressed && !isTabPressed);
        }

        private void Select(ChannelModel channel)
        {
            _channelModels.Remove(channel);
            _channelModels.Add(channel);
            channel.IsSelected = true;
        }

        private void Clear()
        {
            foreach (var model in _channelModels)
            {
                model.IsSelected = false;
            }

            _channelModels.Clear();
        }
    }
}
