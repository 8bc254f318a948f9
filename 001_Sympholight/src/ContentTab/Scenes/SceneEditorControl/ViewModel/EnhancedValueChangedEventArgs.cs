/*
 * Extends the channel change event data with the value before and after the change, typed by the
 * channel's value type.
 */
namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal sealed class EnhancedValueChangedEventArgs<T> : ChannelValueChangedEventArgs
    {
        public EnhancedValueChangedEventArgs(ChannelModel source, T oldValue, T newValue) : base(source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
