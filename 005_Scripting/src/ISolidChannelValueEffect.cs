namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect giving all channels one value.
    /// </summary>
    public interface ISolidChannelValueEffect : IRenderEffect
    {
    }
}
