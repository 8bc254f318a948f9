/*
 * Carries the channel whose value changed as event data for ChannelValueChanged; a subclass adds
 * the old and new values.
 */
using System;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal class ChannelValueChangedEventArgs : EventArgs
    {
        private readonly ChannelModel _source;

        public ChannelValueChangedEventArgs(ChannelModel source)
        {
            _source = source;
        }

        public ChannelModel Source => _source;
    }
}
