namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a sequence item playing a 2D effect on a channel group.
    /// </summary>
    public interface IChannelGroupEffect2DSequenceItem : IChannelGroupEffectSequenceItem
    {
    }
}
