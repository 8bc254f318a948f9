namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// The value before and after a change of a scene tree channel (the channel is the sender).
    /// </summary>
    internal sealed class ChannelValueChangedEventArgs<T> : ChannelValueChangedEventArgs
    {
        public ChannelValueChangedEventArgs(T oldValue, T newValue) : base(null)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
