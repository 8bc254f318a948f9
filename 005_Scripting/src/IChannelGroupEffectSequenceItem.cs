namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a sequence item playing an effect on a channel group.
    /// </summary>
    public interface IChannelGroupEffectSequenceItem : ISequenceItem
    {
    }
}
