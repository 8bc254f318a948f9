using System.Collections.Generic;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// Sets an edited channel's value on the channels it applies to.
    /// </summary>
    internal interface IChannelValuesProvider
    {
        void SetValue(ChannelModel channel, int value, List<ChannelModel> channels);

        void SetValue(ChannelModel channel, byte value, List<ChannelModel> channels);
    }
}
