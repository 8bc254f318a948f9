namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a sequence item playing a 3D effect on a channel group.
    /// </summary>
    public interface IChannelGroupEffect3DSequenceItem : IChannelGroupEffectSequenceItem
    {
    }
}
