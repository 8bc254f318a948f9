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
    }
}
